using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleTro.Common;

namespace LorleTro.Models
{
    public class Transmission
    {
        public string TransmissionName { get; set; }

        /// <summary>
        /// Transmissions offered for the given year, make and model. Make and model go into the
        /// query string escaped.
        /// </summary>
        public static async Task<List<Transmission>> Load(int year, string make, string model)
        {
            return await ServiceResult.LoadSimpleList<Transmission>(
                string.Format("{0}transmission?year={1}&make={2}&model={3}", Global.BaseInventoryUrl, year, Uri.EscapeDataString(make), Uri.EscapeDataString(model)));
        }
    }
}
