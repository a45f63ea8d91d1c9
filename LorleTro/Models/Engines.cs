/*
 * Loads the engine descriptions offered for a year, make and model from the inventory service's
 * Engines endpoint, returning one Engines entry per description.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleTro.Common;

namespace LorleTro.Models
{
    public class Engines
    {
        public string EngineDescription { get; set; }
        
        public static async Task<List<Engines>> Load(int year, string make, string model)
        {
            return await ServiceResult.LoadSimpleList<Engines>(
                string.Format("{0}Engines?year={1}&make={2}&model={3}", Global.BaseInventoryUrl, year, make, model));
        }
    }
}
