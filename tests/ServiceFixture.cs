using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

namespace RestService.Tests;

// Starts the built RestService.exe under Mono in a working folder of its own, on a free local port.
public class ServiceFixture : IDisposable
{
    public readonly string Root;
    public readonly string WorkDir;
    public readonly HttpClient Http;
    readonly Process service;

    public ServiceFixture()
    {
        Root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(Root, "RestService.csproj"))) Root = Path.GetDirectoryName(Root.TrimEnd('/'));
        WorkDir = Directory.CreateTempSubdirectory("restservice-tests-").FullName;
        foreach (var file in Directory.GetFiles(Path.Combine(Root, "bin/Debug/net48")))
            File.Copy(file, Path.Combine(WorkDir, Path.GetFileName(file)));
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string config = File.ReadAllText(Path.Combine(Root, "App.config")).Replace("127.0.0.1:8080", "127.0.0.1:" + port);
        File.WriteAllText(Path.Combine(WorkDir, "RestService.exe.config"), config);
        service = Process.Start(new ProcessStartInfo("mono", "RestService.exe") { WorkingDirectory = WorkDir, RedirectStandardOutput = true });
        Http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + port + "/RestServiceImpl.svc/") };
        for (int i = 0; ; i++)
        {
            try { Http.GetAsync("GetAllTerm").Result.EnsureSuccessStatusCode(); break; }
            catch when (i < 100) { Thread.Sleep(200); }
        }
    }

    public JsonNode Get(string path)
    {
        var response = Http.GetAsync(path).Result;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("application/json", response.Content.Headers.ContentType.MediaType);
        return JsonNode.Parse(response.Content.ReadAsStringAsync().Result);
    }

    public JsonNode Post(string path, object body)
    {
        var content = new StringContent(body is string text ? text : System.Text.Json.JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
        var response = Http.PostAsync(path, content).Result;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return JsonNode.Parse(response.Content.ReadAsStringAsync().Result);
    }

    public void Dispose()
    {
        service.Kill();
        service.WaitForExit();
        Directory.Delete(WorkDir, true);
    }
}

[CollectionDefinition("service")]
public class ServiceCollection : ICollectionFixture<ServiceFixture> { }
