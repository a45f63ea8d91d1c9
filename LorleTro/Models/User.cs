/*
 * Loads the user list from the CRM users/search endpoint and fills each user's FullName from their
 * first and last names.
 */
using System;
using System.Collections.Generic;
using LorleTro.Common;
using System.Threading.Tasks;

namespace LorleTro.Models
{
	public class User
	{
		public User() {}

		public int UserID { get; set; }
		public string UserName {get;set;}
		public string FirstName {get;set;}
		public string LastName {get;set;}
		public int UserAccessLevelID{get;set;}
		public string FullName {get; set;}
		
		public static async Task<List<User>> Load()
		{
			var users = await ServiceResult.LoadSimpleList<User>(string.Format("{0}users/search", Global.BaseCRMUrl));
			
			foreach (var u in users)
			{
				// For example, "Ann" and "Lee" give "Ann Lee", and a null part is joined as empty
				// text.
				u.FullName = u.FirstName + " " + u.LastName;
			}
			
			return users;
		}
	}
}
