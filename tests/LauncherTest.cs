/*
 * Provides the shared test setup. One backend web app listens on a loopback port; it is started
 * once per test run, and Core.Init points it at the stub ApiClient. The LauncherTest base gives
 * each test a fresh temp working folder, reset backend fields, a new in-memory NLog target and a
 * captured console. Parallel runs are turned off because the working folder, the console, the NLog
 * configuration and this backend are all process-wide.
 */
using Bunit;
using ElectronSharp.API.Entities;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using NLog;
using NLog.Targets;
using TAIGO.ECore;
using TAIGO.ECore.Entities;
using TAIGO.ECore.Entities.Enums;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BellaVik.Tests;

/// <summary>
/// The backend the launcher talks to in the tests, on a free loopback port.
/// </summary>
public class TestBackend
{
    /// <summary>
    /// Server 1 with two assemblies and two mods. Only Minimap is active by default, and the mods
    /// are listed Shaders first.
    /// </summary>
    public const string DefaultServers = """
        [{ "id": 1, "name": "SYRELIN RolePlay", "assemblies": ["Classic", "Lite"], "mods": [
            { "name": "Shaders", "description": "Тени", "activeInDefault": false, "jar": "shaders.jar" },
            { "name": "Minimap", "description": "Карта", "activeInDefault": true, "jar": "minimap.jar" } ] }]
        """;

    /// <summary>
    /// Public fields, so tests can change the answers while the app is running. ServerRequests is a
    /// field so that Interlocked can take it by ref.
    /// </summary>
    public string News = "[]";
    public int ServersStatus = 200;
    public int ServerRequests;

    /// <summary>
    /// Started on first use of TestBackend and blocks until both the app and Core.Init have
    /// finished.
    /// </summary>
    public static readonly TestBackend Instance = Start().GetAwaiter().GetResult();

    private static async Task<TestBackend> Start()
    {
        var backend = new TestBackend();
        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        // Port 0 lets the system pick a free port. app.Urls reports the real one once StartAsync
        // has returned.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        var app = builder.Build();
        app.MapGet("/api/news", () => backend.News);
        app.MapGet("/api/servers", () =>
        {
            Interlocked.Increment(ref backend.ServerRequests);
            return Results.Text(DefaultServers, statusCode: backend.ServersStatus);
        });
        await app.StartAsync();
        // Init already calls api/servers once, which increments ServerRequests. The LauncherTest
        // constructor resets the count before each test.
        await Core.Init(app, new BrowserWindowOptions(), new LauncherOptions
        {
            Domains = new List<string> { new Uri(app.Urls.First()).Authority },
            Name = "SYRELIN RolePlay",
            Protocol = Protocol.Http,
            UniversalUrl = "/umf",
            BindUrl = "http://localhost:5000"
        });
        return backend;
    }
}

/// <summary>
/// Each test runs in a new working folder, against the test backend, with the log kept in memory.
/// </summary>
public abstract class LauncherTest : BunitContext
{
    protected readonly TestBackend Backend = TestBackend.Instance;
    protected readonly MemoryTarget Log = new() { Layout = "${message}" };
    protected readonly StringWriter Output = new();

    protected LauncherTest()
    {
        // Long enough for a whole launch on a busy machine.
        DefaultWaitTimeout = TimeSpan.FromSeconds(15);
        // A new empty folder per test, so every settings file starts absent. For example,
        // DirectoryService then returns this folder and memory shows AUTO.
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("launcher-").FullName);
        (Backend.News, Backend.ServersStatus, Backend.ServerRequests) = ("[]", 200, 0);
        // Loads a fresh configuration on every construction, so only this test's target receives
        // log messages.
        LogManager.Setup().LoadConfiguration(config => config.ForLogger().WriteTo(Log));
        // Captures the stub window, shell and dialog prints that the tests assert on.
        Console.SetOut(Output);
    }
}
