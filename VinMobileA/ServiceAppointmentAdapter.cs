/*
 * Binds a list of service appointments to list rows, showing the customer, the service advisor,
 * and the appointment's date and time in separate cells. A row view is reused when the list passes
 * one back and is inflated otherwise.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using LorleTro.Models;

namespace VinMobileA
{
    public class ServiceAppointmentAdapter : ArrayAdapter<ServiceAppointment>
    {
        private List<ServiceAppointment> items;

        public Activity Owner { get; set; }

        public ServiceAppointmentAdapter(Context context, int textViewResourceId, List<ServiceAppointment> _items)
            : base(context, textViewResourceId, _items)
        {
            // The context must be an Activity, or this cast throws InvalidCastException.
            this.Owner = (Activity)context;
            // Keeps the same list that was passed to the base adapter, so GetView reads rows by
            // position from it.
            this.items = _items;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                var inflater = (LayoutInflater)this.Context.GetSystemService(Context.LayoutInflaterService);
                // Inflated without a parent, so the parent's layout parameters are not applied to
                // the root at inflation.
                view = inflater.Inflate(Resource.Layout.ServiceAppointmentListRowItem, null);
            }
            var info = this.items[position];
			view.FindViewById<TextView>(Resource.Id.customerNameCell).Text = info.CustomerFullName;
            view.FindViewById<TextView>(Resource.Id.serviceAdvisiorCell).Text = info.ServiceAdvisorFullName;
            // UserAppointmentPackage.Load has already converted AppointmentUTC to local time; it is
            // shown in the current culture's short formats.
            view.FindViewById<TextView>(Resource.Id.serviceAppointmentDateCell).Text = info.AppointmentUTC.ToShortDateString();
			view.FindViewById<TextView>(Resource.Id.serviceAppointmentTimeCell).Text = info.AppointmentUTC.ToShortTimeString();

            return view;
        }
    }
}
