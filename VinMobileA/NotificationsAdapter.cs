/*
 * Binds notifications into notification_row views, showing the name as "Last, First", the message
 * and a short age, and shades the row at SelectedRow.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using LorleTro.Models;
using Android.Views;
using Android.Content;
using Android.Graphics;

namespace VinMobileA
{
	public class NotificationsAdapter : ArrayAdapter<Notification>
	{
		public int SelectedRow = -1;

		/// <summary>
		/// Holds the list passed to the constructor, so rows are read from it by position.
		/// </summary>
		List<Notification> items = new List<Notification>();

        public NotificationsAdapter(Context context, int textViewResourceId, List<Notification> _items) : base(context, textViewResourceId, _items) 
        {
			items = _items;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                LayoutInflater inflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
                view = inflater.Inflate(Resource.Layout.notification_row, null);
            }

            var notification = items[position];

            var name = view.FindViewById<TextView>(Resource.Id.notification_row_name);
            name.Text = string.Format("{0}, {1}", notification.LastName, notification.FirstName);

            // The age shows only the largest non-zero unit: 1 day 5 hours gives "1d", 3 hours 40
            // minutes gives "3h", and 45 seconds gives "45s".
            var elapsed = DateTime.Now.Subtract(notification.CreatedUTC);
            string age = string.Empty;
            if (elapsed.Days != 0)
            {
                age = elapsed.Days + "d";
            }
            else if (elapsed.Hours != 0)
            {
                age = elapsed.Hours + "h";
            }
            else if (elapsed.Minutes != 0)
            {
                age = elapsed.Minutes + "m";
            }
            else
            {
                age = elapsed.Seconds + "s";
            }

            view.FindViewById<TextView>(Resource.Id.notification_row_message).Text = notification.Message;
            view.FindViewById<TextView>(Resource.Id.notification_row_time).Text = age;

            var rowLayout = view.FindViewById<LinearLayout>(Resource.Id.notification_row_layout);
            // The selected row is shaded grey and its name set to normal weight. Other rows get a
            // white background, set on every bind because views are recycled.
            if (SelectedRow == position)
            {
                name.SetTypeface(null, TypefaceStyle.Normal);
                rowLayout.SetBackgroundColor(Color.Rgb(227, 227, 227));
            }
            else
            {
                rowLayout.SetBackgroundColor(Color.Rgb(255, 255, 255));
            }
            // Asks the row layout to redraw with its new background.
            rowLayout.Invalidate();

            return view;
        }
	}
}
