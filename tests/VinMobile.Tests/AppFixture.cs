using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Android.App;
using Launcher;
using Microsoft.AspNetCore.Builder;
using Xunit;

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

        /// <summary>A command, then waits while a HUD still shows a load in progress; returns the screen.</summary>
        public string X(string command)
        {
            var s = Execute(command);
            for (int i = 0; i < 30 && s.Contains("-- HUD:"); i++) s = Execute("wait");
            return s;
        }

        /// <summary>A command run with the server out of reach (the proxy on a closed port); returns the screen.</summary>
        public string Unreachable(string command)
        {
            var proxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            try { return X(command); } finally { WebRequest.DefaultWebProxy = proxy; }
        }

        /// <summary>The screen holds every part (the whole screen is the failure message).</summary>
        public static void Has(string screen, params string[] parts)
        {
            foreach (var p in parts) Assert.True(screen.Contains(p), "no " + p + " in:\n" + screen + string.Join("\n", Device.Errors));
        }

        /// <summary>A new process (on the given data folder, if any) signed in through its login dialog; returns the VinDash.</summary>
        public string Start(string user = "jsmith", string password = "Sales#2024", string dir = null)
        {
            var s = Boot(dir);
            for (int i = 0; i < 30 && !s.Contains("-- Dialog \"Login\""); i++) s = Execute("wait");
            s = LogIn(user, password);
            for (int i = 0; i < 50 && (s.Contains("-- HUD:") || !s.Contains("#txt_dealer_name")); i++) { Thread.Sleep(100); s = Execute("wait"); }
            Has(s, "#txt_dealer_name");
            return s;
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
