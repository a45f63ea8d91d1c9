using System.Collections.Generic;
using System.IO;
using Launcher;

namespace VinMobile.Tests
{
    /// <summary>
    /// The server stand-in plus the app booted as the launcher does, in a fresh data folder, pointed
    /// at the plain-http server choice; tests drive it with the launcher's commands.
    /// </summary>
    public class AppFixture : ServerFixture
    {
        public string Boot()
        {
            var dir = Path.Combine(Path.GetTempPath(), "vinmobile-test-" + Path.GetRandomFileName());
            return DeviceLauncher.Boot(dir, new Dictionary<string, string> { { "ServerEnv", "http://wsvc.qa.example/" } });
        }

        public string Execute(string command)
        {
            return DeviceLauncher.Execute(command);
        }

        /// <summary>Signs in through the open login dialog; returns the screen.</summary>
        public string LogIn(string user = "jsmith", string password = "Sales#2024")
        {
            Execute("type user " + user);
            Execute("type pass " + password);
            return Execute("tap login");
        }
    }
}
