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
	public class Trim
	{
		public Trim () {}

		/// <summary>
		/// Read-only aliases for Model and Name, so views can bind to clearer names.
		/// </summary>
		public string ModelName
		{
			get { return this.Model; }
		}
		public string TrimName
		{
			get { return this.Name; }
		}
		public string Model { get; set; }
		public string Name { get; set; }

		public static async Task<List<Trim>> Load (int year, string make, string model)
		{
			// Make and model go into the query string escaped, so the server reads them as given.
			var url = string.Format ("{0}trims/?year={1}&make={2}&model={3}", Global.BaseInventoryUrl, year, Uri.EscapeDataString(make), Uri.EscapeDataString(model));
			return await ServiceResult.LoadSimpleList<Trim> (url);
		}
	}
}
