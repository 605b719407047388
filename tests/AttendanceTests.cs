/*
 * Attendance tests post a day's register for school 5 and read it back through the day report, the
 * monthly student view and the raw Attendance or EmpAttandance rows. They also check which parents
 * receive an SMS. The dates come either from ServiceFixture.Now or from fixed days in 2026, posted
 * as dd/MM/yyyy HH:mm:ss and queried as yyyyMMdd.
 */
using System.Text.Json.Nodes;
using Xunit;

namespace RestService.Tests;

[Collection("service")]
public class AttendanceTests(ServiceFixture service)
{
    /// <summary>
    /// Every student is placed in class 11, named VI. IsPresent and Type are passed separately, so
    /// a test can post combinations such as false with L.
    /// </summary>
    static object Student(string id, string name, string mobile, bool present, string type) => new
    {
        ClassId = "11", ClassName = "VI", StudentId = id, StudentName = name, Mobile = mobile, IsPresent = present, Type = type
    };

    [Fact]
    public void PostAttendanceSendsTheAbsentMessageToAbsenteesOnly()
    {
        // SMSTo is Absent, so only the student posted as absent should receive the absence
        // message.
        var reply = service.Post("PostAttendance", new
        {
            SchoolId = "5", SMSLanguage = "English", SMSTo = "Absent", Type = "Morning", AttendanceDate = ServiceFixture.Now.ToString("dd/MM/yyyy HH:mm:ss"),
            AttendanceData = new[] { Student("101", "Asha", "9876543210", true, "P"), Student("103", "Chetan", "9876543212", false, "A") }
        });
        Assert.Equal("Sucess", (string)reply["Status"]);
        Assert.DoesNotContain(service.Sms("9876543210"), m => ((string)m["text"]).Contains("absent"));
        var sms = Assert.Single(service.Sms("9876543212"));
        // The gateway is the name the fixture recorded for the captured message.
        Assert.Equal("weberleads.in", (string)sms["gateway"]);
        Assert.StartsWith("Dear Parents, Your ward Chetan of Class VI is absent today.", (string)sms["text"]);
    }

    [Fact]
    public void PresentLeaveAndAbsentAreReportedAndARepostUpdates()
    {
        // Only student 101 changes between posts. IsPresent is true just when its type is P, while
        // 102 is always on leave and 103 always absent.
        JsonNode Post(string type101) => service.Post("PostAttendance", new
        {
            SchoolId = "5", SMSLanguage = "English", SMSTo = "None", Type = "Morning", AttendanceDate = "05/11/2026 09:30:00",
            AttendanceData = new[] { Student("101", "Asha", "9876543210", type101 == "P", type101), Student("102", "Bina", "", false, "L"), Student("103", "Chetan", "", false, "A") }
        });
        Assert.Equal("Sucess", (string)Post("P")["Status"]);
        // The sections are themselves listed with a comma (Section=21,22) inside the
        // comma-separated key=value path.
        var day = service.Get("GetAttendance/SchoolId=5,LoginId=77,LoginRole=Teacher,ClassID=11,Section=21,22,AttendanceDate=20261105,Type=Morning,OrderBy=RollNo")["AttendanceData"].AsArray();
        string Report(string id) { var s = day.Single(d => (string)d["StudentId"] == id); return $"{s["StudentName"]}/{s["IsPresent"]}/{s["Type"]}"; }
        // A present student's name carries the time from AttendanceDate, 09:30:00 giving Asha
        // (09:30). The leave and absent students show IsPresent false with their own type.
        Assert.Equal(new[] { "Asha (09:30)/true/P", "Bina/false/L", "Chetan/false/A" }, new[] { Report("101"), Report("102"), Report("103") });
        Assert.Equal("05-Nov-2026/Present", Month("101"));
        // The monthly view reports leave (L) as Absent.
        Assert.Equal("05-Nov-2026/Absent", Month("102"));

        Assert.Equal("Sucess", (string)Post("A")["Status"]);
        // A second post for the same day replaces 101's row, so exactly one row with status A
        // remains.
        Assert.Equal(new[] { "A" }, service.Rows("SELECT Status FROM Attendance WHERE StudentId = 101 AND AttendanceDate::date = '2026-11-05'").Select(r => r[0]));
        Assert.Equal("05-Nov-2026/Absent", Month("101"));
        // With ClassID=0 and Section=0 the report still includes student 102 with type L.
        var all = service.Get("GetAttendance/SchoolId=5,LoginId=77,LoginRole=Teacher,ClassID=0,Section=0,AttendanceDate=20261105,Type=Morning,OrderBy=RollNo")["AttendanceData"].AsArray();
        Assert.Equal("L", (string)all.Single(d => (string)d["StudentId"] == "102")["Type"]);
    }

    [Fact]
    public void PostAttendanceFailsUnlessEveryStudentIsSavedAndLogsEachSms()
    {
        // The local Post returns the Status as a string, or null when the reply has none. language
        // defaults to English.
        object Post(object[] students, string language = "English") => service.Post("PostAttendance", new
        {
            SchoolId = "5", SMSLanguage = language, SMSTo = "Absent", Type = "Evening", AttendanceDate = "06/10/2026 16:00:00", AttendanceData = students
        })["Status"]?.ToString();
        // An apostrophe in the student's name is saved, and it appears in the logged SMS message.
        Assert.Equal("Sucess", Post([Student("101", "D'Souza", "9876543219", false, "A")]));
        Assert.Contains("D'Souza", service.Rows("SELECT Message FROM SmsSend WHERE MobileNo = '9876543219'").Single()[0]);
        // One student with an empty id makes the whole post answer Faild, even though the other
        // student is valid.
        Assert.Equal("Faild", Post([Student("101", "Asha", "", true, "P"), Student("", "Nobody", "", true, "P")]));
        // A null SMSLanguage also fails the post.
        Assert.Equal("Faild", Post([Student("103", "Chetan", "", true, "P")], language: null));
        // An empty AttendanceData list fails as well.
        Assert.Equal("Faild", Post([]));
    }

