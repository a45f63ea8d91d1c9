/*
 * Holds the signed-in user's identity, session key, role and feature flags and the dealers they
 * can work with, as plain settable properties with no logic of their own.
 */
using System;
using System.Collections.Generic;

using LorleTro.Models.DashboardObjects;
using Newtonsoft.Json.Linq;
using LorleTro.Common.Util;

namespace LorleTro.Models
{
    public class UserContext
    {
        /// <summary>
        /// Chains to the two-argument constructor with a logged-out state, then creates the empty
        /// dealer list; the two-argument constructor alone leaves Dealers null, and the private
        /// setter means only this path supplies a list.
        /// </summary>
        public UserContext() : this (false, String.Empty) 
        {
            Dealers = new List<Dealer>();
        }

        public UserContext(bool isLoggedIn, string username)
        {
            IsLoggedIn = isLoggedIn;
            UserLoggedIn = username;
        }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsLoggedIn { get; set; }
        public string UserLoggedIn { get; set; }
        public string Key { get; set; }
        public int SelectedDealerId { get; set; }
        public List<Dealer> Dealers { get; private set; }
        public bool CanUploadPhotos { get; set; }
        public bool IsManagerOrAdmin { get; set; }
        public bool IsManager { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsILMOnlyManager { get; set; }
        public bool IsILMOnlyManagerOrAdmin { get; set; }
        public int CurrentUserId { get; set; }
        public int UserSearchLevel { get; set; }
        public bool IsCRMEnabled { get; set; }
        public bool IsNorraVoUser { get; set; }
        public List<string> norraVoDealers { get; set; }
        public bool SMSEnabled { get; set; }
        public bool DLScannerEnabled { get; set; }
        public bool AttachmentsEnabled { get; set; }
        public bool InsuranceCardEnabled { get; set; }
        public bool PreventMobileTakingOwnership { get; set; }
        public LorleTro.Common.Model.CallTrackingSettings DealerCallTrackingSettings { get; set; }
    }
}
