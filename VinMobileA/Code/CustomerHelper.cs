/*
 * When AutoLeadSave allows it, asks the current user whether to become this customer's sales rep
 * and promotes them on yes, showing a saving indicator while this runs.
 */
using System;
using Java.Util;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Threading.Tasks;
using AndHUD = XHUD.HUD;
using LorleTro.Common.Model;
using LorleTro.Models;


namespace VinMobileA.Code
{
	public class CustomerHelper
	{
		#region Copied Code

		public static async Task PromptAndPromote (Customer customer)
		{
			AndHUD.Show ("Saving Lead");

			if (AutoLeadSave.CanPromoteSalesPerson (customer)) {
				bool result = await VinMobileA.Util.PopupHelper.ShowPopup (null, "Would you like to assign yourself as the Sales Rep for this customer?", "Yes", "No");
				if (result) {
					if (!await AutoLeadSave.PromoteSalesPerson (customer)) {
						// Runs only when the promotion call returns false; answering No skips
						// promotion entirely.
						Utils.RestFailureCheck ();
					}
				}
			}
			AndHUD.Dismiss ();
		}
		#endregion
	
	}
}
