// Stand-in for ElectronSharp.API and the Electron host, which cannot run here. The window prints
// what the real one would do; a browser pointed at the printed URL stands in for it.
using System.Net;
using System.Net.Sockets;
using ElectronSharp.API.Entities;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace ElectronSharp.API
{
    public static class ElectronExtensions
    {
        public static IWebHostBuilder UseElectron(this IWebHostBuilder builder, string[] args) => builder;

        public static IServiceCollection AddElectron(this IServiceCollection services) => services;
    }

    public static class Electron
    {
        public static class Experimental
        {
            public static int FreeTcpPort()
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                return port;
            }
        }

        public static class App
        {
            public static bool IsReady => true;
        }

        public static class Shell
        {
            public static Task OpenExternalAsync(string path)
            {
                // Only prints the path. The library's OpenExternalAsync has the desktop open it,
                // for example a URL in the default browser.
                Console.WriteLine($"shell: opens {path}");
                return Task.CompletedTask;
            }
        }

        public static class Dialog
        {
            /// <summary>Asks for the folder on the console; no input or an empty line is a cancel.</summary>
            public static async Task<string[]> ShowOpenDialogAsync(BrowserWindow window, OpenDialogOptions options)
            {
                // Prompts on the console where the library shows a native dialog. The window
                // argument is ignored, and the options are used only in the prompt text.
                Console.WriteLine($"dialog: {string.Join(", ", options.Properties)}; type the path, or an empty line to cancel:");
                var path = await Task.Run(Console.ReadLine);
                return string.IsNullOrWhiteSpace(path) ? Array.Empty<string>() : new[] { path.Trim() };
            }
        }

        public static class WindowManager
        {
            public static Task<BrowserWindow> CreateWindowAsync(BrowserWindowOptions options, string url)
            {
                Console.WriteLine($"window: opens \"{options.Title}\" {options.Width}x{options.Height}, frame {options.Frame}");
                var window = new BrowserWindow();
                window.LoadURL(url);
                return Task.FromResult(window);
            }
        }
    }

    public class BrowserWindow
    {
        private int _x, _y;

        public void LoadURL(string url) => Console.WriteLine($"window: loads {url}");

        public Task<int[]> GetPositionAsync() => Task.FromResult(new[] { _x, _y });

        public void SetPosition(int x, int y)
        {
            (_x, _y) = (x, y);
            Console.WriteLine($"window: moves to {x},{y}");
        }

        /// <summary>
        /// Minimize and Close only print here. The library's calls minimise and close the real
        /// window.
        /// </summary>
        public void Minimize() => Console.WriteLine("window: minimises");

        public void Close() => Console.WriteLine("window: closes");
    }
}

namespace ElectronSharp.API.Entities
{
    public enum TitleBarStyle { @default, hidden }

    public enum OpenDialogProperty { openFile, openDirectory }

    public class WebPreferences
    {
        public bool DevTools { get; set; }
    }

    public class OpenDialogOptions
    {
        public OpenDialogProperty[] Properties { get; set; }
    }

    public class BrowserWindowOptions
    {
        public bool Center { get; set; }
        public bool Fullscreen { get; set; }
        public bool Frame { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Fullscreenable { get; set; }
        public string Icon { get; set; }
        public bool Resizable { get; set; }
        public bool Transparent { get; set; }
        public bool AutoHideMenuBar { get; set; }
        public TitleBarStyle TitleBarStyle { get; set; }
        public string Title { get; set; }
        public bool Maximizable { get; set; }
        public WebPreferences WebPreferences { get; set; }
    }
}
