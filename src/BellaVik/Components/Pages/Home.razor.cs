/*
 * Builds the launcher home page by hand with a RenderTreeBuilder: a background, a title bar with a
 * settings button, slide, news and social components, a nickname input and a play-button area. The
 * nickname lives in username.taigo in the working directory; OnInitializedAsync and SaveNickname
 * keep the username field in step with it, and the input re-reads the file on each render. The
 * button area and an overlay are RenderFragment properties that SetDefaultButton and
 * SetLoadingButton swap before asking for a re-render. Start runs the launch on a background task:
 * it fetches the server list, takes the first server, reads memory and mod settings and starts a
 * UniversalStarter, while a polling loop re-renders progress until the launch ends.
 */
using ElectronSharp.API;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using TAIGO.ECore;
using TAIGO.ECore.Entities;
using TAIGO.ECore.Entities.Installers;
using TAIGO.ECore.Entities.Settings;
using TAIGO.ECore.Installers;
using TAIGO.ECore.Services;
using NLog;
using System.Net;
using Microsoft.AspNetCore.Components.Web;
using ProjBobcat.DefaultComponent.Authenticator;
using ProjBobcat.DefaultComponent.Launch;
using BellaVik.Components.DefaultComponents;
using BellaVik.Entities;
using TAIGO.ECore.Utilities;
using ProjBobcat.Class.Model.LauncherAccount;
using ProjBobcat.Class.Model;


namespace BellaVik.Components.Pages;

/// <summary>
/// Route "/" makes this the root page; its render mode comes from the nested
/// ServerRenderModeAttribute.
/// </summary>
[Route("/")]
[Home.ServerRenderMode]
public class Home : ComponentBase
{
    [Inject] private IJSRuntime JSRuntime { get; set; }

