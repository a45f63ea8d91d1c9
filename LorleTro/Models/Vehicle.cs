using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using LorleTro.Common;

namespace LorleTro.Models
{
    /// <summary>
    /// An inventory vehicle. Lists carry the summary fields; GetVehicle and GetAutoLead load the
    /// full record (FullLoad).
    /// </summary>
    public class Vehicle
    {
        public Vehicle()
        {
            OptionsList = new List<string>();
            FullPhotoURLs = new List<string>();
            ThumbPhotoURLs = new List<string>();
        }

        public int Id { get; set; }
        public string VIN { get; set; }
        public string Title { get; set; }
        public string StockNumber { get; set; }
        public float Cost { get; set; }
        public float InternetPrice { get; set; }
        public float LotPrice { get; set; }
        public int Age { get; set; }
        public int Mileage { get; set; }
        public string BodyStyle { get; set; }
        public string Engine { get; set; }
        public string Transmission { get; set; }
        public string Color { get; set; }
        public string Interior { get; set; }
        public bool Certified { get; set; }
        public bool PreOwned { get; set; }
        public float NADARetailPrice { get; set; }
        public float KBBRetailPrice { get; set; }
        public float BlackBookRetailPrice { get; set; }
        public List<string> OptionsList { get; set; }
        public string PhotoUrl { get; set; }
        public List<string> FullPhotoURLs { get; set; }
        public List<string> ThumbPhotoURLs { get; set; }
        /// <summary>
        /// Local time the record was fetched; photos uploaded after it are not in its photo lists yet.
        /// </summary>
        public DateTime Downloaded { get; set; }
        public bool FullLoad { get; set; }

        /// <summary>
        /// Quick search on free text. Null means the request failed; a page shorter than
        /// Global.DefaultPageSize is the last.
        /// </summary>
        public static Task<List<Vehicle>> Load(int page, string query)
        {
            return LoadList(PageUrl(page) + Param("q", query));
        }

        /// <summary>
        /// invType is A, N, U or C (all, new, used, certified). The list "All ..." entries and
        /// prices or ages without digits ("no min") leave that filter out.
        /// </summary>
        public static Task<List<Vehicle>> Load(int page, string invType, string make, string model, string trim, string minPrice, string maxPrice, string minAge, string maxAge, int? minPhotos, int? maxPhotos)
        {
            var url = new StringBuilder(PageUrl(page));
            url.Append(Param("type", invType));
            url.Append(Param("make", make == "All Makes" ? null : make));
            url.Append(Param("model", model == "All Models" ? null : model));
            url.Append(Param("trim", trim));
            url.Append(Param("minPrice", Digits(minPrice)));
            url.Append(Param("maxPrice", Digits(maxPrice)));
            url.Append(Param("minAge", Digits(minAge)));
            url.Append(Param("maxAge", Digits(maxAge)));
            url.Append(Param("minPhotos", minPhotos == null ? null : minPhotos.ToString()));
            url.Append(Param("maxPhotos", maxPhotos == null ? null : maxPhotos.ToString()));
            return LoadList(url.ToString());
        }

        public static Task<List<Vehicle>> LoadByVin(int page, string vin)
        {
            return LoadList(PageUrl(page) + Param("vin", vin));
        }

        public static Task<Vehicle> GetVehicle(int id)
        {
            return LoadOne(string.Format("{0}vehicles/{1}", Global.BaseInventoryUrl, id));
        }

        /// <summary>
        /// The vehicle of interest on a lead; null when the lead has none or the request fails.
        /// </summary>
        public static Task<Vehicle> GetAutoLead(int autoLeadId)
        {
            return LoadOne(string.Format("{0}vehicles/autolead/{1}", Global.BaseInventoryUrl, autoLeadId));
        }

        /// <summary>
        /// Blocks until the photo is posted to the image handler. PhotoID is -1 when the upload
        /// failed; progress runs from 0 to 1 as the body is sent.
        /// </summary>
        public static FileUploadResult UploadPhoto(int correlationId, byte[] jpeg, Action<float> progress)
        {
            var url = string.Format("{0}?id={1}", Global.BaseImagePostUrl, correlationId);
            var body = new ProgressStream(jpeg, progress);
            var text = Task.Run(() => RestClient.Request3(Global.Http_Post, "image/jpeg", body, url)).Result;
            try
            {
                var o = JObject.Parse(text);
                var result = (o["Data"] as JObject ?? o).ToObject<FileUploadResult>();
                if (result != null && (o["Data"] == null || new ServiceResult(text).Success))
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                Global.ErrorMessage = ex.Message;
            }
            return new FileUploadResult { PhotoID = -1, ErrorMessage = Global.ErrorMessage };
        }

        private static string PageUrl(int page)
        {
            return string.Format("{0}vehicles/?page={1}&limit={2}", Global.BaseInventoryUrl, page, Global.DefaultPageSize);
        }

        private static string Param(string name, string value)
        {
            return string.IsNullOrEmpty(value) ? string.Empty : string.Format("&{0}={1}", name, Uri.EscapeDataString(value));
        }

        private static string Digits(string value)
        {
            return value == null ? null : new string(value.Where(char.IsDigit).ToArray());
        }

        private static async Task<List<Vehicle>> LoadList(string url)
        {
            var list = await ServiceResult.LoadSimpleList<Vehicle>(url);
            if (list != null)
            {
                list.ForEach(v => v.Downloaded = DateTime.Now);
            }
            return list;
        }

        private static async Task<Vehicle> LoadOne(string url)
        {
            var result = new ServiceResult(await RestClient.Request2(url));
            var vehicle = result.Deserialize<Vehicle>();
            if (vehicle != null)
            {
                vehicle.Downloaded = DateTime.Now;
                vehicle.FullLoad = true;
            }
            return vehicle;
        }

        private class ProgressStream : MemoryStream
        {
            private readonly Action<float> progress;

            public ProgressStream(byte[] data, Action<float> progress) : base(data, false)
            {
                this.progress = progress;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                int n = base.Read(buffer, offset, count);
                if (progress != null && Length > 0)
                {
                    progress((float)Position / Length);
                }
                return n;
            }
        }
    }
}
