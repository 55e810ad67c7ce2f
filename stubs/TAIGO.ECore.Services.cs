// Stand-in for TAIGO.ECore's services and game installer. The settings are kept in files in the
// working folder; UniversalStarter reports a few stages and prints the launch it would make, since
// the game itself is not installed or started here.
using System.Text.Json;
using NLog;
using ProjBobcat.Class.Model;
using ProjBobcat.DefaultComponent.Authenticator;
using TAIGO.ECore.Entities;
using TAIGO.ECore.Entities.Installers;
using TAIGO.ECore.Entities.Settings;
using TAIGO.ECore.Services;
using TAIGO.ECore.Utilities;

namespace TAIGO.ECore.Services
{
    public static class DirectoryService
    {
        private const string FileName = "directory.data";

        public static string GetDirPath() => File.Exists(FileName) ? File.ReadAllText(FileName) : Directory.GetCurrentDirectory();

        public static Task SetDirPath(string path) => File.WriteAllTextAsync(FileName, path);
    }

    public static class AssembliesService
    {
        private const string FileName = "assemblies.data";

        public static async Task<List<string>> GetAssemblyListAsync(int serverId) =>
            (await ApiClient.GetServerAsync(serverId))?.Assemblies ?? new List<string>();

        public static async Task<string> GetAssemblyAsync(int serverId) => (await ReadAsync()).GetValueOrDefault(serverId);

        public static async Task SetAssemblyAsync(int serverId, string assembly)
        {
            var saved = await ReadAsync();
            saved[serverId] = assembly;
            await File.WriteAllTextAsync(FileName, JsonSerializer.Serialize(saved));
        }

        private static async Task<Dictionary<int, string>> ReadAsync() => File.Exists(FileName)
            ? Utils.toObject<Dictionary<int, string>>(await File.ReadAllTextAsync(FileName))
            : new Dictionary<int, string>();
    }

    public static class OptionModsService
    {
        private const string FileName = "mods.data";

        public static async Task<List<OptionMod>> GetModsAsync(int serverId) =>
            (await ApiClient.GetServerAsync(serverId))?.Mods ?? new List<OptionMod>();

        /// <summary>Saves the mod's state in mods.data as a list of { jar, Enable }.</summary>
        public static async Task SetModStateAsync(int serverId, string name, bool enable)
        {
            var jar = (await GetModsAsync(serverId)).First(mod => mod.Name == name).jar;
            var states = File.Exists(FileName)
                ? Utils.toObject<List<ModState>>(await File.ReadAllTextAsync(FileName))
                : new List<ModState>();
            states.RemoveAll(state => state.jar == jar);
            states.Add(new ModState(jar, enable));
            await File.WriteAllTextAsync(FileName, JsonSerializer.Serialize(states));
        }

        private record ModState(string jar, bool Enable);
    }
}

namespace TAIGO.ECore.Entities.Installers
{
    public class MDownloadProgress
    {
        public int Stage { get; set; }
        public int TotalStages { get; set; }
        public double TotalProgress { get; set; }
        public string Status { get; set; }
        public double Progress { get; set; }
        public string Speed { get; set; }
    }
}

namespace TAIGO.ECore.Entities.Settings
{
    public class InstallerSettings
    {
        public OfflineAuthenticator Authenticator { get; set; }
        public uint Memory { get; set; }
        public IProgress<MDownloadProgress> Progress { get; set; }
        public ClientServer Server { get; set; }
        public NativeReplacementPolicy NativeReplacementPolicy { get; set; }
    }
}

namespace TAIGO.ECore.Installers
{
    public class UniversalStarter
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        public InstallerSettings Settings { get; set; }

        public async Task StartAsync()
        {
            var server = Settings.Server;
            var assembly = await AssembliesService.GetAssemblyAsync(server.Id) ?? server.Assemblies.FirstOrDefault();
            string[] stages = { "Checking the game data", $"Downloading assembly {assembly}", "Starting the game" };
            for (var stage = 1; stage <= stages.Length; stage++)
            {
                for (var progress = 0; progress <= 100; progress += 50)
                {
                    Settings.Progress.Report(new MDownloadProgress
                    {
                        Stage = stage,
                        TotalStages = stages.Length,
                        TotalProgress = ((stage - 1) * 100 + progress) / (double)stages.Length,
                        Status = stages[stage - 1],
                        Progress = progress
                    });
                    await Task.Delay(400);
                }
            }

            var authenticator = Settings.Authenticator;
            Logger.Info($"Launch: user {authenticator.Username}, memory {Settings.Memory} MB, " +
                        $"server {server.Name} ({server.Id}), assembly {assembly}, game folder {authenticator.LauncherAccountParser.RootPath}");
        }
    }
}
