/*
 * Fetches the colour names offered for a year, make and model from the inventory service,
 * returning one Colors entry per name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleTro.Common;
using Newtonsoft.Json;

namespace LorleTro.Models
{
    public class Colors
    {
        public string ColorName { get; set; }

        public static async Task<List<Colors>> Load(bool interior, int year, string make, string model)
        {
            // The interior flag picks the endpoint: true with year 2015 builds
            // "{base}InteriorColors?year=2015&make=...&model=...", and false builds
            // ExteriorColors.
            return await ServiceResult.LoadSimpleList<Colors>(
                string.Format("{0}{1}Colors?year={2}&make={3}&model={4}", Global.BaseInventoryUrl, interior ? "Interior" : "Exterior", year, make, model));
        }
    }
}
