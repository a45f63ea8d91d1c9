/*
 * Decodes a VIN into a Decode object describing the vehicle's year, make, model, engine,
 * transmission, body and trims. Load requests the inventory service's vindecode endpoint, wraps
 * the raw response in a ServiceResult, and deserializes the object under its Data property with
 * Json.NET. Each entry of Extended_Trims becomes an Extended_Trim_Level.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleTro.Common;

namespace LorleTro.Models
{
    public class Decode
    {
        public string SquishVIN { get; set; }
        public short Year { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public string Model_List { get; set; }
        public string ModelSeries { get; set; }
        public string Trim { get; set; }
        public List<string> DriveType { get; set; }
        public int Doors { get; set; }
        public string Engine_Description { get; set; }
        public short? Engine_Cylinders { get; set; }
        public decimal? Engine_Displacement { get; set; }
        public string Transmission_Description { get; set; }
        public List<Extended_Trim_Level> Extended_Trims { get; set; }
        public int? GVWR_High { get; set; }
        public int? GVWR_Low { get; set; }
        public string Vehicle_Type { get; set; }
        public string Vehicle_Segment { get; set; }
        public string BodyStyle { get; set; }
        public string Cab_Type { get; set; }
        public string Fuel_Type { get; set; }
        public short Decode_Source { get; set; }
        public bool? StandardEquipmentAvailable { get; set; }
        public char? DRW { get; set; }
        public string BoxLength { get; set; }

        /// <summary>
        /// Returns null both when the service reports failure and when the response has no Data
        /// object, so callers cannot tell the two cases apart.
        /// </summary>
        public static async Task<Decode> Load(string vin)
        {
            var url = string.Format("{0}vindecode/vincode/?vin={1}", Global.BaseInventoryUrl, vin);
            var serviceResult = new ServiceResult(await RestClient.Request2(url));
            if (serviceResult.Success)
            {
                // Value<JObject> yields null when the response has no Data property.
                var obj = serviceResult.JsonData.Value<JObject>("Data");
                if (obj != null)
                {
                    // Data is turned back into JSON text and deserialized, so Json.NET's name
                    // matching links each property to the Decode member with the same name,
                    // ignoring case.
                    var json = obj.ToString();
                    return JsonConvert.DeserializeObject<Decode>(json);
                }
                return null;
            }
            return null;
        }
    }

    public class Extended_Trim_Level
    {
        public string Acode { get; set; }
        public string Trim { get; set; }
        public string Description { get; set; }
        public string Mfr_Code { get; set; }
        public string Model { get; set; }
    }
}
