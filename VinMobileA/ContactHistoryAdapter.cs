/*
 * Lists contact-history messages in Android's built-in two-line row: the message time in UTC as a
 * single larger line, and a one-line preview of the message text. The adapter keeps the same list
 * that is passed to its base ArrayAdapter and reads rows from it by position.
 */
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using LorleTro.Models.DashboardObjects;

namespace VinMobileA
{
    public class ContactHistoryAdapter : ArrayAdapter<AutoLeadMessage>
    {
        private List<AutoLeadMessage> items = new List<AutoLeadMessage>();

        public ContactHistoryAdapter(Context context, int textViewResourceId, List<AutoLeadMessage> items)
            : base(context, textViewResourceId, items)
        {
            // Keeps the list given to the base class, so GetView indexes the same items that the
            // base adapter counts.
            this.items = items;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View v = convertView;
            if (v == null)
            {
                LayoutInflater vi = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
                v = vi.Inflate(Android.Resource.Layout.SimpleListItem2, null);
            }

            TextView text = v.FindViewById<TextView>(Android.Resource.Id.Text1);
            text.Text = items[position].MessageTimeUTC.ToString();
            // Size is set in density-independent pixels, so it looks the same across screen
            // densities.
            text.SetTextSize(ComplexUnitType.Dip, 18);
            text.SetSingleLine();
            text.Ellipsize = TextUtils.TruncateAt.End;

            TextView text2 = v.FindViewById<TextView>(Android.Resource.Id.Text2);
            // The preview field is further cut to one line with a trailing ellipsis, so long
            // messages do not change the row height.
            text2.Text = items[position].MessageContentFirst300;
            text2.SetLines(1);
            text2.Ellipsize = TextUtils.TruncateAt.End;

            return v;
        }
    }
}
