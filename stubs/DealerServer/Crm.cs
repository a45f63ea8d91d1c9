// Stand-in for the dealer's CRM web service (CRM.ServiceBase): sign-in, dealers, users, dashboards,
// customers, appointments, tasks, showroom reports, templates, lookups, identification and attachments.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

public partial class Service
{
    static readonly string[] CustomerFields = { "FirstName", "LastName", "CompanyName", "EvePhone", "DayPhone", "CellPhone", "Email", "EmailAlt", "Address", "City", "State", "PostalCode" };
    static bool Has(string field, string q) { return string.IsNullOrWhiteSpace(q) || (field ?? "").IndexOf(q.Trim(), StringComparison.OrdinalIgnoreCase) >= 0; }
    int Uid(Req r) { return Int(r.User, "UserID"); }

    void MapCrm(WebApplication app, string b)
    {
        Map(app, "GET", b + "mobile/requirements/{id}", r => db["requirements"][r.R("id")] ?? (object)Fail("No requirements for this application.", "404"), true);
        Map(app, "POST", b + "authenticate/mobile", r =>
        {
            var u = T("users").FirstOrDefault(x => string.Equals(Str(x, "UserName"), Str(r.B, "Login"), StringComparison.OrdinalIgnoreCase));
            if (u == null || Str(u, "Password") != Str(r.B, "Password")) return Fail("The user name or password is incorrect.", "403");
            var dealer = Get("dealers", "ID", Int(u, "DealerID"));
            var key = NewKey(Int(u, "UserID"), Int(dealer, "ID"));
            Register(r.B["Device"] as JObject, Int(u, "UserID"));
            return UserAuth(u, dealer, key);
        }, true);
        Map(app, "POST", b + "communication/devices", r => { Register(r.B, Uid(r)); return null; });
        Map(app, "POST", b + "dealers/v2/dealer/{id}/switch", r =>
        {
            var dealer = Get("dealers", "ID", r.Id());
            if (dealer == null || !r.User["Dealers"].Any(d => (long)d == r.Id())) return Fail("You do not have access to that dealer.");
            sessions.Remove(r.Key);
            var auth = UserAuth(r.User, dealer, NewKey(Uid(r), (int)r.Id()));
            return new JObject { ["SearchLevel"] = auth["UserSearchLevel"], ["IsCRMEnabled"] = auth["IsCRMEnabled"], ["UserAuth"] = auth };
        });
        Map(app, "GET", b + "users/search", r => T("users").Where(u => u["Dealers"].Any(d => (int)d == r.DealerId))
            .Select(u => new JObject { ["UserID"] = u["UserID"], ["UserName"] = u["UserName"], ["FirstName"] = u["FirstName"], ["LastName"] = u["LastName"], ["UserAccessLevelID"] = Int(u, "UserAccessLevelID") }));
        Map(app, "GET", b + "dashboard/v2/user", UserDashboard);
        Map(app, "GET", b + "dashboard/manager", ManagerDashboard);
        Map(app, "GET", b + "dashboard/customer/{id}", r =>
        {
            var c = Cust(r.Id());
            if (!Mine(r, c)) return Fail("Customer not found.", "404");
            var lead = LatestLead(r.Id());
            return new JObject
            {
                ["Customer"] = CustomerView(c), ["HasSaleInfo"] = lead?["Sale"] != null, ["HasVehicleInfo"] = VehicleText(lead) != null,
                ["HasTradeInInfo"] = T("trades").Any(t => lead != null && Int(t, "AutoLeadID") == Int(lead, "AutoLeadID")),
                ["AppointmentCount"] = T("appointments").Count(a => Int(a, "GlobalCustomerID") == r.Id()),
                ["TaskCount"] = T("tasks").Count(t => Int(t, "GlobalCustomerID") == r.Id() && Str(t, "Status") == "A"),
                ["CanSendEmail"] = !Bool(c, "DoNotEmail") && !string.IsNullOrEmpty(Str(c, "Email") ?? Str(c, "EmailAlt")),
                ["CanCreateCallLog"] = lead != null, ["CanCreateAppointment"] = true,
                ["AttachmentCount"] = T("attachments").Count(a => Int(a, "CustomerId") == r.Id()),
            };
        });

        Map(app, "GET", b + "customers", r =>
        {
            var limit = r.QI("limit") > 0 ? r.QI("limit") : 30;
            var phone = Digits(r.Q("phone"));
            return DealerCustomers(r).Where(c => Has(Str(c, "FirstName"), r.Q("firstName")) && Has(Str(c, "LastName"), r.Q("lastName"))
                    && (Has(Str(c, "Email"), r.Q("email")) || Has(Str(c, "EmailAlt"), r.Q("email")))
                    && (phone == "" || new[] { "EvePhone", "DayPhone", "CellPhone" }.Any(k => Digits(Str(c, k)).Contains(phone))))
                .Skip((Math.Max(r.QI("page"), 1) - 1) * limit).Take(limit).Select(CustomerView);
        });
        Map(app, "GET", b + "customers/customer/{id}", r =>
        {
            var c = Cust(r.Id());
            if (!Mine(r, c)) return Fail("Customer not found.", "404");
            if (r.Q("viewing") == "true")
            {
                T("views").FirstOrDefault(v => Int(v, "UserID") == Uid(r) && Int(v, "GlobalCustomerID") == r.Id())?.Remove();
                ((JArray)db["views"]).Add(new JObject { ["UserID"] = Uid(r), ["GlobalCustomerID"] = r.Id(), ["Viewed"] = Now });
            }
            return CustomerView(c);
        });
        Map(app, "GET", b + "customers/permissions/add", r => new JObject
        {
            ["HasPermission"] = !Bool(r.User, "CannotAddCustomers"),
            ["Message"] = Bool(r.User, "CannotAddCustomers") ? "You do not have permission to add customers." : null,
        });
        Map(app, "POST", b + "customers/customer", r => { var c = SaveCustomer(r, r.B); return c is JObject o ? o["GlobalCustomerID"] : c; });
        Map(app, "GET", b + "customers/v2/contacts/{id}/history", r =>
        {
            if (!Mine(r, Cust(r.Id()))) return Fail("Customer not found.", "404");
            return Leads(r.Id()).SelectMany(l => T("messages").Where(m => Int(m, "AutoLeadID") == Int(l, "AutoLeadID")))
                .OrderByDescending(m => Str(m, "MessageTimeUTC")).Select(m =>
                {
                    var type = MessageType(m);
                    return new JObject
                    {
                        ["AssociatedUserFullName"] = UserName(Int(m, "UserID")), ["AutoLeadMessageID"] = m["AutoLeadMessageID"], ["AutoLeadID"] = m["AutoLeadID"],
                        ["MessageType"] = Int(type, "HistoryType"), ["MessageProperty"] = Int(type, "Property"),
                        ["Title"] = Join(Str(type, "Name"), Str(m, "Subject") == null ? null : "- " + Str(m, "Subject")), ["Description"] = Str(m, "Content"),
                        ["MessageDateTimeUTC"] = m["MessageTimeUTC"],
                        ["Details"] = new JObject
                        {
                            ["AutoLeadMessageID"] = m["AutoLeadMessageID"], ["AutoLeadID"] = m["AutoLeadID"], ["Subject"] = m["Subject"], ["Body"] = m["Content"],
                            ["To"] = m["To"], ["From"] = m["From"], ["Message"] = m["Content"],
                        },
                    };
                });
        });
        Map(app, "POST", b + "customers/contacts/note", r =>
        {
            var lead = Lead(Int(r.B, "AutoLeadID"));
            if (!Mine(r, CustOf(lead))) return Fail("Lead not found.", "404");
            if (string.IsNullOrWhiteSpace(Str(r.B, "Content"))) return Fail("A note needs some text.");
            return Add("messages", "AutoLeadMessageID", new JObject
            {
                ["AutoLeadID"] = lead["AutoLeadID"], ["LeadMessageTypeID"] = 11, ["NoteType"] = Str(r.B, "Type"), ["UserID"] = Uid(r),
                ["MessageTimeUTC"] = Now, ["Content"] = Str(r.B, "Content"),
            })["AutoLeadMessageID"];
        });
        Map(app, "GET", b + "customers/{id}/timeline", r =>
        {
            if (!Mine(r, Cust(r.Id()))) return Fail("Customer not found.", "404");
            var notes = Leads(r.Id()).SelectMany(l => T("messages").Where(m => Int(m, "AutoLeadID") == Int(l, "AutoLeadID") && Int(m, "LeadMessageTypeID") == 11)).Select(m => new JObject
            {
                ["ActivityType"] = "1", ["ActivityDateUTC"] = m["MessageTimeUTC"], ["Title"] = Str(MessageType(m), "Name"), ["Description"] = m["Content"], ["Note"] = m["Content"],
                ["GlobalCustomerID"] = r.Id(), ["AutoLeadID"] = m["AutoLeadID"], ["AutoLeadMessageID"] = m["AutoLeadMessageID"], ["UserFullName"] = UserName(Int(m, "UserID")),
            });
            var appts = T("appointments").Where(a => Int(a, "GlobalCustomerID") == r.Id()).Select(a =>
            {
                var o = AppointmentView(a);
                o["ActivityType"] = "9";
                o["ActivityDateUTC"] = a["StartTimeUTC"];
                o["Title"] = Join(Str(o, "AppointmentTypeName"), "Appointment");
                o["Description"] = a["Subject"];
                o["UserFullName"] = UserName(Int(a, "UserID"));
                return o;
            });
            return notes.Concat(appts).OrderByDescending(o => Str(o, "ActivityDateUTC"));
        });
        Map(app, "GET", b + "communication/alerts", r => T("tasks")
            .Where(t => Int(t, "GlobalCustomerID") == r.QI("globalCustomerId") && Mine(r, Cust(r.QI("globalCustomerId"))) && Str(t, "Status") == "A" && Int(t, "GlobalCustomerTaskTypeID") == 3)
            .Select(t => { var o = TaskView(t); o["DealerILMTemplateID"] = Int(t, "DealerILMTemplateID"); return o; }));

        Map(app, "GET", b + "activities/appointments", r =>
        {
            if (r.Q("globalcustomerid") == null) return UserAppointments(r);
            if (!Mine(r, Cust(r.QI("globalcustomerid")))) return Fail("Customer not found.", "404");
            return T("appointments").Where(a => Int(a, "GlobalCustomerID") == r.QI("globalcustomerid")).OrderByDescending(a => Str(a, "StartTimeUTC")).Select(AppointmentView);
        });
        Map(app, "POST", b + "activities/appointments", r =>
        {
            var c = Cust(Int(r.B, "GlobalCustomerID"));
            if (!Mine(r, c)) return Fail("Customer not found.", "404");
            var start = Utc(r.B["StartTimeUTC"]);
            if (start == null) return Fail("An appointment needs a start time.");
            var a = Get("appointments", "GlobalCustomerAppointmentID", Int(r.B, "GlobalCustomerAppointmentID"));
            if (a == null) a = Add("appointments", "GlobalCustomerAppointmentID", new JObject { ["CreatedByUserID"] = Uid(r), ["CreatedUTC"] = Now, ["Status"] = "A" });
            else { a["LastEditByUserID"] = Uid(r); a["LastUpdatedUTC"] = Now; }
            a["GlobalCustomerID"] = c["GlobalCustomerID"];
            a["AutoLeadID"] = Int(r.B, "AutoLeadID") > 0 ? Int(r.B, "AutoLeadID") : Int(LatestLead(Int(c, "GlobalCustomerID")), "AutoLeadID");
            a["StartTimeUTC"] = Iso(start.Value);
            a["EndTimeUTC"] = Iso(start.Value.AddHours(1));
            a["Subject"] = r.B["Subject"];
            a["Memo"] = r.B["Memo"];
            a["UserID"] = Int(r.B, "AssignedToUserID") > 0 ? Int(r.B, "AssignedToUserID") : Uid(r);
            a["GlobalCustomerAppointmentTypeID"] = r.B["GlobalCustomerAppointmentTypeID"];
            return a["GlobalCustomerAppointmentID"];
        });
        Map(app, "GET", b + "activities/appointments/{report}", r =>
        {
            var report = r.R("report").ToLowerInvariant();
            if (!ApptReports.Contains(report)) return Fail("Unknown appointment report.", "404");
            return DealerAppointments(r, report, Period(r.QI("period"))).OrderBy(a => Str(a, "StartTimeUTC")).Select(AppointmentView);
        });
        Map(app, "PUT", b + "activities/appointments/{id}/{status}", r =>
        {
            var a = Get("appointments", "GlobalCustomerAppointmentID", r.Id());
            if (a == null || !Mine(r, Cust(Int(a, "GlobalCustomerID")))) return Fail("Appointment not found.", "404");
            switch (r.R("status").ToLowerInvariant())
            {
                case "confirmed": a["ConfirmedByUserID"] = Uid(r); a["ConfirmedUTC"] = Now; break;
                case "completed": a["Status"] = "C"; a["CompletedByUserID"] = Uid(r); a["CompletedUTC"] = Now; break;
                case "cancelled": a["Status"] = "I"; break;
                case "missed": a["Status"] = "M"; break;
                default: return Fail("Unknown appointment status.");
            }
            a["LastEditByUserID"] = Uid(r);
            a["LastUpdatedUTC"] = Now;
            return null;
        });

        Map(app, "GET", b + "activities/tasks", r =>
        {
            if (r.Q("globalCustomerId") == null)
                return new JObject(TaskGroups(r).Select(g => new JProperty(g.Key, new JArray(g.Value.GroupBy(t => Int(t, "GlobalCustomerID")).Select(TaskCustomer)))));
            if (!Mine(r, Cust(r.QI("globalCustomerId")))) return Fail("Customer not found.", "404");
            return T("tasks").Where(t => Int(t, "GlobalCustomerID") == r.QI("globalCustomerId") && (r.Q("showAll") == "true" || Str(t, "Status") == "A"))
                .OrderBy(t => Str(t, "TaskDateUTC")).Select(TaskView);
        });
        Map(app, "POST", b + "activities/tasks", r =>
        {
            var c = Cust(Int(r.B, "GlobalCustomerID"));
            if (!Mine(r, c)) return Fail("Customer not found.", "404");
            var due = Utc(r.B["TaskDateUTC"]);
            if (due == null) return Fail("A task needs a date.");
            var t = Get("tasks", "GlobalCustomerTaskID", Int(r.B, "GlobalCustomerTaskID"));
            if (t == null) t = Add("tasks", "GlobalCustomerTaskID", new JObject { ["Status"] = "A", ["CreatedByUserID"] = Uid(r), ["AutoLeadID"] = Int(LatestLead(Int(c, "GlobalCustomerID")), "AutoLeadID") });
            t["GlobalCustomerID"] = c["GlobalCustomerID"];
            t["GlobalCustomerTaskTypeID"] = Int(r.B, "GlobalCustomerTaskTypeID") > 0 ? Int(r.B, "GlobalCustomerTaskTypeID") : 6;
            t["Important"] = Bool(r.B, "Important");
            t["Note"] = r.B["Note"];
            t["AssignedUserID"] = Int(r.B, "AssignedUserID") > 0 ? Int(r.B, "AssignedUserID") : Uid(r);
            t["DealerILMTemplateID"] = r.B["DealerILMTemplateID"];
            t["TaskDateUTC"] = Iso(due.Value);
            return t["GlobalCustomerTaskID"];
        });
        Map(app, "POST", b + "activities/tasks/{id}/dismiss", r =>
        {
            var t = Get("tasks", "GlobalCustomerTaskID", r.Id());
            if (t == null || !Mine(r, Cust(Int(t, "GlobalCustomerID")))) return Fail("Task not found.", "404");
            if (Str(t, "Status") != "A") return Fail("The task is no longer open.");
            t["Status"] = "D";
            return null;
        });

        Map(app, "GET", b + "activities/showroom/sold", r => DealerLeads(r).Where(l => In(l["Sale"]?["SoldDateUTC"], Period(r.QI("period")))).Select(l =>
        {
            var s = l["Sale"];
            var st = Status(l);
            var rep = UserRow(Int(l, "SalesPersonUserID"));
            var split = UserRow(Int(l, "SplitSalesPersonUserID"));
            return new JObject
            {
                ["GlobalCustomerID"] = l["GlobalCustomerID"], ["AutoLeadID"] = l["AutoLeadID"], ["AutoLeadMessageID"] = Int(s, "AutoLeadMessageID"),
                ["SoldStatus"] = s["SoldStatus"], ["CustomerFullName"] = CustName(CustOf(l)), ["LeadStatusName"] = Str(st, "Name"), ["LeadTypeID"] = Int(l, "LeadTypeID"),
                ["LeadStatusTypeID"] = Int(st, "TypeID"), ["SellingPrice"] = s["SellingPrice"], ["FrontGross"] = s["FrontGross"], ["BackGross"] = s["BackGross"],
                ["SoldNote"] = s["SoldNote"], ["SalesPerson1FirstName"] = Str(rep, "FirstName"), ["SalesPerson1LastName"] = Str(rep, "LastName"),
                ["SalesPerson2FirstName"] = Str(split, "FirstName"), ["SalesPerson2LastName"] = Str(split, "LastName"), ["Vehicle"] = VehicleText(l),
                ["LeadSource"] = Lookup("leadsources", l["LeadSourceID"]), ["InventoryType"] = s["InventoryType"], ["SoldDateUTC"] = s["SoldDateUTC"],
            };
        }));
        Map(app, "GET", b + "activities/showroom/visits", r => Visits(r, null));
        Map(app, "GET", b + "activities/showroom", r => Visits(r, null));
        Map(app, "GET", b + "activities/showroom/{kind}", r =>
        {
            var flag = new Dictionary<string, string> { ["desked"] = "Desked", ["demos"] = "Demo", ["managertos"] = "ManagerTO", ["writeups"] = "WriteUp" };
            return flag.TryGetValue(r.R("kind").ToLowerInvariant(), out var f) ? Visits(r, f) : Fail("Unknown showroom report.", "404");
        });

        Map(app, "GET", b + "dealers/emailtemplates", r => DealerTemplates(r).Select(t => new JObject { ["DealerILMTemplateID"] = t["DealerILMTemplateID"], ["TemplateName"] = t["TemplateName"] }));
        Map(app, "POST", b + "dealers/emailtemplates", r =>
        {
            var t = DealerTemplates(r).FirstOrDefault(x => Int(x, "DealerILMTemplateID") == Int(r.B, "DealerILMTemplateID"));
            var c = Cust(Int(r.B, "GlobalCustomerID"));
            if (t == null || !Mine(r, c)) return Fail("Template or customer not found.", "404");
            var lead = Lead(Int(r.B, "AutoLeadID")) ?? LatestLead(Int(c, "GlobalCustomerID"));
            var fields = new Dictionary<string, string>
            {
                ["FirstName"] = Str(c, "FirstName"), ["LastName"] = Str(c, "LastName"), ["SalesPerson"] = UserName(Uid(r)),
                ["DealerName"] = Str(Get("dealers", "ID", r.DealerId), "Name"), ["Vehicle"] = VehicleText(lead) ?? "your next vehicle",
            };
            string Fill(string s) { foreach (var f in fields) s = (s ?? "").Replace("{" + f.Key + "}", f.Value); return s; }
            return new JObject { ["Subject"] = Fill(Str(t, "Subject")), ["Body"] = Fill(Str(t, "Body")) };
        });
        Map(app, "GET", b + "lookups/{kind}", r => db["lookups"][r.R("kind").ToLowerInvariant()] ?? (object)Fail("Unknown lookup.", "404"));

        Map(app, "GET", b + "Customers/Identification/{kind}", r => Mine(r, Cust(r.QI("id"))) ? Bytes(Blob("id/" + r.QI("id") + "/" + r.R("kind").ToLowerInvariant())) : Bytes(null));
        Map(app, "POST", b + "Customers/Identification/{kind}", r =>
        {
            var c = Cust(r.QI("id"));
            if (!Mine(r, c)) return Fail("Customer not found.", "404");
            var kind = r.R("kind").ToLowerInvariant();
            if (kind == "license")
            {
                if (!(r.Body is JObject card)) return Fail("No licence data was sent.");
                T("idcards").FirstOrDefault(x => Int(x, "GlobalCustomerId") == r.QI("id"))?.Remove();
                card["GlobalCustomerId"] = r.QI("id");
                ((JArray)db["idcards"]).Add(card);
            }
            else if (r.Bytes.Length == 0) return Fail("No image was sent.");
            else Keep("id/" + r.QI("id") + "/" + kind, r.Bytes);
            return true;
        });
        Map(app, "POST", b + "attachments", r =>
        {
            if (!Mine(r, Cust(Int(r.B, "CustomerId")))) return Fail("Customer not found.", "404");
            if (Int(r.B, "Type") <= 0) return Fail("Choose an attachment type.");
            return Add("attachments", "AttachmentId", new JObject
            {
                ["DealerId"] = r.DealerId, ["CustomerId"] = r.B["CustomerId"], ["Type"] = r.B["Type"], ["Description"] = r.B["Description"],
                ["CreatedUTC"] = Now, ["CreatedByUserID"] = Uid(r), ["Resources"] = new JArray(),
            });
        });
        Func<Req, object> resource = r =>
        {
            var a = Get("attachments", "AttachmentId", r.Id() > 0 ? r.Id() : Int(r.B, "AttachmentId"));
            if (a == null || Int(a, "DealerId") != r.DealerId) return Fail("Attachment not found.", "404");
            var content = Str(r.B, "Content");
            if (string.IsNullOrEmpty(content)) return Fail("No image was sent.");
            var res = new JObject { ["ResourceId"] = a["Resources"].Count() + 1, ["AttachmentId"] = a["AttachmentId"], ["Type"] = r.B["Type"] };
            ((JArray)a["Resources"]).Add(res);
            Keep("attachments/" + a["AttachmentId"] + "/" + res["ResourceId"], Convert.FromBase64String(content));
            return res;
        };
        Map(app, "POST", b + "attachments/resources", resource);
        Map(app, "POST", b + "attachments/{id}/resources", resource);
    }

