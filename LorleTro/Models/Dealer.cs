/*
 * Pairs a dealer id with its name and switches the current user to another dealer through a POST
 * to the CRM service. On success, the reply's Data object supplies a new session key, user name
 * and permission flags that overwrite the shared Global state. A successful reply without Data
 * still returns true but leaves Global unchanged.
 */
using System;
using Newtonsoft.Json;
using LorleTro.Common;
using System.Threading.Tasks;
using LorleTro.Models;

namespace LorleTro.Models
{
	public class Dealer
	{
		public int DealerId;
		public string Name;

		public Dealer (int id, string name)
		{
			DealerId = id;
			Name = name;
		}

		/// <summary>
		/// Returns false when the result does not report Success, and Global is then left
		/// untouched.
		/// </summary>
		public static async Task<bool> SwitchDealer(int dealerId)
		{
			var url = string.Format("{0}dealers/v2/dealer/{1}/switch", Global.BaseCRMUrl, dealerId);
			string result = await RestClient.Request2("POST", url);                                            
			var serviceResult = new ServiceResult(result);
			if (serviceResult != null && serviceResult.Success)
			{
				if(serviceResult.JsonData["Data"] != null)
				{
					var data = serviceResult.JsonData.Value<Newtonsoft.Json.Linq.JObject>("Data");
					// SearchLevel and IsCRMEnabled are read from Data first and then overwritten
					// from UserAuth below, so the UserAuth values are the ones that remain.
					Global.UserSearchLevel = data.Value<int>("SearchLevel");
					Global.IsCRMEnabled = data.Value<bool>("IsCRMEnabled");
					var userAuth = serviceResult.JsonData.Value<Newtonsoft.Json.Linq.JObject>("Data").Value<Newtonsoft.Json.Linq.JObject>("UserAuth");
					Global.Key = userAuth.Value<string>("Key");
					Global.CurrentUserFriendlyName = String.Format("{0} {1}", userAuth.Value<string>("FirstName"), userAuth.Value<string>("LastName"));
					Global.CanUploadPhotos = userAuth.Value<bool>("CanUploadPhotos");
					Global.IsManagerOrAdmin = userAuth.Value<bool>("IsManagerOrAdmin");
					Global.UserSearchLevel = userAuth.Value<int>("UserSearchLevel");
					Global.IsManager = userAuth.Value<bool>("IsManager");
					Global.IsILMOnlyManagerOrAdmin = userAuth.Value<bool>("IsILMOnlyManagerOrAdmin");
					Global.IsCRMEnabled = userAuth.Value<bool>("IsCRMEnabled");
					Global.IsNorraVoUser = userAuth.Value<bool>("IsNorraVoUser");
					Global.DLScannerEnabled = userAuth.Value<bool>("DLScannerEnabled");
					Global.AttachmentsEnabled = userAuth.Value<bool>("AttachmentsEnabled");
					Global.InsuranceCardEnabled = userAuth.Value<bool>("InsuranceCardEnabled");
					Global.PreventMobileTakingOwnership = userAuth.Value<bool>("PreventMobileTakingOwnership");

					var callTrackingSettings = userAuth.Value<Newtonsoft.Json.Linq.JObject>("DealerCallTrackingSettings");
					// As at login, call tracking is off when the settings object is missing.
					Global.CallTrackingEnabled = callTrackingSettings != null && callTrackingSettings.Value<bool>("CallTrackingEnabled");
				}

				return true;
			}

			return false;
		}
	}
}
