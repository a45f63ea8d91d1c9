/*
 * Turns a call-tracking service response into typed fields. ParseJson first lets the base
 * ServiceResult handle the raw text, then, if JsonData holds a "Data" object, hands that object to
 * the CallTrackingData constructor, which copies each known key into a nullable property.
 * Timestamps go through DateUtil.ParseUtc, so a missing or unparseable time becomes null instead
 * of failing the whole parse. The nested type only reads the JObject it is given; ParseJson
 * decides which object that is and whether it is built at all.
 */
using System;
using Newtonsoft.Json.Linq;
using LorleTro.Models;
using LorleTro.Common.Util;

namespace LorleTro.Common.Model
{
    public class CallTrackingResult : ServiceResult<CallTrackingResult.CallTrackingData>
    {
        private const string KeyData = "Data";
        /// <summary>
        /// Declared on the outer class but also read by the nested CallTrackingData constructor,
        /// which can see the outer class's private constants.
        /// </summary>
        private const string KeyDealerId = "DealerId";

        public CallTrackingResult()
        {
        }

        /// <summary>
        /// Holds one call record; every value-type property is nullable, so a key absent from the
        /// JSON yields null rather than zero or a default date.
        /// </summary>
        public sealed class CallTrackingData
        {
            private const string KeyCallId = "CallId";
            private const string KeyUserId = "UserId";
            private const string KeyAutoLeadId = "AutoLeadId";
            private const string KeyGlobalCustomerId = "GlobalCustomerId";
            private const string KeyAutoLeadMessageId = "AutoLeadMessageId";
            private const string KeyCallSid = "CallSid";
            private const string KeyCallerPhoneNumber = "CallerPhoneNumber";
            private const string KeyCalledPartyPhoneNumber = "CalledPartyPhoneNumber";
            private const string KeyFromNumber = "FromNumber";
            private const string KeyCallerStartTimeUtc = "CallerStartTimeUTC";
            private const string KeyCallerEndTimeUtc = "CallerEndTimeUTC";
            private const string KeyCalledStartTimeUtc = "CalledStartTimeUTC";
            private const string KeyCalledEndTimeUtc = "CalledEndTimeUTC";
            private const string KeyCostCallerPhoneNumber = "CostCallerPhoneNumber";
            private const string KeyCostCalledPartyPhoneNumber = "CostCalledPartyPhoneNumber";
            private const string KeyRecordingDuration = "RecordingDuration";
            private const string KeyRecordingUrl = "RecordingUrl";
            private const string KeyOverallCallStatus = "OverallCallStatus";
            private const string KeyCallBackUrlQryStringParams = "CallBackUrlQryStringParams";

            /// <summary>
            /// Each key is read with JObject.Value, which gives null for a key that is not present;
            /// a present value that cannot be converted to the requested type makes that conversion
            /// throw. ParseJson only calls this with a non-null object.
            /// </summary>
            public CallTrackingData(JObject json)
            {
                CallId = json.Value<int?>(KeyCallId);
                DealerId = json.Value<int?>(KeyDealerId);
                UserId = json.Value<int?>(KeyUserId);
                AutoLeadId = json.Value<int?>(KeyAutoLeadId);
                GlobalCustomerId = json.Value<int?>(KeyGlobalCustomerId);
                // Read as long rather than int, so message ids above int.MaxValue (2,147,483,647)
                // still fit.
                AutoLeadMessageId = json.Value<long?>(KeyAutoLeadMessageId);
                CallSid = json.Value<string>(KeyCallSid);
                CallerPhoneNumber = json.Value<string>(KeyCallerPhoneNumber);
                CalledPartyPhoneNumber = json.Value<string>(KeyCalledPartyPhoneNumber);
                FromNumber = json.Value<string>(KeyFromNumber);
                // Each of the four timestamps is read as a string and parsed on its own, so one
                // bad date leaves only that property null.
                CallerStartTimeUTC = DateUtil.ParseUtc(json.Value<string>(KeyCallerStartTimeUtc));
                CallerEndTimeUTC = DateUtil.ParseUtc(json.Value<string>(KeyCallerEndTimeUtc));
                CalledStartTimeUTC = DateUtil.ParseUtc(json.Value<string>(KeyCalledStartTimeUtc));
                CalledEndTimeUTC = DateUtil.ParseUtc(json.Value<string>(KeyCalledEndTimeUtc));
                CostCallerPhoneNumber = json.Value<int?>(KeyCostCallerPhoneNumber);
                CostCalledPartyPhoneNumber = json.Value<int?>(KeyCostCalledPartyPhoneNumber);
                // Read as decimal, so a fractional value such as 12.5 is kept exactly.
                RecordingDuration = json.Value<decimal?>(KeyRecordingDuration);
                RecordingUrl = json.Value<string>(KeyRecordingUrl);
                OverallCallStatus = json.Value<string>(KeyOverallCallStatus);
                CallBackUrlQryStringParams = json.Value<string>(KeyCallBackUrlQryStringParams);
            }

            public int? CallId { get; set; }
            public int? DealerId { get; set; }
            public int? UserId { get; set; }
            public int? AutoLeadId { get; set; }
            public int? GlobalCustomerId { get; set; }
            public long? AutoLeadMessageId { get; set; }
            public string CallSid { get; set; }
            public string CallerPhoneNumber { get; set; }
            public string CalledPartyPhoneNumber { get; set; }
            public string FromNumber { get; set; }
            public DateTime? CallerStartTimeUTC { get; set; }
            public DateTime? CallerEndTimeUTC { get; set; }
            public DateTime? CalledStartTimeUTC { get; set; }
            public DateTime? CalledEndTimeUTC { get; set; }
            public int? CostCallerPhoneNumber { get; set; }
            public int? CostCalledPartyPhoneNumber { get; set; }
            public decimal? RecordingDuration { get; set; }
            public string RecordingUrl { get; set; }
            public string OverallCallStatus { get; set; }
            public string CallBackUrlQryStringParams { get; set; }
        }

        /// <summary>
        /// Runs the base parse before looking at JsonData, so the Data check below sees the state
        /// left by parsing this same json string.
        /// </summary>
        public override ServiceResult ParseJson(string json)
        {
            base.ParseJson(json);
            // When the response has no Data object, Data is left unset rather than replaced by an
            // empty object.
            if (JsonData != null && JsonData.Value<JObject>(KeyData) != null)
            {
                Data = new CallTrackingData(JsonData.Value<JObject>(KeyData));
            }
            // Returns the same instance, typed as the base ServiceResult, so callers holding the
            // base type can use the result directly.
            return this;
        }
    }
}