    static readonly string[] ApptReports = { "all", "completed", "set", "cancelled", "missed", "confirmed" };

    /// <summary>Appointments of the dealer for a report: by start time in the period, "set" by the time they were made.</summary>
    IEnumerable<JObject> DealerAppointments(Req r, string report, (DateTime, DateTime) p)
    {
        return T("appointments").Where(a => Mine(r, Cust(Int(a, "GlobalCustomerID"))) && (report == "set" ? In(a["CreatedUTC"], p) : In(a["StartTimeUTC"], p) && (report == "all"
            || report == "completed" && Str(a, "Status") == "C" || report == "cancelled" && Str(a, "Status") == "I"
            || report == "missed" && Str(a, "Status") == "M" || report == "confirmed" && a["ConfirmedUTC"] != null)));
    }

    object ManagerDashboard(Req r)
    {
        var p = Period(r.QI("period"));
        var leads = DealerLeads(r).Where(l => In(l["CreatedUTC"], p)).ToList();
        var msgs = DealerMessages(r).Where(m => In(m["MessageTimeUTC"], p)).ToList();
        int M(int type) { return msgs.Count(m => Int(m, "LeadMessageTypeID") == type); }
        var visits = VisitRows(r, p).ToList();
        int A(string report) { return DealerAppointments(r, report, p).Count(); }
        return new JObject
        {
            ["InternetLeads"] = leads.Count(l => Int(l, "LeadTypeID") == 1), ["WalkinLeads"] = leads.Count(l => Int(l, "LeadTypeID") == 2),
            ["PhoneLeads"] = leads.Count(l => Int(l, "LeadTypeID") == 3), ["TotalLeads"] = leads.Count,
            ["InboundCalls"] = M(5), ["OutboundCalls"] = M(6), ["InboundEmails"] = M(4), ["OutboundEmails"] = M(3),
            ["ReadEmails"] = msgs.Count(m => Int(m, "LeadMessageTypeID") == 3 && Bool(m, "Read")), ["InboundText"] = M(8), ["OutboundText"] = M(7),
            ["Sold"] = DealerLeads(r).Count(l => In(l["Sale"]?["SoldDateUTC"], p)),
            ["PencilCount"] = visits.Count(v => Bool(v, "Desked")), ["Demos"] = visits.Count(v => Bool(v, "Demo")), ["Visits"] = visits.Count,
            ["Writeups"] = visits.Count(v => Bool(v, "WriteUp")), ["MGRTOs"] = visits.Count(v => Bool(v, "ManagerTO")),
            ["TotalAppointments"] = A("all"), ["CompletedAppointments"] = A("completed"), ["SetAppointments"] = A("set"),
            ["CancelledAppointments"] = A("cancelled"), ["MissedAppointments"] = A("missed"), ["ConfirmedAppointments"] = A("confirmed"),
            ["UserDashboard"] = UserDashboard(r),
        };
    }

