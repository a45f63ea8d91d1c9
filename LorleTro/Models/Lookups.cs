/*
 * Supplies the option lists for lookup fields, some built in and some fetched from the CRM
 * service. Load first fills a fixed list for body style, drive type, interior, colour and
 * transmission. If that leaves the list empty, the lookup type's integer value indexes an array of
 * endpoint names, and the list is loaded from lookups/{name}. LookupEventArgs carries a row number
 * and a string value for event handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorleTro.Enums;
using LorleTro.Common;
using System.Threading.Tasks;

namespace LorleTro.Models
{
    /// <summary>
    /// Event data pairing a row number with its string value.
    /// </summary>
    public class LookupEventArgs : EventArgs
    {
        public int SelectedRow { get; set; }
        public string Value { get; set; }
    }

    public class Lookup
    {
        /// <summary>
        /// In the built-in lists Id and Name are the same text, so the stored value is the label
        /// shown.
        /// </summary>
        public string Id { get; set; }
        public string Name { get; set; }

        #region Load

        public static async Task<List<Lookup>> Load(LOOKUP_TYPE lookupType)
        {
            // Its count after the switch tells whether the type was one of the built-in ones.
            var lookups = new List<Lookup>();

            //  Get locals
            switch (lookupType)
            {
                case LOOKUP_TYPE.BodyStyle:
                    // Each built-in list is rebuilt on every call, so callers get a new list each
                    // time.
                    lookups.Add(new Lookup { Id = "Sedan", Name = "Sedan" });
                    lookups.Add(new Lookup { Id = "Coupe", Name = "Coupe" });
                    lookups.Add(new Lookup { Id = "Truck", Name = "Truck" });
                    break;

                case LOOKUP_TYPE.DriveType:
                    lookups.Add(new Lookup { Id = "FWD", Name = "FWD" });
                    lookups.Add(new Lookup { Id = "AWD", Name = "AWD" });
                    lookups.Add(new Lookup { Id = "RWD", Name = "RWD" });
                    lookups.Add(new Lookup { Id = "4WD", Name = "4WD" });
                    break;

                case LOOKUP_TYPE.Interior:
                    lookups.Add(new Lookup { Id = "Beige", Name = "Beige" });
                    lookups.Add(new Lookup { Id = "Black", Name = "Black" });
                    lookups.Add(new Lookup { Id = "Gray", Name = "Gray" });
                    lookups.Add(new Lookup { Id = "Tan", Name = "Tan" });
                    lookups.Add(new Lookup { Id = "White", Name = "White" });
                    break;

                case LOOKUP_TYPE.Color:
                    lookups.Add(new Lookup { Id = "Beige", Name = "Beige" });
                    lookups.Add(new Lookup { Id = "Black", Name = "Black" });
                    lookups.Add(new Lookup { Id = "Blue", Name = "Blue" });
                    lookups.Add(new Lookup { Id = "Burnt Orange", Name = "Burnt Orange" });
                    lookups.Add(new Lookup { Id = "Champagne", Name = "Champagne" });
                    lookups.Add(new Lookup { Id = "Charcoal", Name = "Charcoal" });
                    lookups.Add(new Lookup { Id = "Gray", Name = "Gray" });
                    lookups.Add(new Lookup { Id = "Green", Name = "Green" });
                    lookups.Add(new Lookup { Id = "Purple", Name = "Purple" });
                    lookups.Add(new Lookup { Id = "Red", Name = "Red" });
                    lookups.Add(new Lookup { Id = "Silver", Name = "Silver" });
                    lookups.Add(new Lookup { Id = "White", Name = "White" });
                    lookups.Add(new Lookup { Id = "Yellow", Name = "Yellow" });
                    break;

                case LOOKUP_TYPE.Transmission:
                    lookups.Add(new Lookup { Id = "Automatic 3 Speed", Name = "Automatic 3 Speed" });
                    lookups.Add(new Lookup { Id = "Automatic 4 Speed", Name = "Automatic 4 Speed" });
                    lookups.Add(new Lookup { Id = "Automatic 5 Speed", Name = "Automatic 5 Speed" });
                    lookups.Add(new Lookup { Id = "Automatic 6 Speed", Name = "Automatic 6 Speed" });
                    lookups.Add(new Lookup { Id = "Constant Velocity", Name = "Constant Velocity" });
                    lookups.Add(new Lookup { Id = "Continuously Variable", Name = "Continuously Variable" });
                    lookups.Add(new Lookup { Id = "CVT Automatic", Name = "CVT Automatic" });
                    lookups.Add(new Lookup { Id = "Manual 4 Speed", Name = "Manual 4 Speed" });
                    lookups.Add(new Lookup { Id = "Manual 5 Speed", Name = "Manual 5 Speed" });
                    lookups.Add(new Lookup { Id = "Manual 6 Speed", Name = "Manual 6 Speed" });
                    break;
            }

            // Built-in types return here without any network call.
            if (lookups.Count > 0) return lookups;


            //  Get server data
            var URLs = new string[]
            {
                "leadsources",
                "userleadtypes",
                "appointmenttypes",
                "states"
            };

            // The enum's integer value picks the endpoint: 0 is leadsources, 1 userleadtypes, 2
            // appointmenttypes and 3 states, so 2 gives lookups/appointmenttypes. The enum members
            // meant for these endpoints must keep these values. A value outside 0 to 3 that is not
            // built in throws IndexOutOfRangeException.
            var url = string.Format(Global.BaseCRMUrl + "lookups/{0}", URLs[(int)lookupType]);
            // The result of LoadSimpleList is returned as is, so failure handling is whatever that
            // method does.
            var result = await ServiceResult.LoadSimpleList<Lookup>(url);

            return result;
        }

        #endregion
    }
}
