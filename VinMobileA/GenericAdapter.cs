/*
 * Shows a list in an Android list view: GetView reuses or inflates the given layout, fills its two
 * standard text views only when T is AutoLeadMessage, and leaves rows for other item types as they
 * are.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Util;
using LorleTro.Models;
using Android.Text;
using LorleTro.Models.DashboardObjects;
namespace VinMobileA
{
	public class GenericAdapter<T> : BaseAdapter<T>
	{
		private int resourceId;
		private List<T> items = new List<T>();
		public GenericAdapter(Context context, int textViewResourceId, List<T> _items)
		{
			// The context must be an Activity, or this cast throws.
			this.Owner = (Activity)context;
			this.items = _items;
			this.resourceId = textViewResourceId;
		}
		public Activity Owner { get; set; }
		public override long GetItemId(int position)
		{
			// The id is just the position, so ids shift when the list changes.
			return position;
		}

		public override T this[int position]
		{
			get { return items[position]; }
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View row = convertView;
			// Inflates only when the list view offers no recycled row.
			if (row == null)
			{
				LayoutInflater inf = (LayoutInflater)Owner.GetSystemService(Context.LayoutInflaterService);
				row = inf.Inflate(this.resourceId, null);
			}
			// The layout must contain the Text1 and Text2 ids.
			TextView txtleft = row.FindViewById<TextView>(Android.Resource.Id.Text1);
			TextView txtright = row.FindViewById<TextView>(Android.Resource.Id.Text2);
			txtleft.SetSingleLine();
			txtleft.Ellipsize = TextUtils.TruncateAt.End;
			if (typeof(T) == typeof(AutoLeadMessage))
			{
				AutoLeadMessage item = items[position] as AutoLeadMessage;
				txtleft.Text = item.MessageTimeUTC.ToString();
				txtleft.SetTextColor(Android.Graphics.Color.Black);
				txtright.Text = item.LeadMessageTypeName;
				txtright.SetTextColor(Android.Graphics.Color.Black);

			}
				
			return row;
		}

		public override int Count
		{
			// A null list counts as zero rows.
			get { return items != null ? items.Count : 0; }
		}
	}
}
