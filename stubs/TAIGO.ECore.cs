// Stand-in for TAIGO.ECore, the launcher library: the backend client, the window flow, the saved
// settings and the entities the launcher sets. UniversalStarter stands in for installing and
// starting the game, which is not rebuilt here.
using System.Net;
using System.Text.Json;
using ElectronSharp.API;
using ElectronSharp.API.Entities;
using Microsoft.AspNetCore.Builder;
using NLog;
using TAIGO.ECore.Entities;
using TAIGO.ECore.Entities.Enums;

namespace TAIGO.ECore
{
    public static class Core
    {
        public static LauncherOptions Options { get; private set; }
        internal static BrowserWindow Window { get; private set; }

        /// <summary>
        /// Opens the window on the message page, asks the backend and then loads BindUrl, or the
        /// message page with the error when the backend does not answer. The configuration key
        /// ECore:Domains (comma-separated hosts) replaces Domains.
        /// </summary>
        public static async Task Init(WebApplication app, BrowserWindowOptions windowOptions, LauncherOptions launcherOptions)
        {
            Options = launcherOptions;
            var domains = app.Configuration["ECore:Domains"];
            if (!string.IsNullOrWhiteSpace(domains))
            {
                Options.Domains = domains.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).ToList();
                // Each reserve provider names one of the domains; those of the replaced ones go.
                Options.ReserveProxyDomains.RemoveAll(provider => !Options.Domains.Contains(provider.Domain));
            }

            var english = Options.Lang == Lang.English;
            Window = await Electron.WindowManager.CreateWindowAsync(windowOptions,
                MessageUrl(english ? "Connecting to the server..." : "Подключение к серверу...", true));
            var response = await ApiClient.GetAsync("api/servers", false);
            Window.LoadURL(response.StatusCode == HttpStatusCode.OK
                ? Options.BindUrl
                : MessageUrl(english ? "Could not connect to the server" : "Не удалось подключиться к серверу", false));
        }

        private static string MessageUrl(string description, bool loadingAnim) =>
            $"{Options.BindUrl}{Options.UniversalUrl}?header={Uri.EscapeDataString(Options.Name)}" +
            $"&description={Uri.EscapeDataString(description)}&loadingAnim={loadingAnim}";
    }

    public static class ApiClient
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>
        /// GETs {Protocol}://{domain}/{path} from each domain in order, then from the reserve
        /// providers by priority, until one answers 200. The flag is taken as callers pass it.
        /// </summary>
        public static async Task<ApiResponse> GetAsync(string path, bool auth)
        {
            var options = Core.Options;
            var hosts = options.Domains
                .Concat(options.ReserveProxyDomains.OrderBy(provider => provider.Priority).Select(provider => provider.Domain))
                .Distinct();
            var answer = new ApiResponse { StatusCode = HttpStatusCode.ServiceUnavailable, Content = "" };
            foreach (var host in hosts)
            {
                try
                {
                    using var response = await Http.GetAsync($"{options.Protocol.ToString().ToLower()}://{host}/{path}");
                    answer = new ApiResponse { StatusCode = response.StatusCode, Content = await response.Content.ReadAsStringAsync() };
                    if (answer.StatusCode == HttpStatusCode.OK)
                        break;
                }
                catch (Exception e) when (e is HttpRequestException or TaskCanceledException)
                {
                    Logger.Warn($"{host}: {e.Message}");
                }
            }
            return answer;
        }

        internal static async Task<ClientServer> GetServerAsync(int serverId)
        {
            var response = await GetAsync("api/servers", false);
            return response.StatusCode == HttpStatusCode.OK
                ? Utilities.Utils.toObject<List<ClientServer>>(response.Content).FirstOrDefault(server => server.Id == serverId)
                : null;
        }
    }
}

namespace TAIGO.ECore.Entities
{
    using TAIGO.ECore.Entities.Enums;

    public class LauncherOptions
    {
        public List<string> Domains { get; set; } = new();
        public List<ReserveDomainProvider> ReserveProxyDomains { get; set; } = new();
        public Lang Lang { get; set; }
        public string Name { get; set; }
        public Protocol Protocol { get; set; }
        public string UniversalUrl { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public bool AutoRedirect { get; set; }
        public string BindUrl { get; set; }
    }

    public class ReserveDomainProvider(string domain, ProviderType type, ProviderPriority priority)
    {
        public string Domain { get; } = domain;
        public ProviderType Type { get; } = type;
        public ProviderPriority Priority { get; } = priority;
    }

    public class ApiResponse
    {
        public HttpStatusCode StatusCode { get; set; }
        public string Content { get; set; }
    }

    public class ClientServer
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<string> Assemblies { get; set; } = new();
        public List<OptionMod> Mods { get; set; } = new();
    }

    public class OptionMod
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool ActiveInDefault { get; set; }
        public string jar { get; set; }
    }
}

namespace TAIGO.ECore.Entities.Enums
{
    public enum ProviderType { Custom, CustomBetaUrl }

    public enum ProviderPriority { Standart, Low }

    public enum Lang { Russian, English }

    public enum Protocol { Http, Https }
}

namespace TAIGO.ECore.Utilities
{
    public static class Utils
    {
        private static readonly JsonSerializerOptions Options = new() { PropertyNameCaseInsensitive = true };

        public static T toObject<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
    }

    public static class StringUtils
    {
        public static string RandomString(int length, bool upperCase)
        {
            var text = new string(Random.Shared.GetItems("abcdefghijklmnopqrstuvwxyz0123456789".AsSpan(), length));
            return upperCase ? text.ToUpper() : text;
        }
    }

    public static class ElectronHelper
    {
        public static BrowserWindow GetWindow() => Core.Window;

        public static Task Redirect(string path)
        {
            GetWindow().LoadURL(Core.Options.BindUrl + path);
            return Task.CompletedTask;
        }
    }
}
