/*
 * Binds Appointment items to the AppointmentRow layout for a ListView. It reuses recycled rows and
 * fills in the customer name, the subject, and the date and time text.
 */
using System.Collections.Generic;
using LorleTro.Models;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.App;

namespace VinMobileA
{
    public class AppointmentAdapter : ArrayAdapter<Appointment>
    {
        private List<Appointment> items;

        /// <summary>
        /// The context must be an Activity, since it is cast to one for Owner. The list is kept in
        /// items for GetView and is also passed to the base adapter.
        /// </summary>
        public AppointmentAdapter(Context context, int textViewResourceId, List<Appointment> _items)
            : base(context, textViewResourceId, _items)
        {
            this.Owner = (Activity)context;
            this.items = _items;
        }
        public Activity Owner { get; set; }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled convertView is reused as it is, and a new row is inflated only when none
            // is given. Every field below is therefore overwritten for each position.
            View view = convertView;
            if (view == null)
            {
                LayoutInflater vi = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
                view = vi.Inflate(Resource.Layout.AppointmentRow, null);
            }

            var item = items[position];
            view.FindViewById<TextView>(Resource.Id.text_customerName).Text = item.FullName;
            view.FindViewById<TextView>(Resource.Id.text_appointmentSubject).Text = item.Subject;
            // With no start time the date and time fields are cleared, so a recycled row keeps none
            // of the previous appointment's values.
            if (item.StartTimeUTC != null)
            {
                // The loads have already converted the start time to local time.
                view.FindViewById<TextView>(Resource.Id.text_appointmentDatetime).Text = item.StartTimeUTC.Value.ToShortDateString();
                view.FindViewById<TextView>(Resource.Id.text_appointmentTime).Text = item.StartTimeUTC.Value.ToShortTimeString();
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.text_appointmentDatetime).Text = string.Empty;
                view.FindViewById<TextView>(Resource.Id.text_appointmentTime).Text = string.Empty;
            }
            return view;

        }
    }

}
