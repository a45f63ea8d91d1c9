// Stand-in for the dealer's CRM web service (CRM.ServiceBase), lead part: leads, lead messages and
// call logs, activity reports, trade-ins and their hand-off to partner dealers.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

public partial class Service
{
    /// <summary>
    /// Registers lead routes under the base path b: creating and updating leads through SaveLead,
    /// lead summaries and sale notes, reactivation, vehicle links, lead messages, logged calls with
    /// follow-up tasks, message reports by kind, and trade-ins with their hand-off to a partner
    /// dealer. Lookups of leads, messages and trade-ins go through MyLead, which returns a lead
    /// only when Mine accepts the lead's customer. Many handlers therefore answer with a 404 Fail
    /// for a lead outside the caller's reach.
    /// </summary>
    static readonly string[] TradeFields = { "AssignedValue", "BodyStyle", "Color", "Condition", "Doors", "DriveType", "EngineName", "InteriorColorName", "Make", "Memo", "Mileage", "Model", "ModelTrim", "TransmissionName", "VIN", "YearName" };

    JObject MyLead(Req r, long id) { var l = Lead(id); return Mine(r, CustOf(l)) ? l : null; }

    void MapLeads(WebApplication app, string b)
    {
        Map(app, "POST", b + "leads/customerleads", r =>
        {
            var c = SaveCustomer(r, r.B["Customer"] as JObject ?? new JObject());
            if (!(c is JObject customer)) return c;
            var lead = SaveLead(r, r.B["AutoLead"] as JObject ?? new JObject(), Int(customer, "GlobalCustomerID"));
            return lead is JObject l ? new JObject { ["GlobalCustomerID"] = customer["GlobalCustomerID"], ["AutoLeadID"] = l["AutoLeadID"] } : lead;
        });
        Map(app, "POST", b + "leads/autoleads/PostSave", r => { var l = SaveLead(r, r.B, Int(r.B, "GlobalCustomerID")); return l is JObject o ? o["AutoLeadID"] : l; });
        Map(app, "GET", b + "leads/autoleads/{id}/summary", r =>
        {
            var l = MyLead(r, r.Id());
            if (l == null) return Fail("Lead not found.", "404");
            var st = Status(l);
            var contacts = T("messages").Where(m => Int(m, "AutoLeadID") == r.Id() && new[] { 3, 6, 7 }.Contains(Int(m, "LeadMessageTypeID"))).Select(m => Str(m, "MessageTimeUTC")).OrderBy(s => s).ToList();
            return new JObject
            {
                ["AutoLeadID"] = l["AutoLeadID"], ["SalesPersonUserID"] = Int(l, "SalesPersonUserID"), ["LeadSourceID"] = Int(l, "LeadSourceID"),
                ["LeadStatusID"] = Int(l, "LeadStatusID"), ["LeadTypeID"] = Int(l, "LeadTypeID"), ["SplitSalesPersonUserID"] = Int(l, "SplitSalesPersonUserID"),
                ["GlobalCustomerID"] = l["GlobalCustomerID"], ["CustomerFullName"] = CustName(CustOf(l)), ["LeadStatusName"] = Str(st, "Name"),
                ["LeadStatusTypeName"] = Str(st, "Type"), ["SalesPersonFullName"] = UserName(Int(l, "SalesPersonUserID")), ["BDAgentFullName"] = UserName(Int(l, "BDAgentUserID")),
                ["CreatedUTC"] = l["CreatedUTC"], ["LeadSourceName"] = Lookup("leadsources", l["LeadSourceID"]), ["Note"] = l["Note"],
                ["Contacted"] = contacts.Count > 0, ["OnShowRoom"] = Bool(l, "OnShowRoom"),
                ["FirstAttemptedContactUTC"] = contacts.FirstOrDefault() ?? "0001-01-01T00:00:00", ["LastAttemptedOrActualContactUTC"] = contacts.LastOrDefault() ?? "0001-01-01T00:00:00",
                ["ShowroomVisits"] = new JArray(T("visits").Where(v => Int(v, "AutoLeadID") == r.Id()).Select(v => new JObject { ["AutoLeadVisitID"] = v["AutoLeadVisitID"], ["ActivityDate"] = v["ActivityDate"], ["VisitResultID"] = v["VisitResultID"] })),
            };
        });
        Map(app, "GET", b + "leads/autoleads/{id}/salenote", r =>
        {
            var l = MyLead(r, r.Id());
            var s = l?["Sale"];
            if (s == null) return Fail("This lead has no sale.", "404");
            return new JObject
            {
                ["AutoLeadMessageID"] = Int(s, "AutoLeadMessageID"), ["AutoLeadSaleNoteID"] = l["AutoLeadID"], ["LeadStatusName"] = Str(Status(l), "Name"),
                ["StockNumber"] = s["StockNumber"], ["VehicleYear"] = Int(s, "VehicleYear"), ["VehicleMake"] = s["VehicleMake"], ["VehicleModel"] = s["VehicleModel"],
                ["VIN"] = s["VIN"], ["DealNumber"] = s["DealNumber"], ["SalesPersonFullName"] = UserName(Int(l, "SalesPersonUserID")),
                ["SplitSalesPersonFullName"] = UserName(Int(l, "SplitSalesPersonUserID")), ["SoldDateUTC"] = s["SoldDateUTC"],
            };
        });
        Map(app, "PUT", b + "leads/autoleads/{id}/reactivate", r =>
        {
            var l = MyLead(r, r.Id());
            if (l == null || Int(l, "GlobalCustomerID") != r.QI("globalcustomerid")) return Fail("Lead not found.", "404");
            if (Str(Status(l), "Type") == "Active") return Fail("The lead is already active.");
            l["LeadStatusID"] = T("leadStatuses").First(s => Str(s, "Type") == "Active")["LeadStatusID"];
            return null;
        });
        Map(app, "POST", b + "leads/autoleads/{id}/addvehicle", r =>
        {
            var l = MyLead(r, r.Id());
            var v = Get("vehicles", "Id", Int(r.B, "AutoID"));
            if (l == null || v == null || Int(v, "DealerID") != r.DealerId) return Fail("Lead or vehicle not found.", "404");
            l["AutoID"] = v["Id"];
            return null;
        });
        Map(app, "POST", b + "Leads/VehicleOfInterest", r =>
        {
            var l = MyLead(r, Int(r.B, "AutoLeadId"));
            var v = T("vehicles").FirstOrDefault(x => string.Equals(Str(x, "VIN"), Str(r.B, "VIN"), StringComparison.OrdinalIgnoreCase) && Int(x, "DealerID") == Int(r.B, "DealerId"));
            if (l != null && v != null) l["AutoID"] = v["Id"];
            return new JObject { ["IsSuccessful"] = l != null && v != null };
        });
        Map(app, "GET", b + "leads/autoleads/all", r => DealerLeads(r).Where(l => In(l["CreatedUTC"], Period(r.QI("period")))).OrderByDescending(l => Str(l, "CreatedUTC")).Select(l =>
        {
            var contacts = T("messages").Where(m => Int(m, "AutoLeadID") == Int(l, "AutoLeadID") && new[] { 3, 6, 7 }.Contains(Int(m, "LeadMessageTypeID"))).Select(m => Str(m, "MessageTimeUTC")).OrderBy(s => s).ToList();
            return new JObject
            {
                ["GlobalCustomerID"] = l["GlobalCustomerID"], ["CustomerFullName"] = CustName(CustOf(l)), ["Status"] = Str(Status(l), "Name"),
                ["SalesPersonFullName"] = UserName(Int(l, "SalesPersonUserID")), ["SplitSalesPersonFullName"] = UserName(Int(l, "SplitSalesPersonUserID")),
                ["Source"] = Lookup("leadsources", l["LeadSourceID"]), ["Type"] = Lookup("userleadtypes", l["LeadTypeID"]), ["HaveBeenContacted"] = contacts.Count > 0,
                ["CreatedUTC"] = l["CreatedUTC"], ["FirstAttemptedContactUTC"] = contacts.FirstOrDefault(), ["LastAttemptedContactUTC"] = contacts.LastOrDefault(),
                ["Vehicle"] = VehicleText(l), ["CustomerType"] = Leads(Int(l, "GlobalCustomerID")).Count() > 1 ? "Returning" : "New",
            };
        }));
        Map(app, "GET", b + "leads/permissions/addactive", r =>
        {
            var active = Leads(r.QI("globalcustomerid")).Any(l => Str(Status(l), "Type") == "Active");
            return new JObject { ["HasPermission"] = !active, ["Message"] = active ? "This customer already has an active lead." : null };
        });

        Map(app, "GET", b + "leads/autoleadmessages", r => MyLead(r, r.QI("autoleadid")) == null ? Fail("Lead not found.", "404")
            : T("messages").Where(m => Int(m, "AutoLeadID") == r.QI("autoleadid")).OrderByDescending(m => Str(m, "MessageTimeUTC")).Select(MessageView));
        Map(app, "GET", b + "leads/autoleadmessages/{id}", r =>
        {
            var m = MyMessage(r, r.Id());
            if (m == null) return Fail("Message not found.", "404");
            return r.Q("leadmessagetypeid") != null ? Str(m, "Content") ?? "" : (object)MessageView(m);
        });
        Map(app, "GET", b + "leads/autoleadmessages/{id}/messagecontent", r => MyMessage(r, r.Id()) is JObject m ? Str(m, "Content") ?? "" : (object)Fail("Message not found.", "404"));
        Map(app, "POST", b + "leads/AutoLeadMessages/PostAutoLeadMessage", r =>
        {
            var m = MyMessage(r, Int(r.B, "AutoLeadMessageID"));
            if (m == null)
            {
                var l = MyLead(r, Int(r.B, "AutoLeadID"));
                if (l == null) return Fail("Lead not found.", "404");
                m = Add("messages", "AutoLeadMessageID", new JObject { ["AutoLeadID"] = l["AutoLeadID"], ["UserID"] = Uid(r), ["MessageTimeUTC"] = UtcText(r.B["MessageTimeUTC"]) ?? Now });
            }
            if (Int(r.B, "LeadMessageTypeID") > 0) m["LeadMessageTypeID"] = Int(r.B, "LeadMessageTypeID");
            foreach (var k in new[] { "MessageField1", "MessageField2", "MessageField3" }) if (r.B[k] != null) m[k] = r.B[k];
            if (r.B["MessageContent"] != null) m["Content"] = r.B["MessageContent"];
            return m["AutoLeadMessageID"];
        });
        Map(app, "GET", b + "leads/customerleads/{kind}", r =>
        {
            var types = new System.Collections.Generic.Dictionary<string, int> { ["inboundcalls"] = 5, ["outboundcalls"] = 6, ["inboundemails"] = 4, ["outboundemails"] = 3, ["reademails"] = 3 };
            var kind = r.R("kind").ToLowerInvariant();
            if (!types.ContainsKey(kind)) return Fail("Unknown report.", "404");
            return DealerMessages(r).Where(m => Int(m, "LeadMessageTypeID") == types[kind] && (kind != "reademails" || Bool(m, "Read")) && In(m["MessageTimeUTC"], Period(r.QI("period"))))
                .OrderByDescending(m => Str(m, "MessageTimeUTC")).Select(LeadDetailView);
        });
        Map(app, "POST", b + "leads/log", r =>
        {
            var l = MyLead(r, Int(r.B, "AutoLeadID")) ?? (Mine(r, Cust(Int(r.B, "GlobalCustomerID"))) ? LatestLead(Int(r.B, "GlobalCustomerID")) : null);
            if (l == null) return Fail("Lead not found.", "404");
            var m = Add("messages", "AutoLeadMessageID", new JObject
            {
                ["AutoLeadID"] = l["AutoLeadID"], ["LeadMessageTypeID"] = Int(r.B, "Type") == 1 ? 5 : 6, ["UserID"] = Uid(r),
                ["MessageTimeUTC"] = UtcText(r.B["CallDateTimeUTC"]) ?? Now, ["Content"] = r.B["Note"],
                ["MessageField1"] = r.B["NumberDialedCode"], ["MessageField2"] = r.B["CustomerContactedCode"],
            });
            var task = Get("tasks", "GlobalCustomerTaskID", Int(r.B, "GlobalCustomerTaskID"));
            if (Bool(r.B, "CompleteTask") && task != null && Int(task, "GlobalCustomerID") == Int(l, "GlobalCustomerID")) task["Status"] = "C";
            var follow = Utc(r.B["FollowUpCallDateTimeUTC"]);
            if (follow != null)
                Add("tasks", "GlobalCustomerTaskID", new JObject
                {
                    ["GlobalCustomerID"] = l["GlobalCustomerID"], ["AutoLeadID"] = l["AutoLeadID"], ["GlobalCustomerTaskTypeID"] = 1, ["Status"] = "A",
                    ["Note"] = "Follow-up call", ["TaskDateUTC"] = Iso(follow.Value), ["AssignedUserID"] = Uid(r), ["CreatedByUserID"] = Uid(r),
                });
            return m["AutoLeadMessageID"];
        });

        Map(app, "GET", b + "leads/AutoLeadTrade/{id}", r => MyLead(r, r.Id()) == null ? Fail("Lead not found.", "404")
            : T("trades").Where(t => Int(t, "AutoLeadID") == r.Id()).OrderBy(t => Int(t, "TradeNumber")));
        Map(app, "DELETE", b + "leads/AutoLeadTrade", r =>
        {
            var t = Get("trades", "AutoLeadTradeID", r.QI("autoLeadTradeID"));
            if (t == null || MyLead(r, Int(t, "AutoLeadID")) == null) return Fail("Trade-in not found.", "404");
            t.Remove();
            return null;
        });
        Map(app, "POST", b + "leads/AutoLeadTrade", r =>
        {
            var t = Get("trades", "AutoLeadTradeID", Int(r.B, "AutoLeadTradeID"));
            var l = MyLead(r, t != null ? Int(t, "AutoLeadID") : Int(r.B, "AutoLeadID"));
            if (l == null) return Fail("Lead not found.", "404");
            if (t == null) t = Add("trades", "AutoLeadTradeID", new JObject { ["AutoLeadID"] = l["AutoLeadID"], ["TradeNumber"] = T("trades").Count(x => Int(x, "AutoLeadID") == Int(l, "AutoLeadID")) + 1 });
            foreach (var k in TradeFields) if (r.B[k] != null) t[k] = r.B[k];
            return t["AutoLeadTradeID"];
        });
        Map(app, "POST", b + "norraVo/norraVo", r =>
        {
            var t = Get("trades", "AutoLeadTradeID", Int(r.B, "AutoLeadTradeID"));
            if (t == null || MyLead(r, Int(t, "AutoLeadID")) == null) return Fail("Trade-in not found.", "404");
            if (!T("dealers").Any(d => Str(d, "norraVoDealerID") == Str(r.B, "norraVoDealerID"))) return Fail("Unknown partner dealer.");
            t["norraVoDealerID"] = r.B["norraVoDealerID"];
            t["norraVoSentUTC"] = Now;
            return null;
        });
    }

