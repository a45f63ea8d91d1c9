/*
 * Turns a login response into a UserContext stored in Data, after the base ServiceResult parse has
 * loaded JsonData, Success, Messages and the shared Global error fields. Data is built only when
 * the response holds a non-null Data object. Flags, names and ids are copied key by key from it,
 * and the dealer list, norraVo dealer ids and call tracking settings are filled from nested arrays
 * and objects. Unlike the dashboard parsers, it does not check Success before filling Data.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleTro.Common.Util;
using LorleTro.Models;

namespace LorleTro.Common.Model
{
    /// <summary>
    /// Response result whose Data is the signed-in user's context; the key constants name the JSON
    /// fields read from the login payload.
    /// </summary>
    public class LoginResult : ServiceResult<UserContext>
    {
        private const string KeyData = "Data";
        private const string KeyKey = "Key";
        private const string KeyFirstName = "FirstName";
        private const string KeyLastName = "LastName";
        private const string KeyDealerId = "DealerID";
        private const string KeyCanUploadPhotos = "CanUploadPhotos";
        private const string KeyIsManagerOrAdmin = "IsManagerOrAdmin";
        private const string KeyUserId = "UserID";
        private const string KeyUserSearchLevel = "UserSearchLevel";
        private const string KeyIsManager = "IsManager";
        private const string KeyIsCrmEnabled = "IsCRMEnabled";
        private const string KeyIsNorraVoUser = "IsNorraVoUser";
        private const string KeyIsAdmin = "IsAdmin";
        private const string KeyIsIlmOnlyManager = "IsILMOnlyManager";
        private const string KeyIsIlmOnlyManagerOrAdmin = "IsILMOnlyManagerOrAdmin";
        private const string KeySmsEnabled = "SMSEnabled";
        private const string KeyDealers = "Dealers";
        private const string KeyId = "ID";
        private const string KeyName = "Name";
        private const string KeyNorraVoDealers = "norraVoDealers";
        private const string KeyNorraVoDealerId = "norraVoDealerID";
        private const string KeyDealerCallTrackingSettings = "DealerCallTrackingSettings";
        private const string KeyDLScannerEnabled = "DLScannerEnabled";
        private const string KeyAttachmentsEnabled = "AttachmentsEnabled";
		private const string KeyInsuranceCardEnabled = "InsuranceCardEnabled";
		private const string KeyPreventMobileTakingOwnership = "PreventMobileTakingOwnership";
        /// <summary>
        /// Name given to the single fallback dealer when the payload has no Dealers array.
        /// </summary>
        private const string DefaultDealerName = "My Dealer";

        public LoginResult() : base()
        {            
        }

        public override ServiceResult ParseJson(string json)
        {
            // Must run first, because everything below reads the JsonData that the base parse
            // sets.
            base.ParseJson(json);
            if (JsonData[KeyData] != null)
            {
                var dataJson = JsonData.Value<JObject>(KeyData);
                if (dataJson != null)
                {
                    // A fresh UserContext replaces any earlier Data, so parsing twice does not
                    // merge two logins.
                    Data = new UserContext();

                    // Missing keys come back as their type's default: null for strings, 0 for ids
                    // and levels, and false for every flag.
                    Data.Key = dataJson.Value<string>(KeyKey);
                    Data.FirstName = dataJson.Value<string>(KeyFirstName);
                    Data.LastName = dataJson.Value<string>(KeyLastName);
                    // DealerID becomes the selected dealer and is reused below when no dealer list
                    // is sent.
                    Data.SelectedDealerId = dataJson.Value<int>(KeyDealerId);
                    Data.CanUploadPhotos = dataJson.Value<bool>(KeyCanUploadPhotos);
                    Data.IsManagerOrAdmin = dataJson.Value<bool>(KeyIsManagerOrAdmin);
                    Data.CurrentUserId = dataJson.Value<int>(KeyUserId);
                    Data.UserSearchLevel = dataJson.Value<int>(KeyUserSearchLevel);
                    Data.IsManager = dataJson.Value<bool>(KeyIsManager);
                    Data.IsCRMEnabled = dataJson.Value<bool>(KeyIsCrmEnabled);
                    Data.IsNorraVoUser = dataJson.Value<bool>(KeyIsNorraVoUser);
                    Data.IsAdmin = dataJson.Value<bool>(KeyIsAdmin);
                    Data.IsILMOnlyManager = dataJson.Value<bool>(KeyIsIlmOnlyManager);
                    Data.IsILMOnlyManagerOrAdmin = dataJson.Value<bool>(KeyIsIlmOnlyManagerOrAdmin);
                    Data.SMSEnabled = dataJson.Value<bool>(KeySmsEnabled);
                    Data.DLScannerEnabled = dataJson.Value<bool>(KeyDLScannerEnabled);
                    Data.AttachmentsEnabled = dataJson.Value<bool>(KeyAttachmentsEnabled);
					Data.InsuranceCardEnabled = dataJson.Value<bool>(KeyInsuranceCardEnabled);
					Data.PreventMobileTakingOwnership = dataJson.Value<bool>(KeyPreventMobileTakingOwnership);
                  
					if (dataJson.Value<JArray>(KeyDealers) != null)
                    {
                        var dealers = dataJson.Value<JArray>(KeyDealers);
                        // Each array element is cast to JObject, so a non-object element throws
                        // InvalidCastException and stops the parse.
                        foreach (JObject dealer in dealers)
                        {
                            // An element without an ID key gives a dealer with id 0.
                            Data.Dealers.Add(new Dealer(dealer.Value<int>(KeyId), dealer.Value<string>(KeyName)));
                        }
                    }

                    else
                    {
                        // Without a Dealers array the user still gets one entry: for DealerID 42
                        // the list holds Dealer(42, "My Dealer").
                        Data.Dealers.Add(new Dealer(Data.SelectedDealerId, DefaultDealerName));
                    }

                    // norraVoDealers is set only when the key holds a list; otherwise it keeps whatever
                    // UserContext starts with.
                    if (dataJson.Value<JArray>(KeyNorraVoDealers) != null)
                    {
                        var norraVoDealers = dataJson.Value<JArray>(KeyNorraVoDealers);
                        // A new list replaces the starting one, so only ids from this payload
                        // remain, in array order.
                        Data.norraVoDealers = new List<string>();
                        foreach (JObject norraVoDealer in norraVoDealers)
                        {
                            // Only each object's norraVoDealerID string is kept; other fields are
                            // dropped.
                            Data.norraVoDealers.Add(norraVoDealer.Value<string>(KeyNorraVoDealerId));
                        }
                    }
                    
                    // Settings are built only when the nested object is present; otherwise the
                    // UserContext value is left as it starts.
                    if (dataJson.Value<JObject>(KeyDealerCallTrackingSettings) != null)
                    {
                        Data.DealerCallTrackingSettings = new CallTrackingSettings(dataJson.Value<JObject>(KeyDealerCallTrackingSettings));
                    }

                }
            }
            // Returns this same instance, so ServiceResult.ParseResult<T> can cast it back to
            // LoginResult.
            return this;
        }
    }
}
