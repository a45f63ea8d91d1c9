/*
 * Posts a record pairing an AutoLeadTradeID with a dealer ID to the CRM service, returning only
 * whether the save succeeded.
 */
using System;
using System.Threading.Tasks;
using LorleTro.Common;

namespace LorleTro.Models
{
	public class norraVo
	{
		public int AutoLeadTradeID { get; set; }
		public string norraVoDealerID { get; set; }

        public static async Task<bool> Save(norraVo v)
        {
            return (await ServiceResult.Save<norraVo>(v, string.Format("{0}norraVo/norraVo/", Global.BaseCRMUrl), true)).Success;
        }
	}
}
