/*
 * Loads the door counts offered for a year, make and model from the inventory service's doors
 * endpoint, with each count kept as a string.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleTro.Common;

namespace LorleTro.Models
{
    public class Door
    {
        public string Doors { get; set; }

        public static async Task<List<Door>> Load(int year, string make, string model)
        {
            return await ServiceResult.LoadSimpleList<Door>(
                string.Format("{0}doors/?year={1}&make={2}&model={3}", Global.BaseInventoryUrl, year, make, model));
        }
    }
}