    IEnumerable<JObject> VisitRows(Req r, (DateTime, DateTime) p) { return T("visits").Where(v => Mine(r, CustOf(Lead(Int(v, "AutoLeadID")))) && In(v["ActivityDate"], p)); }

    static readonly string[] VisitFlags = { "Demo", "ManagerTO", "WriteUp", "WalkAround", "TradeAppraisal", "AftermarketTurnover", "FinanceTurnover", "Desked", "ServiceWalk" };

    IEnumerable<JObject> Visits(Req r, string flag)
    {
        return VisitRows(r, Period(r.QI("period"))).Where(v => flag == null || Bool(v, flag)).OrderByDescending(v => Str(v, "ActivityDate")).Select(v =>
        {
            var lead = Lead(Int(v, "AutoLeadID"));
            var st = Status(lead);
            var o = new JObject
            {
                ["CustomerFullName"] = CustName(CustOf(lead)), ["AutoLeadVisitID"] = v["AutoLeadVisitID"], ["SalespersonName"] = UserName(Int(lead, "SalesPersonUserID")),
                ["VisitEvents"] = VisitFlags.Count(f => Bool(v, f)), ["LeadStatusTypeName"] = Str(st, "Type"), ["LeadStatusName"] = Str(st, "Name"),
                ["ActivityDate"] = v["ActivityDate"], ["GlobalCustomerID"] = lead["GlobalCustomerID"],
            };
            foreach (var f in VisitFlags) o[f] = Bool(v, f);
            return o;
        });
    }

