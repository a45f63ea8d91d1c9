/*
 * Loads the drive types offered for a year, make and model from the inventory service's DriveType
 * endpoint, returning one DriveTypes entry per value.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleTro.Common;

namespace LorleTro.Models
{
    public class DriveTypes
    {
        public string DriveType { get; set; }

        public static async Task<List<DriveTypes>> Load(int year, string make, string model)
        {
            return await ServiceResult.LoadSimpleList<DriveTypes>(
                string.Format("{0}DriveType?year={1}&make={2}&model={3}", Global.BaseInventoryUrl, year, make, model));
        }
    }
}
