/*
 * Describes a vehicle model under a make and loads model lists from the inventory service at
 * Global.BaseInventoryUrl. One loader returns a flat list for a given year and make. The other
 * fetches every model, records the total in Global.TotalModelCount and groups the models by make
 * name.
 */
namespace LorleTro.Common.Model
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Newtonsoft.Json.Linq;

    using LorleTro.Models;

    public class VehicleModel
    {
        public VehicleModel()
        {
        }

        /// <summary>
        /// Read-only alias of Name.
        /// </summary>
        public string ModelName
        {
            get { return this.Name; }
        }

        public string Name { get; set; }

        public string MakeName { get; set; }

        /// <summary>
        /// Loads VehicleModels for a particular year of a make
        /// </summary>
        /// <param name="year">Year.</param>
        /// <param name="make">Make.</param>
        public static async Task<List<VehicleModel>> Load(int year, string make)
        {
            // Year 2015 and make "Ford" request {base}models/?year=2015&make=Ford, with make
            // inserted into the URL as given.
            var models = await ServiceResult.LoadSimpleList<VehicleModel>(
                string.Format(
                    "{0}models/?year={1}&make={2}",
                    Global.BaseInventoryUrl,
                    year,
                    make));

            return models;
        }

        /// <summary>
        /// Loads all VehicleModels and groups them in Dictionary for Make / List of Models structure
        /// </summary>
        public static async Task<Dictionary<string, List<VehicleModel>>> Load()
        {
            var json = await RestClient.Request2(string.Format("{0}models", Global.BaseInventoryUrl));
            var result = new ServiceResult(json);
            // A failed result returns null, not an empty dictionary, so callers need a null check.
            if (result.Success)
            {
                var models = ServiceResult.GetList<VehicleModel>(result, null);

                Global.TotalModelCount = models.Count;
                 var dict = new Dictionary<string, List<VehicleModel>>();
                foreach (var m in models)
                {
                    // Models are grouped under MakeName in the order the service returns them; a
                    // null MakeName makes the dictionary lookup throw ArgumentNullException.
                    if (dict.ContainsKey(m.MakeName))
                        dict[m.MakeName].Add(m);
                    else
                    {
                        var list = new List<VehicleModel>();
                        list.Add(m);
                        dict.Add(m.MakeName, list);
                    }
                }
                return dict;
            }
            else
                return null;

        }
    }
}
