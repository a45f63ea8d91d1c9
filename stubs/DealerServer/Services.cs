// Stand-in for the dealer's Inventory, Communication, CallTracking and Search web services, the
// vehicle photo host (m.photo-host.example/AP/) and the geocoder (maps/api/geocode/json).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

public partial class Service
{
    const string PhotoHost = "http://m.photo-host.example/AP/";
    static readonly string[] VehicleFields = { "VIN", "StockNumber", "Year", "Make", "Model", "Trim", "Mileage", "BodyStyle", "Engine", "Transmission", "Color", "Interior", "Certified", "PreOwned", "OptionsList" };
    static readonly string[] PriceFields = { "Cost", "InternetPrice", "LotPrice", "NADARetailPrice", "KBBRetailPrice", "BlackBookRetailPrice" };

    JObject VehicleView(JObject v, bool full)
    {
        var photos = (v["Photos"] ?? new JArray()).Select(p => (string)p).ToList();
        var o = new JObject { ["Id"] = v["Id"], ["Title"] = Title(v) };
        foreach (var k in VehicleFields) if (v[k] != null) o[k] = v[k];
        foreach (var k in PriceFields) o[k] = v[k] ?? -1;
        var received = Utc(v["ReceivedUTC"]);
        o["Age"] = received == null ? -1 : (int)(DateTime.UtcNow - received.Value).TotalDays;
        o["PhotoUrl"] = photos.Count > 0 ? PhotoHost + photos[0] : null;
        o["FullPhotoURLs"] = new JArray(photos.Select(p => PhotoHost + p));
        o["ThumbPhotoURLs"] = new JArray(photos.Select(p => PhotoHost + "StockPhotoThumb.ashx?F=" + p + "&D=5"));
        o["PhotoCount"] = photos.Count;
        o["FullLoad"] = full;
        o["Downloaded"] = Now;
        return o;
    }

    static bool Any(string q) { return !string.IsNullOrWhiteSpace(q) && !q.StartsWith("All ", StringComparison.OrdinalIgnoreCase) && !q.StartsWith("no ", StringComparison.OrdinalIgnoreCase); }
    static bool Within(double value, string min, string max)
    {
        return (!double.TryParse(min, out var lo) || value >= lo) && (!double.TryParse(max, out var hi) || value <= hi);
    }

    /// <summary>Catalog rows for the year, make and model asked (each optional).</summary>
    IEnumerable<JObject> Catalog(Req r)
    {
        return T("catalog").Where(c => (r.Q("year") == null || Str(c, "Year") == r.Q("year")) && (r.Q("make") == null || string.Equals(Str(c, "Make"), r.Q("make"), StringComparison.OrdinalIgnoreCase))
            && (r.Q("model") == null || string.Equals(Str(c, "Model"), r.Q("model"), StringComparison.OrdinalIgnoreCase)));
    }
    IEnumerable<JObject> CatalogList(Req r, string list, string name)
    {
        return Catalog(r).SelectMany(c => c[list] ?? new JArray()).Select(x => (string)x).Distinct().OrderBy(x => x).Select(x => new JObject { [name] = x });
    }

    /// <summary>A 17-character VIN whose position 9 is its check digit: the transliterated characters times the position weights, modulo 11 (10 is X).</summary>
    static bool CheckDigitHolds(string vin)
    {
        if (!Regex.IsMatch(vin, "^[A-HJ-NPR-Z0-9]{17}$")) return false;
        int[] weights = { 8, 7, 6, 5, 4, 3, 2, 10, 0, 9, 8, 7, 6, 5, 4, 3, 2 };
        var sum = 0;
        for (int i = 0; i < 17; i++) sum += weights[i] * (char.IsDigit(vin[i]) ? vin[i] - '0' : "12345678-12345-7-923456789"[vin[i] - 'A'] - '0');
        return vin[8] == (sum % 11 == 10 ? 'X' : (char)('0' + sum % 11));
    }

    /// <summary>The model year position 10 names: its 30-year cycle from 1980 (A), at the latest turn not past next year; 0 for no year code.</summary>
    static int ModelYear(char code)
    {
        var i = "ABCDEFGHJKLMNPRSTVWXY123456789".IndexOf(code);
        if (i < 0) return 0;
        var year = 1980 + i;
        while (year + 30 <= DateTime.Today.Year + 1) year += 30;
        return year;
    }

