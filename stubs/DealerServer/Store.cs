// Stand-in for the dealer's web services: the in-memory store loaded from seed.json, and the rows
// it hands out in the shapes the app's models read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class Service
{
    readonly JObject db;
    static readonly string[] RuntimeTables = { "devices", "views", "attachments", "calls", "idcards" };

    /// <summary>Seed dates written "@D HH:mm" mean D days from today, local time ("@0 later": between now and midnight); they are stored as UTC.</summary>
    public Service(string seedPath)
    {
        db = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(seedPath), Plain);
        foreach (var v in db.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.String).ToList())
        {
            var m = Regex.Match((string)v, @"^@(-?\d+)(?: (\d\d):(\d\d)| (later))?$");
            if (m.Success)
            {
                var local = DateTime.Today.AddDays(int.Parse(m.Groups[1].Value));
                if (m.Groups[2].Success) local = local.AddHours(int.Parse(m.Groups[2].Value)).AddMinutes(int.Parse(m.Groups[3].Value));
                if (m.Groups[4].Success) local = DateTime.Now.AddTicks((local.AddDays(1) - DateTime.Now).Ticks / 2);
                v.Value = Iso(local.ToUniversalTime());
            }
        }
        foreach (var t in RuntimeTables) if (db[t] == null) db[t] = new JArray();
        if (db["files"] == null) db["files"] = new JObject();
        if (db["notificationSettings"] == null) db["notificationSettings"] = new JObject();
    }

    IEnumerable<JObject> T(string table) { return db[table].Children<JObject>(); }
    JObject Get(string table, string key, long id) { return T(table).FirstOrDefault(o => (long?)o[key] == id); }
    JObject Add(string table, string key, JObject row)
    {
        row[key] = T(table).Select(o => (long?)o[key] ?? 0).DefaultIfEmpty(0).Max() + 1;
        ((JArray)db[table]).Add(row);
        return row;
    }
    byte[] Blob(string name) { var s = (string)db["files"][name]; return s == null ? null : Convert.FromBase64String(s); }
    void Keep(string name, byte[] data) { db["files"][name] = Convert.ToBase64String(data); }

    static string Iso(DateTime utc) { return utc.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture); }
    static string Now { get { return Iso(DateTime.UtcNow); } }
    /// <summary>Reads a stored or sent time as UTC: "Z" and offsets are converted, bare times are taken as UTC.</summary>
    static DateTime? Utc(JToken t)
    {
        var s = t == null || t.Type == JTokenType.Null ? null : (string)t;
        if (string.IsNullOrEmpty(s) || s.StartsWith("0001-01-01")) return null;
        return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
    }
    static string UtcText(JToken t) { var d = Utc(t); return d == null ? null : Iso(d.Value); }
    static string Str(JToken o, string k) { var v = o?[k]; return v == null || v.Type == JTokenType.Null ? null : (string)v; }
    static int Int(JToken o, string k) { var v = o?[k]; return v == null || v.Type == JTokenType.Null || !int.TryParse((string)v, out var i) ? 0 : i; }
    static bool Bool(JToken o, string k) { var v = o?[k]; return v != null && v.Type == JTokenType.Boolean && (bool)v; }
    static string Join(params string[] parts) { return string.Join(" ", parts.Where(p => !string.IsNullOrWhiteSpace(p))); }
    static string Digits(string s) { return Regex.Replace(s ?? "", @"\D", ""); }

    /// <summary>period: 1 today, 2 yesterday, 3 week to date, 4 last 7 days, 5 month to date, 6 last month, 7 the fixed "last year" range; local days, as UTC bounds.</summary>
    static (DateTime from, DateTime to) Period(int p)
    {
        var t = DateTime.Today;
        DateTime s = t, e = t;
        switch (p)
        {
            case 2: s = e = t.AddDays(-1); break;
            case 3: while (s.DayOfWeek != CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek) s = s.AddDays(-1); break;
            case 4: s = t.AddDays(-6); break;
            case 5: s = t.AddDays(1 - t.Day); break;
            case 6: s = t.AddDays(1 - t.Day).AddMonths(-1); e = t.AddDays(-t.Day); break;
            case 7: s = new DateTime(2012, 4, 1); e = new DateTime(2012, 5, 31); break;
        }
        return (DateTime.SpecifyKind(s, DateTimeKind.Local).ToUniversalTime(), DateTime.SpecifyKind(e.AddDays(1), DateTimeKind.Local).ToUniversalTime());
    }
    static bool In(JToken time, (DateTime from, DateTime to) p) { var d = Utc(time); return d >= p.from && d < p.to; }

    JObject UserRow(long id) { return Get("users", "UserID", id); }
    string UserName(long id) { var u = UserRow(id); return u == null ? null : Join(Str(u, "FirstName"), Str(u, "LastName")); }
    JObject Cust(long id) { return Get("customers", "GlobalCustomerID", id); }
    string CustName(JObject c) { return Join(Str(c, "FirstName"), Str(c, "LastName")); }
    JObject Lead(long id) { return Get("leads", "AutoLeadID", id); }
    JObject CustOf(JObject lead) { return Cust(Int(lead, "GlobalCustomerID")); }
    IEnumerable<JObject> Leads(long gcId) { return T("leads").Where(l => Int(l, "GlobalCustomerID") == gcId); }
    JObject LatestLead(long gcId) { return Leads(gcId).OrderByDescending(l => Int(l, "AutoLeadID")).FirstOrDefault(); }
    JObject Status(JObject lead) { return Get("leadStatuses", "LeadStatusID", Int(lead, "LeadStatusID")); }
    string Lookup(string kind, JToken id) { return Str(db["lookups"][kind].FirstOrDefault(o => Str(o, "Id") == (string)id), "Name"); }
    string Title(JObject v) { return Join(Str(v, "Year"), Str(v, "Make"), Str(v, "Model"), Str(v, "Trim")); }
    string VehicleText(JObject lead) { var v = Get("vehicles", "Id", Int(lead, "AutoID")); return v != null ? Title(v) : Str(lead, "Vehicle"); }
    bool Mine(Req r, JObject c) { return c != null && Int(c, "DealerID") == r.DealerId; }
    IEnumerable<JObject> DealerCustomers(Req r) { return T("customers").Where(c => Mine(r, c)); }
    IEnumerable<JObject> DealerLeads(Req r) { return T("leads").Where(l => Mine(r, CustOf(l))); }
    IEnumerable<JObject> DealerMessages(Req r) { return T("messages").Where(m => Mine(r, CustOf(Lead(Int(m, "AutoLeadID"))))); }
    JObject MessageType(JObject m) { return Get("messageTypes", "Id", Int(m, "LeadMessageTypeID")); }
    int LeadAge(JObject lead) { var d = Utc(lead?["CreatedUTC"]); return d == null ? 0 : (int)(DateTime.UtcNow - d.Value).TotalDays; }

    JObject CustomerView(JObject c)
    {
        var o = new JObject();
        foreach (var k in new[] { "GlobalCustomerID", "FirstName", "LastName", "CompanyName", "EvePhone", "DayPhone", "CellPhone", "Email", "EmailAlt", "Address", "City", "State", "PostalCode", "EvePhoneExt", "DayPhoneExt", "DoNotCall", "DoNotEmail", "DoNotMail", "SmsOptinStatus" })
            if (c[k] != null) o[k] = c[k];
        o["FullName"] = CustName(c);
        var lead = LatestLead(Int(c, "GlobalCustomerID"));
        var rep = lead != null ? Int(lead, "SalesPersonUserID") : Int(c, "SalesRepUserID");
        var u = UserRow(rep);
        o["CurrentSalesRepUserID"] = rep;
        o["SplitSalesRepUserID"] = Int(lead, "SplitSalesPersonUserID");
        o["SalesRepFirstName"] = Str(u, "FirstName");
        o["SalesRepLastName"] = Str(u, "LastName");
        o["IsOrphaned"] = u == null;
        o["AutoLeadId"] = Int(lead, "AutoLeadID");
        if (lead != null)
        {
            var st = Status(lead);
            o["LeadSourceName"] = Lookup("leadsources", lead["LeadSourceID"]);
            o["LeadStatusTypeName"] = Str(st, "Type");
            o["LeadStatusName"] = Str(st, "Name");
            o["LeadCreatedDate"] = lead["CreatedUTC"];
            o["LeadTypeId"] = Int(lead, "LeadTypeID");
        }
        return o;
    }

    JObject MessageView(JObject m)
    {
        var content = Str(m, "Content") ?? "";
        return new JObject
        {
            ["AutoLeadMessageID"] = m["AutoLeadMessageID"], ["AutoLeadID"] = Int(m, "AutoLeadID"),
            ["LeadMessageTypeID"] = Int(m, "LeadMessageTypeID"), ["LeadMessageTypeName"] = Str(MessageType(m), "Name"),
            ["MessageField1"] = Str(m, "MessageField1") ?? Str(m, "Subject"), ["MessageField2"] = Str(m, "MessageField2") ?? Str(m, "To"),
            ["MessageField3"] = Str(m, "MessageField3") ?? Str(m, "From"),
            ["MessageContentFirst300"] = content.Length > 300 ? content.Substring(0, 300) : content,
            ["MessageTimeUTC"] = m["MessageTimeUTC"], ["SalesPersonFullName"] = UserName(Int(m, "UserID")),
        };
    }

    /// <summary>A message row with its customer and lead, as the activity reports list them.</summary>
    JObject LeadDetailView(JObject m)
    {
        var lead = Lead(Int(m, "AutoLeadID"));
        var c = CustOf(lead);
        var o = MessageView(m);
        o["GlobalCustomerID"] = Int(c, "GlobalCustomerID");
        o["CustomerFullName"] = CustName(c);
        o["Vehicle"] = VehicleText(lead);
        o["LeadSourceName"] = Lookup("leadsources", lead["LeadSourceID"]);
        o["LeadStatusName"] = Str(Status(lead), "Name");
        o["SalesPersonFullName"] = UserName(Int(lead, "SalesPersonUserID"));
        return o;
    }

    JObject AppointmentView(JObject a)
    {
        var c = Cust(Int(a, "GlobalCustomerID"));
        var lead = Lead(Int(a, "AutoLeadID")) ?? LatestLead(Int(a, "GlobalCustomerID"));
        var o = new JObject
        {
            ["GlobalCustomerID"] = Int(a, "GlobalCustomerID"), ["FullName"] = CustName(c), ["Vehicle"] = VehicleText(lead),
            ["LeadStatusID"] = Int(lead, "LeadStatusID"), ["AutoLeadID"] = Int(lead, "AutoLeadID"),
            ["StartTimeUTC"] = a["StartTimeUTC"], ["EndTimeUTC"] = a["EndTimeUTC"] ?? Iso(Utc(a["StartTimeUTC"]).Value.AddHours(1)), ["Status"] = Str(a, "Status"),
            ["Completed"] = Str(a, "Status") == "C", ["GlobalCustomerAppointmentID"] = Int(a, "GlobalCustomerAppointmentID"),
            ["AppointmentTypeName"] = Lookup("appointmenttypes", a["GlobalCustomerAppointmentTypeID"]),
            ["Subject"] = Str(a, "Subject"), ["Memo"] = Str(a, "Memo"), ["CreatedUTC"] = a["CreatedUTC"],
            ["ConfirmedByUserID"] = a["ConfirmedByUserID"], ["ConfirmedUTC"] = a["ConfirmedUTC"],
            ["CompletedByUserID"] = Int(a, "CompletedByUserID"), ["CompletedUTC"] = a["CompletedUTC"],
            ["LastEditByUserID"] = a["LastEditByUserID"], ["LastUpdatedUTC"] = a["LastUpdatedUTC"],
        };
        foreach (var (prefix, key) in new[] { ("User", "UserID"), ("Created", "CreatedByUserID"), ("Confirmed", "ConfirmedByUserID"), ("Completed", "CompletedByUserID"), ("LastEdited", "LastEditByUserID") })
        {
            var u = UserRow(Int(a, key));
            o[prefix + "FirstName"] = Str(u, "FirstName");
            o[prefix + "LastName"] = Str(u, "LastName");
        }
        o["UserID"] = Int(a, "UserID");
        o["CreatedByUserID"] = Int(a, "CreatedByUserID");
        return o;
    }

    JObject TaskView(JObject t)
    {
        var lead = Lead(Int(t, "AutoLeadID")) ?? LatestLead(Int(t, "GlobalCustomerID"));
        return new JObject
        {
            ["GlobalCustomerTaskID"] = t["GlobalCustomerTaskID"], ["GlobalCustomerID"] = Int(t, "GlobalCustomerID"), ["AutoLeadID"] = Int(lead, "AutoLeadID"),
            ["GlobalCustomerTaskTypeID"] = Int(t, "GlobalCustomerTaskTypeID"), ["TaskTypeName"] = Str(Get("taskTypes", "Id", Int(t, "GlobalCustomerTaskTypeID")), "Name"),
            ["Status"] = Str(t, "Status"), ["Note"] = Str(t, "Note"), ["TaskDateUTC"] = t["TaskDateUTC"], ["DealerILMTemplateID"] = t["DealerILMTemplateID"],
            ["AssignedUserID"] = Int(t, "AssignedUserID"), ["SalesPersonFullName"] = UserName(Int(t, "AssignedUserID")),
            ["CreatedByUserFullName"] = UserName(Int(t, "CreatedByUserID")), ["Important"] = Bool(t, "Important"),
            ["LeadAge"] = LeadAge(lead), ["Disabled"] = Str(t, "Status") != "A",
        };
    }

    /// <summary>Open tasks of the user at the dealer, in the dashboard's groups: overdue first, then by task type.</summary>
    Dictionary<string, List<JObject>> TaskGroups(Req r)
    {
        var groups = new[] { "Alerts", "New", "FollowUp", "Reply", "Overdue" }.ToDictionary(g => g, g => new List<JObject>());
        foreach (var t in T("tasks").Where(t => Str(t, "Status") == "A" && Int(t, "AssignedUserID") == Int(r.User, "UserID") && Mine(r, Cust(Int(t, "GlobalCustomerID")))))
        {
            var type = Int(t, "GlobalCustomerTaskTypeID");
            var g = Utc(t["TaskDateUTC"]) < DateTime.UtcNow ? "Overdue" : type == 3 ? "Alerts" : type == 7 ? "New" : type == 2 ? "Reply" : "FollowUp";
            groups[g].Add(t);
        }
        return groups;
    }

    JObject UserDashboard(Req r)
    {
        var g = TaskGroups(r);
        var uid = Int(r.User, "UserID");
        var appts = UserAppointments(r);
        var recent = T("views").Where(v => Int(v, "UserID") == uid && Mine(r, Cust(Int(v, "GlobalCustomerID"))))
            .OrderByDescending(v => Str(v, "Viewed")).Take(10)
            .Select(v => new JObject { ["GlobalCustomerID"] = v["GlobalCustomerID"], ["CustomerFullName"] = CustName(Cust(Int(v, "GlobalCustomerID"))), ["LeadStatusName"] = Str(Status(LatestLead(Int(v, "GlobalCustomerID"))), "Name"), ["Viewed"] = v["Viewed"] });
        var active = DealerCustomers(r).Select(c => (c, l: LatestLead(Int(c, "GlobalCustomerID"))))
            .Where(x => x.l != null && Str(Status(x.l), "Type") == "Active" && (Int(x.l, "SalesPersonUserID") == uid || Int(x.l, "SplitSalesPersonUserID") == uid))
            .Select(x => new JObject { ["GlobalCustomerID"] = x.c["GlobalCustomerID"], ["CustomerFullName"] = CustName(x.c), ["LeadStatusName"] = Str(Status(x.l), "Name") });
        return new JObject
        {
            ["AlertTasks"] = g["Alerts"].Count, ["NewLeadTasks"] = g["New"].Count, ["ReplyTasks"] = g["Reply"].Count,
            ["FollowUpTasks"] = g["FollowUp"].Count, ["OverdueTasks"] = g["Overdue"].Count,
            ["ScheduledAppointments"] = ((JArray)appts["ScheduledAppointments"]).Count, ["PastdueAppointments"] = ((JArray)appts["PastDueAppointments"]).Count,
            ["ServiceAppointments"] = ((JArray)appts["ServiceAppointments"]).Count,
            ["RecentCustomers"] = new JArray(recent), ["ActiveLeads"] = new JArray(active),
        };
    }

    /// <summary>The user's open appointments split at now, and the dealer's service appointments from today on.</summary>
    JObject UserAppointments(Req r)
    {
        var uid = Int(r.User, "UserID");
        var open = T("appointments").Where(a => Str(a, "Status") == "A" && Int(a, "UserID") == uid && Mine(r, Cust(Int(a, "GlobalCustomerID")))).OrderBy(a => Str(a, "StartTimeUTC")).ToList();
        var today = DateTime.Today.ToUniversalTime();
        var service = T("serviceAppointments").Where(s => Mine(r, Cust(Int(s, "GlobalCustomerID"))) && Utc(s["AppointmentUTC"]) >= today).Select(s =>
        {
            var o = (JObject)s.DeepClone();
            o["CustomerFullName"] = CustName(Cust(Int(s, "GlobalCustomerID")));
            return o;
        });
        return new JObject
        {
            ["PastDueAppointments"] = new JArray(open.Where(a => Utc(a["StartTimeUTC"]) < DateTime.UtcNow).Select(AppointmentView)),
            ["ScheduledAppointments"] = new JArray(open.Where(a => Utc(a["StartTimeUTC"]) >= DateTime.UtcNow).Select(AppointmentView)),
            ["ServiceAppointments"] = new JArray(service),
        };
    }

    /// <summary>The fields the login reply and the dealer switch hand out for a user at a dealer.</summary>
    JObject UserAuth(JObject u, JObject dealer, string key)
    {
        var manager = Bool(u, "IsManager") || Bool(u, "IsAdmin");
        var ilm = Bool(u, "IsILMOnlyManager") || Bool(u, "IsAdmin");
        return new JObject
        {
            ["Key"] = key, ["FirstName"] = u["FirstName"], ["LastName"] = u["LastName"], ["DealerID"] = dealer["ID"], ["UserID"] = u["UserID"],
            ["UserSearchLevel"] = Int(u, "UserSearchLevel"), ["CanUploadPhotos"] = Bool(u, "CanUploadPhotos"),
            ["IsManagerOrAdmin"] = manager, ["IsManager"] = Bool(u, "IsManager"), ["IsAdmin"] = Bool(u, "IsAdmin"),
            ["IsILMOnlyManager"] = Bool(u, "IsILMOnlyManager"), ["IsILMOnlyManagerOrAdmin"] = ilm,
            ["IsCRMEnabled"] = Bool(dealer, "IsCRMEnabled"), ["IsNorraVoUser"] = Bool(u, "IsNorraVoUser"), ["SMSEnabled"] = Bool(dealer, "SMSEnabled"),
            ["DLScannerEnabled"] = Bool(dealer, "DLScannerEnabled"), ["AttachmentsEnabled"] = Bool(dealer, "AttachmentsEnabled"),
            ["InsuranceCardEnabled"] = Bool(dealer, "InsuranceCardEnabled"), ["PreventMobileTakingOwnership"] = Bool(dealer, "PreventMobileTakingOwnership"),
            ["Dealers"] = new JArray(u["Dealers"].Select(id => Get("dealers", "ID", (int)id)).Select(d => new JObject { ["ID"] = d["ID"], ["Name"] = d["Name"] })),
            ["norraVoDealers"] = new JArray(T("dealers").Where(d => d["norraVoDealerID"] != null).Select(d => new JObject { ["norraVoDealerID"] = d["norraVoDealerID"] })),
            ["DealerCallTrackingSettings"] = new JObject { ["CallTrackingEnabled"] = Bool(dealer, "CallTrackingEnabled") },
        };
    }
}