    [Fact]
    public void StudentsMonthHoldsOnlyItsLatestYear()
    {
        var now = ServiceFixture.Now;
        // Student 118 has a present day today and an absent day on the same date a year earlier,
        // so both fall in the same month number.
        service.Sql($"""
            INSERT INTO Student (StudentId, ClgId, MCSID, Section, Student_name, Roll_No, VillAutoID) VALUES (118, 5, 11, 21, 'Farah', 8, 3);
            INSERT INTO Attendance (Class, Date, AttendanceDate, StudentId, ClgId, type, Status) VALUES
              (11, '{now:yyyy-MM-dd}', '{now:yyyy-MM-dd} 09:00', 118, 5, 'Morning', 'P'), (11, '{now.AddYears(-1):yyyy-MM-dd}', '{now.AddYears(-1):yyyy-MM-dd} 09:00', 118, 5, 'Morning', 'A');
            """);
        // Only the current year's day comes back: Single fails if the earlier year's row is also
        // listed.
        var day = service.Get($"GETALLSTUDENTATTENDANCE/Month={now.Month},StudentId=118").AsArray().Single();
        Assert.Equal(now.ToString("dd-MMM-yyyy") + "/Present", $"{day["Date"]}/{day["Status"]}");
    }

    /// <summary>
    /// Reads student attendance for November, expects exactly one day, and returns it as
    /// date/status.
    /// </summary>
    string Month(string studentId)
    {
        var day = service.Get("GETALLSTUDENTATTENDANCE/Month=11,StudentId=" + studentId).AsArray().Single();
        return $"{day["Date"]}/{day["Status"]}";
    }

    [Fact]
    public void TeacherAttendanceForADayIsReportedForThatDayAndARepostUpdates()
    {
        // Yesterday is used so the posted time is already past, whatever the hour of the run.
        var yesterday = ServiceFixture.Now.AddDays(-1);
        JsonNode Post(bool present, string type) => service.Post("PostTeacherAttendance", new
        {
            SchoolId = "5", AttendanceDate = yesterday.ToString("dd/MM/yyyy HH:mm:ss"), AttendanceData = new[] { new { TeacherId = "61", DepartmentId = "1", IsPresent = present, Type = type } }
        });
        JsonNode Meena() => service.Get($"GetTeacherAttendance/SchoolId=5,LoginId=0,LoginRole=Admin,DepartmentID=1,AttendanceDate={yesterday:yyyyMMdd},OrderBy=Name")["AttendanceData"].AsArray().Single(t => (string)t["TeacherId"] == "61");
        Assert.Equal("Sucess", (string)Post(true, "P")["Status"]);
        Assert.Equal(new[] { "true", "P" }, new[] { Meena()["IsPresent"].ToString(), (string)Meena()["Type"] });
        // Sessions start in April. For example, a date of 15 March 2026 gives 2025-2026, and 1
        // April 2026 gives 2026-2027.
        int session = yesterday.Month >= 4 ? yesterday.Year : yesterday.Year - 1;
        Assert.Equal($"{session}-{session + 1}", service.Rows("SELECT Session FROM EmpAttandance WHERE Staffid = 61").Single()[0]);
        Assert.Equal("Sucess", (string)Post(false, "L")["Status"]);
        Assert.Equal(new[] { "false", "L" }, new[] { Meena()["IsPresent"].ToString(), (string)Meena()["Type"] });
        // The repost leaves a single row for teacher 61, now with status L.
        Assert.Equal(new[] { "L" }, service.Rows("SELECT Status FROM EmpAttandance WHERE Staffid = 61").Select(r => r[0]));
        // An empty teacher list answers Faild.
        Assert.Equal("Faild", (string)service.Post("PostTeacherAttendance", new { SchoolId = "5", AttendanceDate = yesterday.ToString("dd/MM/yyyy HH:mm:ss"), AttendanceData = new object[0] })["Status"]);
        // As with students, one entry with an empty TeacherId fails the whole post.
        Assert.Equal("Faild", (string)service.Post("PostTeacherAttendance", new
        {
            SchoolId = "5", AttendanceDate = yesterday.ToString("dd/MM/yyyy HH:mm:ss"), AttendanceData = new[] { new { TeacherId = "61", DepartmentId = "1", IsPresent = true, Type = "P" }, new { TeacherId = "", DepartmentId = "1", IsPresent = true, Type = "P" } }
        })["Status"]);
    }

    [Fact]
    public void StudentMarksOwnAttendanceOncePerDay()
    {
        // Att_Date is empty, and both posts answer Success.
        Assert.Equal("Success", (string)service.Post("Post_Stu_ATTENDANCE", new { StudentId = "102", Att_Date = "" })["Status"]);
        Assert.Equal("Success", (string)service.Post("Post_Stu_ATTENDANCE", new { StudentId = "102", Att_Date = "" })["Status"]);
        // Only one row for today exists after the two posts, so a repeat on the same day adds
        // nothing.
        Assert.Equal(new[] { "P" }, service.Rows("SELECT Status FROM Attendance WHERE StudentId = 102 AND Date = current_date").Select(r => r[0]));
    }
}
