/*
 * Shows auto-lead messages as two-line rows using Android's built-in two-line list item, with the
 * message time in UTC on top and the message type name below. Rows are recycled when possible, and
 * the add methods append to the shared item list, then notify the list so it redraws.
 */
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using LorleTro.Models.DashboardObjects;

namespace VinMobileA
{
    public class AutoLeadMessageAdapter : BaseListAdapter<AutoLeadMessage>
    {
        public AutoLeadMessageAdapter(Context context, int textViewResourceId, List<AutoLeadMessage> _items)
            : base(context, textViewResourceId, _items)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView;
			if (view == null)
			{
				// Uses the base adapter's Owner context to get the inflater.
				var inflater = (LayoutInflater)Owner.GetSystemService(Context.LayoutInflaterService);
				view = inflater.Inflate(Android.Resource.Layout.SimpleListItem2, null);
			}

			TextView text1 = view.FindViewById<TextView>(Android.Resource.Id.Text1);
			TextView text2 = view.FindViewById<TextView>(Android.Resource.Id.Text2);
            text1.SetSingleLine();
            text1.Ellipsize = TextUtils.TruncateAt.End;
            var msg = items[position];
			// The time is shown with DateTime's default ToString format, which depends on the
			// device culture.
			text1.Text = msg.MessageTimeUTC.ToString();
			text2.Text = msg.LeadMessageTypeName;

			return view;
		}

		/// <summary>
		/// Appends one message and calls NotifyDataSetChanged so the attached list view picks up
		/// the new count and redraws.
		/// </summary>
		public override void AddItem(AutoLeadMessage message)
		{
            this.items.Add(message);
			this.NotifyDataSetChanged();
		}

		/// <summary>
		/// Appends the whole batch and sends a single change notification, not one for each
		/// message.
		/// </summary>
		public override void AddItems(List<AutoLeadMessage> messages)
		{
			this.items.AddRange(messages);
			this.NotifyDataSetChanged();
		}
    }
}
