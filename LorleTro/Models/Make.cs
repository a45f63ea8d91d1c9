/*
 * Fetches vehicle makes from the inventory service, either all of them or those for one year, by
 * building a URL on Global.BaseInventoryUrl and passing it to ServiceResult.LoadSimpleList.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using LorleTro.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using LorleTro.Models;
using LorleTro.Enums;

namespace LorleTro.Models
{
	public class Make
	{
		public string Name { get; set; }

		public Make ()
		{
		}

		/// <summary>
		/// Makes limited to one model year; the overload below lists all makes.
		/// </summary>
		public static async Task<List<Make>> Load(int year)
		{
			// The year goes into the path as a plain number, so 2020 gives
			// "{BaseInventoryUrl}makes/2020".
			var url = string.Format ("{0}makes/{1}", Global.BaseInventoryUrl, year);
			return await ServiceResult.LoadSimpleList<Make> (url);
		}

		public static async Task<List<Make>> Load()
		{
			var url = string.Format ("{0}makes", Global.BaseInventoryUrl);
			return await ServiceResult.LoadSimpleList<Make> (url);
		}
	}
}
