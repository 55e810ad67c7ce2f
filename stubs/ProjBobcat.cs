// Stand-in for ProjBobcat, the game-launch library: only the types and members the launcher sets.
namespace ProjBobcat.Class.Model
{
    public enum NativeReplacementPolicy { Disabled, LegacyOnly, All }
}

namespace ProjBobcat.Class.Model.LauncherAccount
{
    public class LauncherAccountModel
    {
        public string MojangClientToken { get; set; }
    }
}

namespace ProjBobcat.DefaultComponent.Launch
{
    using ProjBobcat.Class.Model.LauncherAccount;

    /// <summary>
    /// Only stores its two arguments. ProjBobcat's parser reads or creates the launcher account
    /// file under the root path.
    /// </summary>
    public class DefaultLauncherAccountParser(string rootPath, Guid clientToken)
    {
        public string RootPath { get; } = rootPath;
        public Guid ClientToken { get; } = clientToken;
        public LauncherAccountModel LauncherAccount { get; set; }
    }
}

namespace ProjBobcat.DefaultComponent.Authenticator
{
    using ProjBobcat.DefaultComponent.Launch;

    public class OfflineAuthenticator
    {
        public string Username { get; set; }
        public DefaultLauncherAccountParser LauncherAccountParser { get; set; }
    }
}
