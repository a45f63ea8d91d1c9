// Uses the LorleTro library on its own: signs in, searches a customer and reads their dashboard.
// Without --server URL it starts the dealer server stand-in in-process on a free loopback port.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using LorleTro.Common;
using LorleTro.Common.Model;
using LorleTro.Models;

var at = Array.IndexOf(args, "--server");
var server = at >= 0 ? args[at + 1] : null;
if (server == null)
{
    var probe = new TcpListener(IPAddress.Loopback, 0);
    probe.Start();
    server = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
    probe.Stop();
    DealerServer.Start(server);
}

// The library names fixed hosts; the proxy sends them to the server.
WebRequest.DefaultWebProxy = new WebProxy(server);
Global.BaseUrl = Global.Server_QA;

if (!await Login.Authenticate("jsmith", "Sales#2024", new MobileDevice { Token = "example-device", Model = "Console" }))
{
    Console.WriteLine("Sign-in failed: " + Global.ErrorMessage);
    return 1;
}
Console.WriteLine("Signed in as {0} at {1}", Global.CurrentUserFriendlyName, Global.Dealers.First(d => d.DealerId == Global.DealerId).Name);

var found = await Customer.Load("Hughes");
Console.WriteLine("Search \"Hughes\": {0} customer(s)", found.Count);
var dashboard = await CustomerDashboard.Load(found[0].GlobalCustomerID);
var c = dashboard.Customer;
Console.WriteLine("{0} {1} ({2})", c.FirstName, c.LastName, c.CompanyName);
Console.WriteLine("  cell {0}, e-mail {1}", Utils.FormatPhone(c.CellPhone), c.Email);
Console.WriteLine("  open tasks {0}, appointments {1}, trade-in {2}, can e-mail {3}",
    dashboard.TaskCount, dashboard.AppointmentCount, dashboard.HasTradeInInfo, dashboard.CanSendEmail);
return 0;
