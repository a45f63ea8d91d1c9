using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Launcher;
using Microsoft.AspNetCore.Builder;

namespace VinMobile.Tests
{
    /// <summary>
    /// A server stand-in of the test class's own (a fresh store from the seed, so classes don't see
    /// each other's changes) plus the app booted as the launcher does, in a fresh data folder,
    /// pointed at the plain-http server choice; tests drive it with the launcher's commands.
    /// </summary>
    public class AppFixture : ServerFixture, IDisposable
    {
        readonly WebApplication server;

        public AppFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = DealerServer.Start(Url);
            WebRequest.DefaultWebProxy = new WebProxy(Url) { BypassProxyOnLocal = true };
        }

        public new string Url { get; private set; }

        /// <summary>A new process, on a data folder of its own or the given one (kept between boots, as the device keeps it).</summary>
        public string Boot(string dir = null)
        {
            dir ??= Path.Combine(Path.GetTempPath(), "vinmobile-test-" + Path.GetRandomFileName());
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

        public void Dispose()
        {
            server.StopAsync().Wait();
        }
    }
}
