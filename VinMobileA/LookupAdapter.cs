/*
 * Shows a list of Lookup items in Android's built-in list rows, putting each item's Name into the
 * row's text1 view. The check flag picks the single-choice row layout over the plain one.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using LorleTro.Models;

namespace VinMobileA
{
	public class LookupAdapter : ArrayAdapter<Lookup>
	{
		private bool isChecked;
		private List<Lookup> items = new List<Lookup>();

		public LookupAdapter(Context context, int textViewResourceId, bool check, List<Lookup> items) : base(context, textViewResourceId, items)
		{
			this.items = items;
			isChecked = check;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			// A recycled row is reused as it is. The layout choice only applies when a new row is
			// inflated, so both built-in layouts must supply text1.
			View v = convertView;
			if (v == null)
			{
				LayoutInflater vi = (LayoutInflater)Context.GetSystemService(Android.Content.Context.LayoutInflaterService);
				if (isChecked)
				{
					v = vi.Inflate(Android.Resource.Layout.SimpleListItemSingleChoice, null);
				}
				else
				{
					v = vi.Inflate(Android.Resource.Layout.SimpleListItem1, null);
				}
			}
			TextView text = (TextView)v.FindViewById(Android.Resource.Id.Text1);
			text.Text = items[position].Name;
			return v;
		}
	}
}
