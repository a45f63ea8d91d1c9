/*
 * Binds ActiveCustomer entries into Android's built-in two-line list row, with the customer's full
 * name on top, kept to one line, and the lead status beneath it in blue.
 */
using System.Collections.Generic;
using Android.Widget;
using LorleTro.Models;
using Android.Views;
using Android.Content;
using LorleTro.Common;
using Android.Graphics;
using Android.Text;

namespace VinMobileA
{
	public class CustomerAdapter : ArrayAdapter<ActiveCustomer>
	{
		/// <summary>
		/// Holds the list object given to the constructor, so GetView reads each row's customer by
		/// position from it.
		/// </summary>
		List<ActiveCustomer> items = new List<ActiveCustomer>();

        public CustomerAdapter(Context context, int textViewResourceId, List<ActiveCustomer> items) : base(context, textViewResourceId, items) 
        {
			this.items = items;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                LayoutInflater inflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
                view = inflater.Inflate(Android.Resource.Layout.SimpleListItem2, null);
            }


            var text = view.FindViewById<TextView>(Android.Resource.Id.Text1);
            text.Text = items[position].CustomerFullName;
            text.SetSingleLine();
            // Long names end with an ellipsis instead of wrapping, which keeps every row at two
            // lines.
            text.Ellipsize = TextUtils.TruncateAt.End;
            var subtext = view.FindViewById<TextView>(Android.Resource.Id.Text2);
            subtext.Text = items[position].LeadStatusName;
            subtext.SetTextColor(Color.Rgb(0, 128, 212));

            return view;
        }
	}
}
