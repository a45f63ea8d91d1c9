/*
 * Turns service replies into typed results: each class calls base.ParseJson and, when Success is
 * set and a Data entry is present, copies fields from JsonData into a new model object or list
 * assigned to Data. Fields are read by JSON key name, so for most of them a missing key yields 0
 * or null rather than an error. UTC timestamp strings are parsed and converted to the device's
 * local time. Each ParseJson returns the same instance, so the call can be chained.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;
using LorleTro.Models.DashboardObjects;
using LorleTro.Common.Util;

namespace LorleTro.Models
{
	public class DashboardResult : ServiceResult<Dashboard>
	{
		public DashboardResult ()
		{
		}

		public override ServiceResult ParseJson(string json)
		{
			base.ParseJson(json);

			// Data is assigned here only when the reply succeeded and carries a Data object, so
			// callers should check it for null.
			if (Success)
			{
				JObject detailObject = null;
                if (JsonData.Value<JObject>("Data") != null)
                {
                    detailObject = JsonData.Value<JObject>("Data");
					var dashboard = new Dashboard();
					Data = dashboard;
					// Value<int> gives 0 for a missing key, so an absent counter reads as zero
					// instead of failing.
					dashboard.InternetLeads = detailObject.Value<int>("InternetLeads");
					dashboard.PhoneLeads = detailObject.Value<int>("PhoneLeads");
					dashboard.WalkinLeads = detailObject.Value<int>("WalkinLeads");
					dashboard.TotalLeads = detailObject.Value<int>("TotalLeads");
					dashboard.InboundCalls = detailObject.Value<int>("InboundCalls");
					dashboard.InboundEmails = detailObject.Value<int>("InboundEmails");
					dashboard.ReadEmails = detailObject.Value<int>("ReadEmails");
					dashboard.OutboundCalls = detailObject.Value<int>("OutboundCalls");
					dashboard.OutboundEmails = detailObject.Value<int>("OutboundEmails");
					dashboard.Sold = detailObject.Value<int>("Sold");
					dashboard.PencilCount = detailObject.Value<int>("PencilCount");
					dashboard.Demos = detailObject.Value<int>("Demos");
					dashboard.MGRTOs = detailObject.Value<int>("MGRTOs");
					dashboard.Visits = detailObject.Value<int>("Visits");
					dashboard.Writeups = detailObject.Value<int>("Writeups");
					dashboard.CompletedAppointments = detailObject.Value<int>("CompletedAppointments");
					dashboard.CancelledAppointments = detailObject.Value<int>("CancelledAppointments");
					dashboard.TotalAppointments = detailObject.Value<int>("TotalAppointments");
					dashboard.SetAppointments = detailObject.Value<int>("SetAppointments");
					dashboard.MissedAppointments = detailObject.Value<int>("MissedAppointments");
					dashboard.ConfirmedAppointments = detailObject.Value<int>("ConfirmedAppointments");
				}
			}
			return this;
		}
	}


	public class DashboardResultAppointment : ServiceResult<List<DashboardObjects.Appointment>>
	{

		public DashboardResultAppointment ()
		{

		}

		public override ServiceResult ParseJson(string json)
		{
			base.ParseJson(json);

			// JSON key spellings differ from the property names, for example GlobalCustomerID,
			// Subject and Memo, so renaming either side means editing this mapping.
			if (Success && JsonData.Value<JArray>("Data") != null)
			{
				var appts = JsonData.Value<JArray>("Data");
				Data = new List<DashboardObjects.Appointment>();
				foreach (JToken item in appts)
				{
					var appt = new DashboardObjects.Appointment();
					appt.GlobalCustomerId = item.Value<int>("GlobalCustomerID");
					appt.FullName = item.Value<string>("FullName");
					appt.Vehicle = item.Value<string>("Vehicle");
					appt.LeadStatusId = item.Value<int>("LeadStatusID");
					appt.AutoLeadId = item.Value<int>("AutoLeadID");
					// The parsed clock time is relabelled as UTC and then shifted to the device
					// zone, e.g. 14:00 becomes 16:00 at UTC+2. DateTime.Parse throws on a missing
					// value and follows the current culture.
					appt.StartTime = DateTime.SpecifyKind(DateTime.Parse(item.Value<string>("StartTimeUTC")), DateTimeKind.Utc).ToLocalTime();
					appt.Status = item.Value<string>("Status");
					appt.Completed = item.Value<bool>("Completed");
					appt.GlobalCustomerAppointmentId = item.Value<int>("GlobalCustomerAppointmentID");
					appt.UserFirstName = item.Value<string>("UserFirstName");
					appt.UserLastName = item.Value<string>("UserLastName");
					appt.UserId = item.Value<int>("UserID");
					appt.CreatedFirstName = item.Value<string>("CreatedFirstName");
					appt.CreatedLastName = item.Value<string>("CreatedLastName");
					appt.CreatedUTC = item.Value<string>("CreatedUTC");
					appt.ConfirmedFirstName = item.Value<string>("ConfirmedFirstName");
					appt.ConfirmedLastName = item.Value<string>("ConfirmedLastName");
					// Probed as a string first because a JSON null cannot convert to int and would
					// throw; when the ID is null or missing, ConfirmedByUserId keeps its initial
					// value.
					if (item.Value<string>("ConfirmedByUserID") != null)
					{
						appt.ConfirmedByUserId = item.Value<int>("ConfirmedByUserID");
					}
					appt.CompletedFirstName = item.Value<string>("CompletedFirstName");
					appt.CompletedLastName = item.Value<string>("CompletedLastName");
					appt.CompletedUTC = item.Value<string>("CompletedUTC");
					appt.ConfirmedUTC = item.Value<string>("ConfirmedUTC");
					appt.CreatedByUserId = item.Value<int>("CreatedByUserID");
					appt.Description = item.Value<string>("Subject");
					appt.Notes = item.Value<string>("Memo");
					appt.AppointmentTypeName = item.Value<string>("AppointmentTypeName");
					Data.Add(appt);
				}
			}
			return this;
		}
	}

	public class DashboardResultLead : ServiceResult<List<Lead>>
	{

		public DashboardResultLead ()
		{

		}

		public override ServiceResult ParseJson(string json)
		{
			base.ParseJson(json);

            // A null "Data" value leaves Data unset, as a missing key does.
            if (Success && JsonData.Value<JArray>("Data") != null)
			{
				var leads = JsonData.Value<JArray>("Data");
				Data = new List<Lead>();
				foreach (JToken item in leads)
				{
					var lead = new Lead();
					lead.GlobalCustomerId = item.Value<int>("GlobalCustomerID");
					lead.FullName = item.Value<string>("CustomerFullName");
					lead.Status = item.Value<string>("Status");
					lead.SalesPersonFullName = item.Value<string>("SalesPersonFullName");
					lead.SplitSalesPersonFullName = item.Value<string>("SplitSalesPersonFullName");
					lead.Source = item.Value<string>("Source");
					lead.LeadTypeString = item.Value<string>("Type");
					lead.HaveBeenContacted = item.Value<bool>("HaveBeenContacted");
					lead.Created = DateTime.SpecifyKind(DateTime.Parse(item.Value<string>("CreatedUTC")), DateTimeKind.Utc).ToLocalTime(); 

                    if (item.Value<string>("LastAttemptedContactUTC") != null)
                    {
                        lead.LastAttemptedContactUTC = DateTime.SpecifyKind(DateTime.Parse(item.Value<string>("LastAttemptedContactUTC")), DateTimeKind.Utc).ToLocalTime(); 
                    }
                    else
                    {
                        // DateTime.MinValue stands in for a missing or null timestamp, so
                        // consumers compare against it rather than null.
                        lead.LastAttemptedContactUTC = DateTime.MinValue;
                    }
					

                    if (item.Value<string>("FirstAttemptedContactUTC") != null)
                    {
                        lead.FirstAttemptedContactUTC = DateTime.SpecifyKind(DateTime.Parse(item.Value<string>("FirstAttemptedContactUTC")), DateTimeKind.Utc).ToLocalTime(); 
                    }
                    else
                    {
                        lead.FirstAttemptedContactUTC = DateTime.MinValue;
                    }
					
					// Exact, case-sensitive match on the Type text; any other value, e.g. walk-in
					// in lower case, leaves LeadType unassigned while LeadTypeString keeps the raw
					// text.
					if (lead.LeadTypeString == "Walk-in") {
						lead.LeadType = LorleTro.Enums.LEAD_TYPE.WalkIn;
					}
					else if (lead.LeadTypeString == "Internet") {
						lead.LeadType = LorleTro.Enums.LEAD_TYPE.Internet;
					}
					else if (lead.LeadTypeString == "Phone") {
						lead.LeadType = LorleTro.Enums.LEAD_TYPE.Phone;
					}
					
					lead.Vehicle = item.Value<string>("Vehicle");
					lead.CustomerType = item.Value<string>("CustomerType");
					Data.Add(lead);
				}
			}
			return this;
		}
	}

	public class DashboardResultAutoLeadMessage : ServiceResult<AutoLeadMessage>
	{
		public DashboardResultAutoLeadMessage ()
		{
		
		}

		public override ServiceResult ParseJson(string json)
		{
			base.ParseJson(json);

			// Data may arrive either as a plain string or as an object, so both reads are tried;
			// the one that does not fit the shape throws, and that exception is only written to
			// the console. FullLoad is set before either read, so it stays true even if both fail.
			if (Success && JsonData["Data"] != null)
			{
				var data = new AutoLeadMessage();
				Data = data;
				data.FullLoad = true;
				
				try {
					data.MessageContent = JsonData.Value<string>("Data");
				} catch (Exception ex) {
					System.Console.WriteLine("DashboardResultAutoLeadMessage - Exception.Message: " + ex.Message);
				}
				
				try {
					AutoLeadMessage.LoadFromJson(JsonData.Value<JObject>("Data"), data);
				} catch (Exception ex) {
					System.Console.WriteLine("DashboardResultAutoLeadMessage - Exception.Message: " + ex.Message);
				}
			}
			
			return this;
		}
	}
}