    JObject TaskCustomer(IGrouping<int, JObject> tasks)
    {
        var c = Cust(tasks.Key);
        var lead = LatestLead(tasks.Key);
        var last = T("messages").Where(m => lead != null && Int(m, "AutoLeadID") == Int(lead, "AutoLeadID")).Select(m => Str(m, "MessageTimeUTC")).DefaultIfEmpty(Str(lead, "CreatedUTC") ?? Now).Max();
        return new JObject
        {
            ["AutoLeadID"] = Int(lead, "AutoLeadID"), ["GlobalCustomerID"] = tasks.Key, ["CustomerFullName"] = CustName(c), ["Vehicle"] = VehicleText(lead),
            ["LeadSource"] = Lookup("leadsources", lead?["LeadSourceID"]), ["LeadStatus"] = Str(Status(lead), "Name"), ["LeadStatusID"] = Int(lead, "LeadStatusID"),
            ["IsHotLead"] = Bool(lead, "IsHot"), ["LeadAge"] = LeadAge(lead), ["LastUpdatedUTC"] = last,
            ["Tasks"] = new JArray(tasks.OrderBy(t => Str(t, "TaskDateUTC")).Select(TaskView)),
        };
    }

    IEnumerable<JObject> DealerTemplates(Req r) { return T("emailTemplates").Where(t => t["DealerID"] == null || Int(t, "DealerID") == r.DealerId); }

    void Register(JObject device, int userId)
    {
        var token = Str(device, "Token");
        if (string.IsNullOrEmpty(token)) return;
        T("devices").FirstOrDefault(d => Str(d, "Token") == token)?.Remove();
        var row = (JObject)device.DeepClone();
        row["UserID"] = userId;
        ((JArray)db["devices"]).Add(row);
    }

    /// <summary>Adds (id 0 or -1) or updates a customer from CustomerSave fields; fields left out keep their values.</summary>
    object SaveCustomer(Req r, JObject b)
    {
        var id = Int(b, "GlobalCustomerID");
        var c = id > 0 ? Cust(id) : null;
        if (id > 0 && !Mine(r, c)) return Fail("Customer not found.", "404");
        if (CustomerFields.Take(3).All(k => string.IsNullOrWhiteSpace(Str(b, k) ?? Str(c, k)))) return Fail("A customer needs a name.");
        if (c == null) c = Add("customers", "GlobalCustomerID", new JObject { ["DealerID"] = r.DealerId, ["SalesRepUserID"] = Uid(r), ["CreatedUTC"] = Now });
        foreach (var k in CustomerFields) if (b[k] != null) c[k] = b[k];
        return c;
    }
}
