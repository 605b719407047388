/*
 * One instance is shared by every test class in the "service" collection, so the database, the
 * service process and Http persist across tests, and each test sees rows that earlier tests left.
 * The constructor depends on its order: it finds the project root, copies the build, creates and
 * fills the database, prepares the work folder, starts the SMS gateway, rewrites the config,
 * starts the service and polls until it answers. Get, Post, Sql, Rows and Sms are the helpers
 * tests call. Dispose stops both processes before it removes the folder and the database.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using Npgsql;
using Xunit;

namespace RestService.Tests;

// Makes a database of the tests' own, then starts the built RestService.exe under Mono on it,
// in a working folder of its own, on a free local port, in India's time as start.sh runs it.
public class ServiceFixture : IDisposable
{
    /// <summary>
    /// This zone goes into every database connection and into the service's environment, so dates
    /// computed on all three sides agree.
    /// </summary>
    const string India = "Asia/Kolkata";
    /// <summary>
    /// Ends in "Database=" so that callers append a database name.
    /// </summary>
    const string Admin = "Host=127.0.0.1;Username=restservice;Password=restservice;Timezone=" + India + ";Database=";
    /// <summary>
    /// India wall-clock time, matching what the service sees, so tests can build dates and times it
    /// will compare.
    /// </summary>
    public static DateTime Now => TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, India);
    /// <summary>
    /// "N" gives 32 hex digits with no dashes, so the 49-character name needs no quoting and fits
    /// PostgreSQL's 63-character identifier limit.
    /// </summary>
    readonly string database = "restservice_test_" + Guid.NewGuid().ToString("N");
    public readonly string Root;
    public readonly string WorkDir;
    public readonly HttpClient Http;
    readonly Process service, smsGateway;

    public ServiceFixture()
    {
        // Walks up from the test output folder to the one holding RestService.csproj. TrimEnd is
        // needed because GetDirectoryName on a path ending in '/' returns that same folder.
        Root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(Root, "RestService.csproj"))) Root = Path.GetDirectoryName(Root.TrimEnd('/'));
        WorkDir = Directory.CreateTempSubdirectory("restservice-tests-").FullName;
        // Copies only the top level of the build output into WorkDir.
        foreach (var file in Directory.GetFiles(Path.Combine(Root, "bin/Debug/net48")))
            File.Copy(file, Path.Combine(WorkDir, Path.GetFileName(file)));
        // Created from the postgres database, since the new one cannot be connected to yet.
        Sql("CREATE DATABASE " + database, "postgres");
        // One batch, in this order, so the tables exist before the seed's INSERTs run against
        // them.
        Sql(File.ReadAllText(Path.Combine(Root, "stubs/sqlserver/tsql.sql")) + File.ReadAllText(Path.Combine(Root, "db/schema.sql")) + Seed);
        // Waited on, because the config read below must already be in WorkDir.
        Process.Start("bash", [Path.Combine(Root, "make-workdir.sh"), WorkDir]).WaitForExit();
        // The ports are only known to be free at the moment they are probed.
        int port = FreePort(), smsPort = FreePort();
        // The gateway appends to sms-outbox.txt, which Sms reads.
        smsGateway = Process.Start("python3", [Path.Combine(Root, "stubs/sms-gateway/sms_gateway.py"), smsPort.ToString(), Path.Combine(WorkDir, "sms-outbox.txt")]);
        // Plain text replacement of the default service and SMS ports and the database name, so
        // only those exact substrings change.
        string config = File.ReadAllText(Path.Combine(WorkDir, "RestService.exe.config")).Replace("127.0.0.1:8080", "127.0.0.1:" + port)
            .Replace("127.0.0.1:8025", "127.0.0.1:" + smsPort).Replace("Database=restservice", "Database=" + database);
        File.WriteAllText(Path.Combine(WorkDir, "RestService.exe.config"), config);
        // TZ and PGTZ put the service and its PostgreSQL sessions in the same zone as Now.
        service = Process.Start(new ProcessStartInfo("mono", "RestService.exe") { WorkingDirectory = WorkDir, Environment = { ["TZ"] = India, ["PGTZ"] = India } });
        Http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + port + "/RestServiceImpl.svc/") };
        // Polls GetAllTerm every 200 ms. The filter retries the first 100 failures, about 20
        // seconds, and lets the 101st propagate and fail the fixture.
        for (int i = 0; ; i++)
        {
            try { Http.GetAsync("GetAllTerm").Result.EnsureSuccessStatusCode(); break; }
            catch when (i < 100) { Thread.Sleep(200); }
        }
    }

    static int FreePort()
    {
        // Port 0 makes the OS choose a port, and Stop releases it so the child process can bind
        // it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // The messages the SMS gateway stand-in recorded for a number.
    public List<JsonNode> Sms(string number)
    {
        // Gives an empty list when nothing has been sent yet. Each line must be one JSON object
        // with a "number" field.
        string outbox = Path.Combine(WorkDir, "sms-outbox.txt");
        return (File.Exists(outbox) ? File.ReadAllLines(outbox) : []).Select(l => JsonNode.Parse(l)).Where(m => (string)m["number"] == number).ToList();
    }

    public JsonNode Get(string path)
    {
        // Blocks on the request, and fails the test unless the reply is 200 with a JSON content
        // type.
        var response = Http.GetAsync(path).Result;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("application/json", response.Content.Headers.ContentType.MediaType);
        return JsonNode.Parse(response.Content.ReadAsStringAsync().Result);
    }

    // Posts the body as JSON, with the request headers given (as the app sends PASSWORD and the like).
    public JsonNode Post(string path, object body, params (string Name, string Value)[] headers)
    {
        // A string body is sent as written, which lets tests post hand-made JSON. Other objects go
        // through System.Text.Json, which keeps the property names as declared.
        var request = new HttpRequestMessage(HttpMethod.Post, path)
        {
            Content = new StringContent(body is string text ? text : System.Text.Json.JsonSerializer.Serialize(body), Encoding.UTF8, "application/json")
        };
        foreach (var (name, value) in headers) request.Headers.Add(name, value);
        var response = Http.SendAsync(request).Result;
        // Unlike Get, only the status is checked here, not the content type.
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return JsonNode.Parse(response.Content.ReadAsStringAsync().Result);
    }

    public void Sql(string sql, string db = null)
    {
        // A null db means the test database. Search Path=dbo lets unqualified table names resolve
        // to the dbo schema.
        using var connection = new NpgsqlConnection(Admin + (db ?? database) + ";Search Path=dbo");
        connection.Open();
        // Multi-statement text runs as one command, as the seed and the tests' INSERT batches
        // need.
        new NpgsqlCommand(sql, connection).ExecuteNonQuery();
    }

    // The rows of a query, each a list of its values as text ("" for null).
    public List<string[]> Rows(string sql)
    {
        using var connection = new NpgsqlConnection(Admin + database + ";Search Path=dbo");
        connection.Open();
        using var reader = new NpgsqlCommand(sql, connection).ExecuteReader();
        var rows = new List<string[]>();
        while (reader.Read())
            rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? "" : Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture)).ToArray());
        return rows;
    }

    public void Dispose()
    {
        // The service is waited on before WorkDir is deleted, because it runs from that folder.
        service.Kill();
        service.WaitForExit();
        smsGateway.Kill();
        Directory.Delete(WorkDir, true);
        // Pooled connections are closed and FORCE ends any others, so the DROP is not refused
        // while sessions remain.
        NpgsqlConnection.ClearAllPools();
        Sql("DROP DATABASE " + database + " WITH (FORCE)", "postgres");
    }

    // One school (ClgId 5, code 105) with class VI (11), sections A (21) and B (22), teacher 61 (user 9000000001),
    // students 101 and 103 in A and 102 in B, the subject MATH (41), and two fee heads for student 101.
    const string Seed = """
        INSERT INTO tbl_college (ClgId, Clg_Code, Clg_Name, shortname, Clg_Address, Clg_Mobile, Clg_Email, FeeShowMobile)
          VALUES (5, '105', 'Green School', 'GS', 'Main Road', '9000000000', 'gs@example.org', 1);
        INSERT INTO Department VALUES (1, 'TEACHER', 5);
        INSERT INTO Employee VALUES (61, 5, '9000000001', 'Meena', 'Mohan', '9111111111', '2020-04-01', 1);
        INSERT INTO MasterClass VALUES (1, 'VI');
        INSERT INTO MasterStream VALUES (1, 'None');
        INSERT INTO Master_Class_Stream VALUES (11, 1, 1, 'VI');
        INSERT INTO Section VALUES (21, 'A', 11, 5), (22, 'B', 11, 5);
        INSERT INTO MOBILE_APP_CLASS_SECTION_PERMISSION VALUES (5, 11, 21, 77, 'Teacher'), (5, 11, 22, 77, 'Teacher');
        INSERT INTO MyVillage VALUES (3, 'Rampur');
        INSERT INTO Vill_Clg_Wise VALUES (3, 5);
        INSERT INTO Student (StudentId, ClgId, MCSID, Section, Student_name, Fathers_Name, Mother_Name, Contact_No, Roll_No, ScholarNo, DOB, VillAutoID, LogBy)
          VALUES (101, 5, 11, 21, 'Asha', 'Ram', 'Sita', '9876543210', 1, 'S101', '2012-05-04', 3, '105'),
                 (102, 5, 11, 22, 'Bina', 'Shyam', 'Gita', '9876543211', 2, 'S102', '2012-06-04', 3, '105'),
                 (103, 5, 11, 21, 'Chetan', 'Hari', 'Uma', '9876543212', 3, 'S103', '2012-07-04', 3, '105');
        INSERT INTO MasterSubject VALUES ('MATH', 'Mathematics', 1);
        INSERT INTO SubjectInfo (SubjectId, Sub_Code, SubjectName, MCSID, ClgId, Marks1, PracticalMarks1, ActivityMarks1, Oralmarks1)
          VALUES (41, 'MATH', 'Mathematics', 11, 5, 80, 10, 5, 5);
        INSERT INTO Class_Wise_Fee_Structure VALUES (1, 'TF', 'Tuition'), (2, 'EF', 'Exam');
        INSERT INTO FEE_STUDENT_MASTER VALUES (201, 101, 11, 1500);
        INSERT INTO FEE_DETAILS_STUDENTS (FDID, SWFID, StudentId, FeeStrAutoId, Fee, FTime, FTotal, FBAL_AMT)
          VALUES (301, 201, 101, 1, 100, 10, 1000, 1000), (302, 201, 101, 2, 500, 1, 500, 500);
        INSERT INTO MobileByHomeWork VALUES (5, true, true);
        INSERT INTO SMSSendActive VALUES (102, true, 5), (103, true, 5), (104, true, 5);
        """;
}

/// <summary>
/// Binds the name "service" to ServiceFixture. xUnit hands the single instance to each
/// [Collection("service")] class's constructor and runs those classes one after another.
/// </summary>
[CollectionDefinition("service")]
public class ServiceCollection : ICollectionFixture<ServiceFixture> { }
