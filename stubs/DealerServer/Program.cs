// Stand-in for the dealer's web services (CRM, Inventory, Communication, CallTracking and Search
// services, the vehicle photo host and the geocoder): start-up, routing, keys and the reply envelope.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

var urlArg = Array.IndexOf(args, "--urls");
var seedArg = Array.IndexOf(args, "--seed");
var server = DealerServer.Start(urlArg >= 0 ? args[urlArg + 1] : "http://127.0.0.1:5080", seedArg >= 0 ? args[seedArg + 1] : null);
Console.WriteLine("Dealer server listening on " + string.Join(", ", server.Urls));
server.WaitForShutdown();

/// <summary>Starts the service on a url with the store loaded from the seed file (seed.json beside the assembly by default).</summary>
public static class DealerServer
{
    public static WebApplication Start(string url, string seedPath = null)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url);
        var app = builder.Build();
        var service = new Service(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
        service.MapAll(app);
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }
}

/// <summary>One request: query, route values, body, and the signed-in user the key names.</summary>
public class Req
{
    public HttpContext Http;
    public JToken Body;
    public byte[] Bytes;
    public JObject User;
    public int DealerId;
    public string Key;
    public string Q(string name) { var v = Http.Request.Query[name]; return v.Count > 0 ? v[0] : null; }
    public int QI(string name) { return int.TryParse(Q(name), out var v) ? v : 0; }
    public string R(string name) { return Http.Request.RouteValues.TryGetValue(name, out var v) ? v as string : null; }
    public long Id(string name = "id") { return long.TryParse(R(name) ?? Q(name), out var v) ? v : 0; }
    public JObject B { get { return Body as JObject ?? new JObject(); } }
}

/// <summary>A failure reply (Success false plus a message) or raw bytes.</summary>
public class Reply
{
    public string Code, Message, ContentType;
    public byte[] Raw;
    public int Status = 200;
}

public partial class Service
{
    class Session { public int UserId, DealerId; }
    readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
    string lastKey;
    static readonly JsonSerializerSettings Plain = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

    public static Reply Fail(string message, string code = "400") { return new Reply { Code = code, Message = message }; }
    static Reply Bytes(byte[] data, string type = "image/jpeg") { return data == null ? new Reply { Status = 404, Raw = new byte[0], ContentType = "text/plain" } : new Reply { Raw = data, ContentType = type }; }
    static Reply Json(JToken raw) { return new Reply { Raw = Encoding.UTF8.GetBytes(raw.ToString(Formatting.None)), ContentType = "application/json" }; }

    string NewKey(int userId, int dealerId)
    {
        var key = Guid.NewGuid().ToString("N");
        sessions[key] = new Session { UserId = userId, DealerId = dealerId };
        lastKey = key;
        return key;
    }

    /// <summary>G requests carry Vin-Token and must name a live key; writes carry none and act for the most recent key.</summary>
    bool Authenticate(Req r)
    {
        string key = r.Http.Request.Headers.TryGetValue("Vin-Token", out var h) ? h.ToString() : lastKey;
        if (key == null || !sessions.TryGetValue(key, out var s)) return false;
        if (h.Count > 0) lastKey = key;
        r.User = Get("users", "UserID", s.UserId);
        r.DealerId = s.DealerId;
        r.Key = key;
        return r.User != null;
    }

    void Map(WebApplication app, string verbs, string pattern, Func<Req, object> handler, bool anon = false)
    {
        app.MapMethods(pattern, verbs.Split(','), (HttpContext c) => Run(c, handler, anon));
    }

    async Task Run(HttpContext c, Func<Req, object> handler, bool anon)
    {
        var r = new Req { Http = c };
        var ms = new MemoryStream();
        if (c.Request.HasFormContentType)
        {
            var form = await c.Request.ReadFormAsync();
            if (form.Files.Count > 0) await form.Files[0].CopyToAsync(ms);
        }
        else await c.Request.Body.CopyToAsync(ms);
        r.Bytes = ms.ToArray();
        if (r.Bytes.Length > 0 && (c.Request.ContentType ?? "").Contains("json"))
        {
            try { r.Body = JsonConvert.DeserializeObject<JToken>(Encoding.UTF8.GetString(r.Bytes), Plain); } catch (JsonException) { }
        }
        Reply reply;
        byte[] body;
        lock (this)
        {
            object result;
            if (!anon && !Authenticate(r)) result = new Reply { Code = "401", Message = "Your session has expired. Please sign in again.", Status = 401 };
            else
            {
                try
                {
                    result = handler(r);
                    if (result is IEnumerable<JObject> rows) result = new JArray(rows);
                }
                catch (Exception ex) { result = Fail(ex.Message, "500"); }
            }
            reply = result as Reply;
            if (reply != null && reply.Raw != null) body = reply.Raw;
            else
            {
                var env = new JObject { ["Success"] = reply == null, ["Messages"] = new JArray() };
                if (reply == null) env["Data"] = result == null ? JValue.CreateNull() : JToken.FromObject(result, JsonSerializer.Create());
                else ((JArray)env["Messages"]).Add(new JObject { ["ErrorCode"] = reply.Code, ["ErrorMessage"] = reply.Message });
                body = Encoding.UTF8.GetBytes(env.ToString(Formatting.None));
            }
        }
        c.Response.ContentType = reply != null && reply.Raw != null ? reply.ContentType : "application/json; charset=utf-8";
        c.Response.StatusCode = reply != null ? reply.Status : 200;
        await c.Response.Body.WriteAsync(body, 0, body.Length);
    }

    public void MapAll(WebApplication app)
    {
        // One path segment per slash: "showroom//" (an empty report name) reads as "showroom/".
        app.Use((c, next) => { c.Request.Path = new PathString(Regex.Replace(c.Request.Path.Value ?? "", "/{2,}", "/")); return next(c); });
        app.UseRouting();
        MapCrm(app, "CRM.ServiceBase/");
        MapLeads(app, "CRM.ServiceBase/");
        MapInventory(app, "Inventory.ServiceBase/");
        MapCommunication(app, "Communication.ServiceBase/");
        MapOthers(app);
        app.MapFallback((HttpContext c) => Run(c, r => new Reply { Code = "404", Message = "No such service: " + c.Request.Path, Status = 404 }, true));
    }
}