    private static Logger Logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Nickname passed to the offline authenticator; Start does nothing while it is null or
    /// whitespace.
    /// </summary>
    private string username { get; set; }

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer's diff can match frames between renders,
    /// and each OpenElement or OpenComponent is paired with a Close in the same nesting order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<link rel=\"stylesheet\" href=\"css/home.css\">\n");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "box");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "SYRELIN-roleplay");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "overlap");
        builder.AddMarkupContent(7, "<img class=\"backgrounds\" src=\"img/backgrounds.png\">\n            <div class=\"arts\"></div>\n            ");
        builder.OpenComponent<TitleBarComponent>(8);
        // The title bar's ChildContent is a RenderFragment with its own builder, so its frames (10
        // to 13) sit inside the component rather than in this page's element list.
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(titleBar =>
        {
            titleBar.OpenElement(10, "button");
            titleBar.AddAttribute(11, "class", "settings button-fade");
            titleBar.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await ElectronHelper.Redirect("/settings")));
            titleBar.AddMarkupContent(13, "<div class=\"text-wrapper-16\">НАСТРОЙКИ</div>\n                    <img class=\"image-2\" src=\"img/2x.png\">");
            titleBar.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(14, "\n            ");
        builder.OpenComponent<SlideComponent>(15);
        builder.CloseComponent();
        builder.AddMarkupContent(16, "\n            ");
        builder.OpenComponent<NewsComponent>(17);
        builder.CloseComponent();
        builder.AddMarkupContent(18, "\n            ");
        builder.OpenComponent<SocialNetworkComponent>(19);
        builder.CloseComponent();
        builder.AddMarkupContent(20, "\n            ");
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "footer");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "username");
        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "div");
        builder.OpenElement(27, "input");
        builder.AddAttribute(28, "type", "text");
        builder.AddAttribute(29, "class", "text-wrapper-2");
        builder.AddAttribute(30, "placeholder", "ВВЕДИТЕ ВАШ НИКНЕЙМ");
        // Read on every render; the relative path resolves against the current directory, so it is
        // the same file SaveNickname writes, and a missing file gives an empty box.
        builder.AddAttribute(31, "value", File.Exists("username.taigo") ? File.ReadAllText("username.taigo") : "");
        // The DOM change event fires once the edited box loses focus or Enter is pressed, not on
        // every keystroke, so the file is rewritten once per edit.
        builder.AddAttribute(32, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async x => await SaveNickname(x.Value.ToString())));
        builder.CloseElement();
        builder.AddMarkupContent(33, "\n                        <img class=\"vector\" src=\"img/vector.svg\">");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(34, "\n                ");
        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "buttons");
        // Render is already set when the first render happens, because OnInitializedAsync calls
        // SetDefaultButton, which assigns it before its first await.
        builder.AddContent(37, Render);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(38, "\n            ");
        // Empty in the default state; while loading it adds a disable-click layer as the last
        // child of the overlap block.
        builder.AddContent(39, DisableBlock);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        await SetDefaultButton();
        // Without the file, username stays null and the play button does nothing until a nickname
        // is typed.
        var file = Path.Combine(Directory.GetCurrentDirectory(), "username.taigo");
        if (!File.Exists(file))
        {
            return;
        }
        username = await File.ReadAllTextAsync(file);

    }

    private async Task SaveNickname(string username)
    {
        // The parameter has the same name as the property, so this. is needed to update the field
        // Start reads.
        this.username = username;
        var file = Path.Combine(Directory.GetCurrentDirectory(), "username.taigo");
        // The whole file is overwritten, so it only ever holds the latest nickname.
        await File.WriteAllTextAsync(file, username);
    }
   
    /// <summary>
    /// Header and Message are written by the progress callback off the render thread and read by
    /// the loading fragment whenever it renders.
    /// </summary>
    private string Header { get; set; }
    private string Message { get; set; }
    private RenderFragment Render { get; set; }
    private RenderFragment DisableBlock { get; set; }

    /// <summary>
    /// Called from the play button; the launch work runs on a task started here, and the click
    /// handler does not wait for it.
    /// </summary>
    private void Start()
    {
        new Task(async () =>
        {
            // Set when the launch ends, by either way out, so the refresh loop below stops.
            var launchEnded = false;
            // Every early return below, except the empty-nickname one, puts the play button back
            // so the user can retry.
            try
            {
                if (string.IsNullOrWhiteSpace(username))
                    return;
                // Message is set before SetLoadingButton renders, so the first loading frame
                // already shows it; Header is still null on the first launch.
                Message = "Loading version...";
                await SetLoadingButton();
                var response = await ApiClient.GetAsync("api/servers", false);
                // Any status other than 200 ends the attempt.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    Logger.Error("Error connect to server");
                    await SetDefaultButton();
                    return;
                }
                var servers = Utils.toObject<List<ClientServer>>(response.Content);
                if (servers == null || servers.Count == 0)
                {
                    Logger.Error("Servers is null");
                    await SetDefaultButton();
                    return;
                }
                // Only the first server in the returned list is launched.
                var server = servers.First();
                // Re-renders every 500 ms so Header and Message set by the progress callback
                // appear on screen, until the launch ends.
                var refresh = new Task(async () =>
                {
                    while (!launchEnded)
                    {
                        // StateHasChanged must run on the renderer's dispatcher, and this loop
                        // runs off it, hence InvokeAsync.
                        await InvokeAsync(StateHasChanged);
                        await Task.Delay(500);
                    }
                });
                refresh.Start();
                IProgress<MDownloadProgress> progress =
                    new Progress<MDownloadProgress>(p =>
                {
                    // Example: Status "Downloading assets files" (24 characters), Progress 42.37
                    // and Speed "1.2 MB/s" give "Downloading asset... [42.4% - 1.2 MB/s]"; with a
                    // null Speed the tail is just "[42.4%]".
                    var message = $"{SetMaxStringLength(p.Status, 20)} [{Math.Round(p.Progress, 1)}%" + (p.Speed != null ? " - " + p.Speed + "]" : "]");
                    // Skips a report that reads the same as the shown message.
                    if (Message == message)
                        return;
                    // Example: Stage 2 of 5 with TotalProgress 63.04 gives "[2/5] 63%"; Header is
                    // only updated when the message text changes.
                    Header = $"[{p.Stage}/{p.TotalStages}] {Math.Round(p.TotalProgress, 1)}%";
                    Message = message;
                });
                
                // 2048 stays in use when memory.data is missing, not an integer or 0.
                var memory = 2048;
                if (File.Exists("memory.data")&&int.TryParse(await File.ReadAllTextAsync("memory.data"), out var mem) && mem!=0)
                {
                    memory = mem;
                }

                // Keeps the jar value of each entry in mods.data whose Enable is true; with no
                // file the list is empty.
                var mods = new List<string>();
                if (File.Exists(Path.Combine(Directory.GetCurrentDirectory(), "mods.data")))
                {
                    var content = await File.ReadAllTextAsync(Path.Combine(Directory.GetCurrentDirectory(), "mods.data"));
                    mods = Utils.toObject<List<ModsFile>>(content).Where(e=>e.Enable).ToList().ConvertAll(e => e.jar);
                }
                // Launch settings: offline login with the typed nickname, an account parser rooted
                // in the TAIGO.ECore/minecraft folder under DirectoryService's path, the chosen
                // memory, the progress reporter and the first server.
                var instance = new UniversalStarter()
                {
                    Settings = new InstallerSettings()
                    {
                        Authenticator = new OfflineAuthenticator()
                        {
                            Username = username,
                            LauncherAccountParser = new DefaultLauncherAccountParser(Path.Combine(DirectoryService.GetDirPath(),"TAIGO.ECore","minecraft"), Guid.Parse("88888888-8888-8888-8888-888888888888"))
                            {
                                LauncherAccount = new LauncherAccountModel()
                                {
                                    MojangClientToken =""
                                }
                            },
                        },
                        Memory = (uint) memory,
                        Progress = progress,
                        Server = server,
                        NativeReplacementPolicy = NativeReplacementPolicy.LegacyOnly,
                    }
                };
                // Returns when StartAsync completes; setting launchEnded afterwards stops the
                // refresh loop within about 500 ms.
                await instance.StartAsync();
                launchEnded = true;
                await SetDefaultButton();
                refresh.Dispose();
            }
            catch (Exception e)
            {
                // Any exception in the launch path ends it like success does: the loop stops, the
                // error goes to the console and NLog, and the play button returns.
                launchEnded = true;
                Console.WriteLine(e);
                Logger.Error(e);
                await SetDefaultButton();
            }
           
        }).Start();
    }

    /// <summary>
    /// Strings of up to max characters are returned whole; longer ones keep max-3 characters plus "...".
    /// Example with max 20: a 30-character status becomes 17 characters and "...", 20 in all.
    /// </summary>
    private string SetMaxStringLength(string str, int max)
    {
        if (str.Length <= max)
            return str;
        return str.Substring(0, max-3) + "...";
    }

    /// <summary>
    /// Shows the play button wired to Start and clears the overlay; the render goes through
    /// InvokeAsync because this is also called from the background task.
    /// </summary>
    private async Task SetDefaultButton()
    {
        Render = builder =>
        {
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "play");
            builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Start()));
            builder.AddMarkupContent(43, "<div class=\"text-wrapper\">играть</div>\n                <img class=\"image\" src=\"img/1.png\">");
            builder.CloseElement();
        };
        DisableBlock = builder => { };
        
        await InvokeAsync(StateHasChanged);
    }
    
    private async Task SetLoadingButton()
    {
        // The lambda reads Header and Message when it renders, not when it is built, so each
        // refresh tick shows the latest values.
        Render = builder =>
        {
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "loading");
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "loading-text-1");
            builder.AddMarkupContent(48, "Загрузка ");
            builder.AddContent(49, Header);
            builder.CloseElement();
            builder.AddMarkupContent(50, "\n                ");
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "loading-text-2");
            builder.AddContent(53, Message);
            builder.CloseElement();
            builder.AddMarkupContent(54, "\n                ");
            builder.AddMarkupContent(55, "<div class=\"loading-ring\"><span id=\"ring\" class=\"img btn-ring btn-process\"></span></div>");
            builder.CloseElement();
            builder.AddMarkupContent(56, "\n            <div class=\"disable-click\"></div>");
        };
        // A second disable-click layer is placed outside the buttons area, at the end of the
        // overlap block.
        DisableBlock = builder =>
        {
            builder.AddMarkupContent(57, "<div class=\"disable-click\"></div>");
        };

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Interactive server rendering with prerendering turned off, applied to Home through
    /// [Home.ServerRenderMode].
    /// </summary>
    private sealed class ServerRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
    }
}
