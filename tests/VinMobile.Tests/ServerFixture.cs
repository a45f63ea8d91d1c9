using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using LorleTro.Common;
using LorleTro.Common.Model;
using LorleTro.Models;
using Microsoft.AspNetCore.Builder;

namespace VinMobile.Tests
{
    /// <summary>
    /// The dealer server stand-in, started once per test run on a free loopback port. The
    /// process's proxy sends the library's fixed hosts to it; loopback addresses go direct.
    /// </summary>
    public class ServerFixture
    {
        static readonly Lazy<(WebApplication app, string url)> Server = new Lazy<(WebApplication, string)>(() =>
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var url = string.Format("http://127.0.0.1:{0}", ((IPEndPoint)probe.LocalEndpoint).Port);
            probe.Stop();
            var app = DealerServer.Start(url);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => app.StopAsync().Wait();
            return (app, url);
        });

        public ServerFixture()
        {
            WebRequest.DefaultWebProxy = new WebProxy(Url) { BypassProxyOnLocal = true };
        }

        public string Url { get { return Server.Value.url; } }

        /// <summary>Signs in a seeded user against the QA server name, as the login screen does.</summary>
        public Task<bool> Login(string user = "jsmith", string password = "Sales#2024")
        {
            Global.BaseUrl = Global.Server_QA;
            Global.CurrentUserPassword = password;
            return LorleTro.Common.Model.Login.Authenticate(user, password, new MobileDevice { Token = "test-device-" + user, Model = "Test" });
        }
    }
}
