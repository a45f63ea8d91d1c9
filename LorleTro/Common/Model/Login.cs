/*
 * Sends the username, password and device as a JSON POST to the CRM mobile authenticate endpoint
 * and parses the reply as a LoginResult. On success, it copies the returned session key, user
 * name, dealer lists and permission flags into the shared Global state. On failure, it clears only
 * the key.
 */
using System;
using System.Threading.Tasks;
using LorleTro.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using LorleTro.Models;
using LorleTro.Common.Model;

namespace LorleTro.Common.Model
{
	public class Login
	{
		public Login () { }

		/// <summary>
		/// Returns true only when the parsed result is non-null and reports Success. Otherwise
		/// Global.Key becomes empty, every other Global field keeps its earlier value, and the
		/// method returns false.
		/// </summary>
		public static async Task<bool> Authenticate (string username, string password, MobileDevice device)
		{
			var mobileAuth = new MobileAuth
			{
				Login = username,
				Password = password,
				Device = device
			};
			var json = Newtonsoft.Json.JsonConvert.SerializeObject(mobileAuth);
			var url = String.Format ("{0}authenticate/mobile", Global.BaseCRMUrl);
			var content = await RestClient.Request2 ("POST", "application/json", null, json, url);
			var lr = ServiceResult.ParseResult<LoginResult> (content);
			if (lr != null && lr.Success) {
				Global.Key = lr.Data.Key;
				Global.DealerId = lr.Data.SelectedDealerId;
				Global.CurrentUserFriendlyName = String.Format ("{0} {1}", lr.Data.FirstName, lr.Data.LastName);
				Global.Dealers = lr.Data.Dealers;
				Global.norraVoDealers = lr.Data.norraVoDealers;
				Global.CanUploadPhotos = lr.Data.CanUploadPhotos;
				Global.IsManagerOrAdmin = lr.Data.IsManagerOrAdmin;
				Global.IsManager = lr.Data.IsManager;
				Global.IsILMOnlyManagerOrAdmin = lr.Data.IsILMOnlyManagerOrAdmin;
				Global.IsCRMEnabled = lr.Data.IsCRMEnabled;
				Global.CurrentUserId = lr.Data.CurrentUserId;
				Global.UserSearchLevel = lr.Data.UserSearchLevel;
				Global.IsNorraVoUser = lr.Data.IsNorraVoUser;
				Global.SMSEnabled = lr.Data.SMSEnabled;
				Global.DLScannerEnabled = lr.Data.DLScannerEnabled;
				Global.AttachmentsEnabled = lr.Data.AttachmentsEnabled;
				Global.InsuranceCardEnabled = lr.Data.InsuranceCardEnabled;
				Global.PreventMobileTakingOwnership = lr.Data.PreventMobileTakingOwnership;
				// Call tracking counts as off when the settings object is absent, not only when
				// its own flag is false.
				Global.CallTrackingEnabled = lr.Data.DealerCallTrackingSettings != null && lr.Data.DealerCallTrackingSettings.CallTrackingEnabled;

				// Finds the dealer whose id matches the selected dealer id. For example, dealers
				// with ids 4 and 9 and a selected id of 9 give index 1. If none matches,
				// SelectedDealerIndex keeps its earlier value.
				var dealer = Global.Dealers.FirstOrDefault (o => o.DealerId == Global.DealerId);
				if (dealer != null) {
					Global.SelectedDealerIndex = Global.Dealers.IndexOf (dealer);
				}

				return true;
			}

			Global.Key = string.Empty;
			return false;
		}

		public class MobileAuth
		{
			public string Login { get; set; }
			public string Password { get; set; }
			public MobileDevice Device { get; set; }
		}
	}
}