    void MapInventory(WebApplication app, string b)
    {
        Map(app, "GET", b + "makes", r => T("catalog").Select(c => Str(c, "Make")).Distinct().OrderBy(x => x).Select(x => new JObject { ["Name"] = x }));
        Map(app, "GET", b + "makes/{year}", r => T("catalog").Where(c => Str(c, "Year") == r.R("year")).Select(c => Str(c, "Make")).Distinct().OrderBy(x => x).Select(x => new JObject { ["Name"] = x }));
        Map(app, "GET", b + "models", r => Catalog(r).Select(c => (Str(c, "Make"), Str(c, "Model"))).Distinct().OrderBy(x => x).Select(x => new JObject { ["Name"] = x.Item2, ["MakeName"] = x.Item1 }));
        Map(app, "GET", b + "trims", r => Catalog(r).SelectMany(c => c["Trims"].Select(t => (Str(c, "Model"), (string)t))).Distinct().Select(x => new JObject { ["Model"] = x.Item1, ["Name"] = x.Item2 }));
        Map(app, "GET", b + "Engines", r => CatalogList(r, "Engines", "EngineDescription"));
        Map(app, "GET", b + "transmission", r => CatalogList(r, "Transmissions", "TransmissionName"));
        Map(app, "GET", b + "InteriorColors", r => CatalogList(r, "InteriorColors", "ColorName"));
        Map(app, "GET", b + "ExteriorColors", r => CatalogList(r, "ExteriorColors", "ColorName"));
        Map(app, "GET", b + "DriveType", r => CatalogList(r, "DriveTypes", "DriveType"));
        Map(app, "GET", b + "BodyType", r => CatalogList(r, "BodyTypes", "BodyType"));
        Map(app, "GET", b + "doors", r => CatalogList(r, "Doors", "Doors"));
        Map(app, "GET", b + "vindecode/vincode", r =>
        {
            var vin = (r.Q("vin") ?? "").Trim().ToUpperInvariant();
            if (!CheckDigitHolds(vin)) return Fail("The VIN could not be decoded.", "404");
            var make = Str(db["manufacturers"], vin.Substring(0, 3));
            var cat = db["vinCatalog"][vin.Substring(0, 8)];
            var year = ModelYear(vin[9]);
            if (make == null || cat == null || year == 0) return Fail("The VIN could not be decoded.", "404");
            return new JObject
            {
                ["SquishVIN"] = vin.Substring(0, 8) + vin.Substring(9, 2), ["Year"] = year, ["Make"] = make, ["Model"] = cat["Model"],
                ["Model_List"] = cat["Model"], ["ModelSeries"] = cat["Model"], ["Trim"] = cat["Trim"], ["DriveType"] = new JArray(cat["DriveType"]), ["Doors"] = cat["Doors"],
                ["Engine_Description"] = cat["Engine"], ["BodyStyle"] = cat["BodyStyle"], ["Fuel_Type"] = cat["Fuel"], ["Decode_Source"] = 1,
            };
        });

        Map(app, "GET", b + "vehicles", r =>
        {
            var list = T("vehicles").Where(v => Int(v, "DealerID") == r.DealerId);
            var vin = r.Q("vin");
            if (!string.IsNullOrWhiteSpace(vin)) list = list.Where(v => (Str(v, "VIN") ?? "").EndsWith(vin.Trim(), StringComparison.OrdinalIgnoreCase));
            foreach (var word in (r.Q("q") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
                list = list.Where(v => new[] { "VIN", "StockNumber", "Year", "Make", "Model", "Trim", "Color" }.Any(k => Has(Str(v, k), word)));
            var type = (r.Q("type") ?? "A").ToUpperInvariant();
            list = list.Where(v => type == "N" ? !Bool(v, "PreOwned") : type == "U" ? Bool(v, "PreOwned") : type == "C" ? Bool(v, "Certified") : true);
            foreach (var k in new[] { "make", "model", "trim" }) { var q = r.Q(k); if (Any(q)) list = list.Where(v => string.Equals(Str(v, char.ToUpper(k[0]) + k.Substring(1)), q, StringComparison.OrdinalIgnoreCase)); }
            var views = list.Select(v => VehicleView(v, false)).Where(v => Within((double)v["LotPrice"], r.Q("minPrice"), r.Q("maxPrice"))
                && Within((int)v["Age"], r.Q("minAge"), r.Q("maxAge")) && Within((int)v["PhotoCount"], r.Q("minPhotos"), r.Q("maxPhotos")));
            var limit = r.QI("limit") > 0 ? r.QI("limit") : 30;
            return views.OrderBy(v => Str(v, "Title")).Skip((Math.Max(r.QI("page"), 1) - 1) * limit).Take(limit);
        });
        Map(app, "GET", b + "vehicles/{id}", r =>
        {
            var v = Get("vehicles", "Id", r.Id());
            return v == null || Int(v, "DealerID") != r.DealerId ? Fail("Vehicle not found.", "404") : (object)VehicleView(v, true);
        });
        Map(app, "GET", b + "vehicles/autolead/{id}", r =>
        {
            var v = Get("vehicles", "Id", Int(MyLead(r, r.Id()), "AutoID"));
            return v == null ? Fail("This lead has no vehicle of interest.", "404") : (object)VehicleView(v, true);
        });
        Map(app, "POST", b + "filehandler.ashx", r =>
        {
            var v = Get("vehicles", "Id", r.QI("id"));
            string error = v == null || Int(v, "DealerID") != r.DealerId ? "Vehicle not found." : !Bool(r.User, "CanUploadPhotos") ? "You may not upload photos." : r.Bytes.Length == 0 ? "No photo was sent." : null;
            if (error != null)
                return Json(new JObject { ["Success"] = false, ["Messages"] = new JArray(new JObject { ["ErrorCode"] = "400", ["ErrorMessage"] = error }), ["Processed"] = "false", ["ErrorMessage"] = error, ["PhotoID"] = -1 });
            var photoId = ((JObject)db["files"]).Properties().Count(p => p.Name.StartsWith("photos/")) + 1;
            var name = "v" + v["Id"] + "-" + photoId + ".jpg";
            Keep("photos/" + name, r.Bytes);
            if (v["Photos"] == null) v["Photos"] = new JArray();
            ((JArray)v["Photos"]).Add(name);
            var result = new JObject { ["Processed"] = "true", ["ErrorMessage"] = null, ["PhotoID"] = photoId, ["Url"] = PhotoHost + name };
            var env = new JObject { ["Success"] = true, ["Messages"] = new JArray(), ["Data"] = result.DeepClone() };
            env.Merge(result);
            return Json(env);
        });
    }

    JObject EmailView(JObject m)
    {
        var lead = Lead(Int(m, "AutoLeadID"));
        return new JObject
        {
            ["GlobalCustomerID"] = Int(lead, "GlobalCustomerID"), ["AutoLeadID"] = m["AutoLeadID"], ["AutoLeadMessageID"] = m["AutoLeadMessageID"], ["To"] = m["To"], ["From"] = m["From"],
            ["Subject"] = m["Subject"], ["Body"] = m["Content"], ["DealerILMTemplateID"] = m["DealerILMTemplateID"], ["GlobalCustomerTaskID"] = m["TaskID"], ["MovedBit"] = false,
            ["LeadMessageTypeID"] = m["LeadMessageTypeID"], ["MessageTimeUTC"] = m["MessageTimeUTC"],
        };
    }

    JObject NotificationView(JObject n)
    {
        var c = Cust(Int(n, "GlobalCustomerID"));
        var o = (JObject)n.DeepClone();
        o.Remove("UserID");
        o["FirstName"] = Str(c, "FirstName");
        o["LastName"] = Str(c, "LastName");
        o["Email"] = Str(c, "Email");
        o["HasBeenRead"] = Bool(n, "HasBeenRead");
        return o;
    }

    JObject MyNotification(Req r, long id) { var n = Get("notifications", "AlertLogID", id); return n != null && Int(n, "UserID") == Uid(r) ? n : null; }

    void MapCommunication(WebApplication app, string b)
    {
        Map(app, "POST", b + "SMS", r =>
        {
            var c = Cust(Int(r.B, "GlobalCustomerID"));
            var lead = LatestLead(Int(r.B, "GlobalCustomerID"));
            if (!Mine(r, c) || lead == null) return Fail("Customer not found.", "404");
            if (!Bool(Get("dealers", "ID", r.DealerId), "SMSEnabled")) return Fail("Texting is not enabled for this dealer.");
            if (c["SmsOptinStatus"]?.Type == JTokenType.Boolean && !Bool(c, "SmsOptinStatus")) return Fail("The customer has not agreed to receive texts.");
            if (Digits(Str(r.B, "ReceiverPhoneNumber")).Length < 10 || string.IsNullOrWhiteSpace(Str(r.B, "MesssageBody"))) return Fail("A text needs a phone number and a message.");
            return Add("messages", "AutoLeadMessageID", new JObject
            {
                ["AutoLeadID"] = lead["AutoLeadID"], ["LeadMessageTypeID"] = 7, ["UserID"] = Uid(r), ["MessageTimeUTC"] = Now,
                ["Content"] = r.B["MesssageBody"], ["To"] = Digits(Str(r.B, "ReceiverPhoneNumber")), ["From"] = Str(r.B, "FriendlyName"),
            })["AutoLeadMessageID"];
        });
        Map(app, "POST", b + "emails", r =>
        {
            var c = Cust(Int(r.B, "GlobalCustomerID"));
            var lead = MyLead(r, Int(r.B, "AutoLeadID")) ?? LatestLead(Int(r.B, "GlobalCustomerID"));
            if (!Mine(r, c) || lead == null) return Fail("Customer not found.", "404");
            if (Bool(c, "DoNotEmail")) return Fail("The customer does not accept e-mail.");
            if (!Regex.IsMatch(Str(r.B, "To") ?? "", @"\S+@\S+\.\S+")) return Fail("The e-mail needs a valid address.");
            var task = Get("tasks", "GlobalCustomerTaskID", Int(r.B, "GlobalCustomerTaskID"));
            if (task != null && Int(task, "GlobalCustomerID") == Int(c, "GlobalCustomerID")) task["Status"] = "C";
            return Add("messages", "AutoLeadMessageID", new JObject
            {
                ["AutoLeadID"] = lead["AutoLeadID"], ["LeadMessageTypeID"] = 3, ["UserID"] = Uid(r), ["MessageTimeUTC"] = Now, ["Subject"] = r.B["Subject"],
                ["Content"] = r.B["Body"], ["To"] = r.B["To"], ["From"] = r.User["Email"], ["DealerILMTemplateID"] = r.B["DealerILMTemplateID"], ["TaskID"] = r.B["GlobalCustomerTaskID"],
            })["AutoLeadMessageID"];
        });
        Map(app, "GET", b + "emails", r =>
        {
            var m = MyMessage(r, r.QI("autoleadmessageid"));
            return m == null || !new[] { 3, 4 }.Contains(Int(m, "LeadMessageTypeID")) ? Fail("E-mail not found.", "404") : (object)EmailView(m);
        });
        Map(app, "GET", b + "emails/getLastCustomerReply", r =>
        {
            if (!Mine(r, Cust(r.QI("globalcustomerid")))) return Fail("Customer not found.", "404");
            var m = Leads(r.QI("globalcustomerid")).SelectMany(l => T("messages").Where(x => Int(x, "AutoLeadID") == Int(l, "AutoLeadID") && Int(x, "LeadMessageTypeID") == 4))
                .OrderByDescending(x => Str(x, "MessageTimeUTC")).FirstOrDefault();
            return m == null ? null : EmailView(m);
        });
        Map(app, "GET", b + "notificationsettings/{token?}", r =>
        {
            if (string.IsNullOrEmpty(r.R("token"))) return Fail("This device is not registered for notifications.", "404");
            return db["notificationSettings"][r.R("token")] ?? db["defaultNotificationSettings"];
        });
        Map(app, "PUT", b + "notificationsettings/{token?}", r =>
        {
            if (string.IsNullOrEmpty(r.R("token"))) return Fail("This device is not registered for notifications.", "404");
            var s = (JObject)(db["notificationSettings"][r.R("token")] ?? db["defaultNotificationSettings"].DeepClone());
            foreach (var p in r.B.Properties().Where(p => p.Value.Type == JTokenType.Boolean)) s[p.Name] = p.Value;
            db["notificationSettings"][r.R("token")] = s;
            return null;
        });
        Map(app, "GET", b + "notifications", r =>
        {
            var token = r.Q("deviceToken");
            var user = Int(T("devices").FirstOrDefault(d => !string.IsNullOrEmpty(token) && Str(d, "Token") == token), "UserID");
            if (user == 0) return Fail("This device is not registered for notifications.", "404");
            return T("notifications").Where(n => Int(n, "UserID") == user).OrderByDescending(n => Str(n, "CreatedUTC")).Take(r.QI("limit") > 0 ? r.QI("limit") : 20).Select(NotificationView);
        });
        Map(app, "GET", b + "notifications/{id}", r => MyNotification(r, r.Id()) is JObject n ? NotificationView(n) : (object)Fail("Notification not found.", "404"));
        Map(app, "POST", b + "notifications/{id}", r =>
        {
            var n = MyNotification(r, r.Id());
            if (n == null) return Fail("Notification not found.", "404");
            n["HasBeenRead"] = true;
            return null;
        });
    }

    void MapOthers(WebApplication app)
    {
        Map(app, "GET", "CallTracking.ServiceBase/VCT/initiateCall", r =>
        {
            var dealer = Get("dealers", "ID", r.DealerId);
            var c = Cust(r.QI("globalCustomerId"));
            var lead = MyLead(r, r.QI("autoLeadId")) ?? LatestLead(r.QI("globalCustomerId"));
            if (!Bool(dealer, "CallTrackingEnabled")) return Fail("Call tracking is not enabled for this dealer.");
            if (!Mine(r, c) || lead == null) return Fail("Customer not found.", "404");
            if (Bool(c, "DoNotCall")) return Fail("The customer does not accept calls.");
            if (Digits(r.Q("calledParty")).Length < 10) return Fail("The phone number is not valid.");
            var m = Add("messages", "AutoLeadMessageID", new JObject { ["AutoLeadID"] = lead["AutoLeadID"], ["LeadMessageTypeID"] = 6, ["UserID"] = Uid(r), ["MessageTimeUTC"] = Now, ["MessageField1"] = "VCT" });
            var call = Add("calls", "CallId", new JObject
            {
                ["DealerId"] = r.DealerId, ["UserId"] = Uid(r), ["AutoLeadId"] = lead["AutoLeadID"], ["GlobalCustomerId"] = c["GlobalCustomerID"],
                ["CallSid"] = "CA" + Guid.NewGuid().ToString("N"), ["CallerPhoneNumber"] = r.User["Phone"], ["CalledPartyPhoneNumber"] = Digits(r.Q("calledParty")),
                ["FromNumber"] = dealer["TrackingNumber"], ["CallerStartTimeUTC"] = Now, ["OverallCallStatus"] = "initiated",
                ["AutoLeadMessageId"] = m["AutoLeadMessageID"], ["GlobalCustomerTaskId"] = r.QI("globalCustomerTaskId"),
            });
            return call;
        });
        Map(app, "PUT", "CallTracking.ServiceBase/VCT/CompleteVCTTask", r =>
        {
            var m = MyMessage(r, r.QI("autoLeadMessageId"));
            if (m == null) return Fail("Message not found.", "404");
            foreach (var call in T("calls").Where(x => Int(x, "AutoLeadMessageId") == r.QI("autoLeadMessageId")))
            {
                call["OverallCallStatus"] = "completed";
                var task = Get("tasks", "GlobalCustomerTaskID", Int(call, "GlobalCustomerTaskId"));
                if (task != null) task["Status"] = "C";
            }
            return null;
        });
        Map(app, "GET", "Search.ServiceBase/SearchAdapter", r =>
        {
            var words = (r.Q("searchtext") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return new JArray();
            return DealerCustomers(r).Where(c => words.All(w => new[] { "FirstName", "LastName", "CompanyName", "Email", "EmailAlt" }.Any(k => Has(Str(c, k), w))
                    || Digits(w).Length >= 3 && new[] { "EvePhone", "DayPhone", "CellPhone" }.Any(k => Digits(Str(c, k)).Contains(Digits(w)))))
                .OrderBy(c => Str(c, "LastName")).ThenBy(c => Str(c, "FirstName")).Select(CustomerView);
        });
        Map(app, "GET", "AP/StockPhotoThumb.ashx", r => Bytes(Blob("photos/" + r.Q("F"))), true);
        Map(app, "GET", "AP/{name}", r => Bytes(Blob("photos/" + r.R("name"))), true);
        // Only the shape of the Google Geocoding API's JSON reply is copied here. The real service
        // geocodes whole addresses and refuses requests without a valid key. This stub is mapped
        // anonymously, so it never checks a key. It resolves only the last five-digit number in
        // the address that appears in the seed's postal codes, and it always answers with either a
        // single APPROXIMATE result or an empty ZERO_RESULTS reply.
        Map(app, "GET", "maps/api/geocode/json", r =>
        {
            var address = r.Q("address") ?? "";
            var zip = Regex.Matches(address, @"\b\d{5}\b").Select(m => m.Value).LastOrDefault(z => db["postalCodes"][z] != null);
            if (zip == null) return Json(new JObject { ["results"] = new JArray(), ["status"] = "ZERO_RESULTS" });
            var place = db["postalCodes"][zip];
            var lines = address.Split('\n');
            return Json(new JObject
            {
                ["results"] = new JArray(new JObject
                {
                    ["formatted_address"] = (lines.Length > 1 ? lines[0].Trim() + ", " : "") + Str(place, "City") + ", " + Str(place, "State") + " " + zip + ", USA",
                    ["geometry"] = new JObject { ["location"] = new JObject { ["lat"] = place["Lat"], ["lng"] = place["Lng"] }, ["location_type"] = "APPROXIMATE" },
                }),
                ["status"] = "OK",
            });
        }, true);
    }
}
