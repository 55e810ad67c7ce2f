/*
 * Starts the launcher as an ASP.NET Core app hosted in an Electron window. It registers Razor
 * components with interactive server rendering, controllers and Electron, and binds the server to
 * a free localhost port. After the pipeline is mapped, the app is started and then passed with
 * window and launcher options to Core.Init, which gets that same port as BindUrl. When Electron is
 * ready the window is shifted, and the process then waits for host shutdown.
 */
using ElectronSharp.API;
using ElectronSharp.API.Entities;
using TAIGO.ECore;
using TAIGO.ECore.Entities.Enums;
using TAIGO.ECore.Entities;
using TAIGO.ECore.Utilities;
using TAIGO.ECore.Services;
using BellaVik.Components.DefaultComponents;

internal class Program
{
    private static async Task Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);

        // Добавление необходимых сервисов
        builder.Services.AddRazorComponents().AddInteractiveServerComponents();
        builder.WebHost.UseElectron(args);
        builder.Services.AddElectron();
        builder.Services.AddControllers();
        builder.Services.AddServerSideBlazor(e => e.DetailedErrors = true);

        // The port is picked once and used both for the listening URL and for BindUrl, so the two
        // always match.
        var webPort = Electron.Experimental.FreeTcpPort();
        builder.WebHost.UseUrls($"http://localhost:{webPort}");

        var app = builder.Build();

        // Настройка конвейера обработки запросов
        if (!app.Environment.IsDevelopment())
        {
            // The /Error handler is only installed outside Development.
            app.UseExceptionHandler("/Error", createScopeForErrors: true);
        }
        app.UseRouting();
        app.UseStaticFiles();
        // Requests without a controller or action in the path go to the Home controller's Get
        // action.
        app.MapControllerRoute("default", "{controller=Home}/{action=Get}/{id?}");
        app.UseAntiforgery();
        app.MapRazorComponents<BellaVik.Components.App>().AddInteractiveServerRenderMode();

        // A frameless, transparent 1150x800 window that cannot be resized, maximized or made
        // fullscreen, with dev tools off; the icon path uses a Windows-style backslash.
        var options = new BrowserWindowOptions
        {
            Center = true,
            Fullscreen = false,
            Frame = false,
            Width = 1150,
            Height = 800,
            Fullscreenable = false,
            Icon = Directory.GetCurrentDirectory()+@"\icons\favicon.png",
            Resizable = false,
            Transparent = true,
            AutoHideMenuBar = true,
            TitleBarStyle = TitleBarStyle.hidden,
            Title = "SYRELIN RolePlay",
            Maximizable = false,
            WebPreferences = new WebPreferences()
            {
                DevTools = false
            }
        };

        // The server is started before Core.Init, so it is already listening at BindUrl when Init
        // runs.
        await app.StartAsync();
        // Each of the two domains is given both as a plain domain and as a reserve provider, one
        // at Standart priority and one at Low.
        await TAIGO.ECore.Core.Init(app,options, new LauncherOptions()
        {
            Domains = new List<string>()
            {
                "dpc.launcher.game-portal.example",
                "launcher.game-portal-backup.example"
            },
            ReserveProxyDomains = new List<ReserveDomainProvider>()
            {
                new ReserveDomainProvider("dpc.launcher.game-portal.example", ProviderType.Custom, ProviderPriority.Standart), 
                new ReserveDomainProvider("launcher.game-portal-backup.example", ProviderType.CustomBetaUrl, ProviderPriority.Low), 
            },
            Lang = Lang.Russian,
            Name = "SYRELIN RolePlay",
            Protocol = Protocol.Http,
            UniversalUrl = "/umf",
            Height = 695,
            Width = 1150,
            AutoRedirect = false,
            BindUrl = $"http://localhost:{webPort}",
        });
        
        // Moves the window by a fixed offset from where it is now; a window at (100, 50) ends up
        // at (250, 192).
        if (Electron.App.IsReady)
        {
            var window = ElectronHelper.GetWindow();
            var position = await window.GetPositionAsync();
            window.SetPosition(150+position[0], 142+position[1]);
        }
        
        // Keeps Main alive until the host shuts down.
        await app.WaitForShutdownAsync();
    }
}