    JObject MyMessage(Req r, long id) { var m = Get("messages", "AutoLeadMessageID", id); return m != null && MyLead(r, Int(m, "AutoLeadID")) != null ? m : null; }

    /// <summary>Adds (AutoLeadID 0) or updates a lead from AutoLeadSave fields; turning OnShowRoom on opens a showroom visit, off closes it.</summary>
    object SaveLead(Req r, JObject b, int gcId)
    {
        JObject l;
        if (Int(b, "AutoLeadID") > 0)
        {
            l = MyLead(r, Int(b, "AutoLeadID"));
            if (l == null) return Fail("Lead not found.", "404");
        }
        else
        {
            if (!Mine(r, Cust(gcId))) return Fail("Customer not found.", "404");
            l = Add("leads", "AutoLeadID", new JObject
            {
                ["GlobalCustomerID"] = gcId, ["LeadStatusID"] = T("leadStatuses").First(s => Str(s, "Type") == "Active")["LeadStatusID"],
                ["CreatedUTC"] = Now, ["SalesPersonUserID"] = Uid(r), ["LeadTypeID"] = 2,
            });
        }
        foreach (var (from, to) in new[] { ("LeadSourceID", "LeadSourceID"), ("LeadTypeID", "LeadTypeID"), ("CurrentSalesRepUserID", "SalesPersonUserID"), ("SplitSalesRepUserID", "SplitSalesPersonUserID"), ("SaleNotes", "Note") })
            if (b[from] != null) l[to] = b[from];
        if (b["OnShowRoom"] != null && Bool(b, "OnShowRoom") != Bool(l, "OnShowRoom"))
        {
            l["OnShowRoom"] = Bool(b, "OnShowRoom");
            var open = T("visits").FirstOrDefault(v => Int(v, "AutoLeadID") == Int(l, "AutoLeadID") && v["VisitResultID"] == null);
            if (Bool(b, "OnShowRoom") && open == null) Add("visits", "AutoLeadVisitID", new JObject { ["AutoLeadID"] = l["AutoLeadID"], ["ActivityDate"] = Now, ["WalkAround"] = true });
            if (!Bool(b, "OnShowRoom") && open != null) open["VisitResultID"] = 1;
        }
        return l;
    }
}
