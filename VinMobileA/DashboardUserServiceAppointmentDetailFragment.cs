/*
 * Shows one service appointment's details in a fragment. The caller must assign Appointment before
 * the view is created, since OnCreateView reads its fields without a null check. The view fills
 * four text fields and sets the action bar. When the appointment has a positive customer ID,
 * tapping the customer name pushes a customer dashboard fragment through Utils. OnResume reapplies
 * the title, so the title is restored when the fragment resumes.
 */
using System;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using LorleTro.Models;

namespace VinMobileA
{
    public class DashboardUserServiceAppointmentDetailFragment : Fragment
    {
        public ServiceAppointment Appointment;

        public string Title = "Service Appointment";

        public DashboardUserServiceAppointmentDetailFragment ()
        {
        }

        public override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // While the app is clearing the back stack, no view is built and Appointment is not
            // read.
            if (App.BackStackClearInProgress) {
                return null;
            }
            var view = inflater.Inflate(Resource.Layout.DashboardUserServiceAppointmentDetailLayout, container, false);
            Utils.SetupDefaultActionBar(Activity.ActionBar, Title, ActionBarNavigationMode.Standard);

            view.FindViewById<TextView> (Resource.Id.customerName).Text = Appointment.CustomerFullName;
            // ToString with no format follows the device's current culture, unlike the short date
            // and time formats used in the list rows.
            view.FindViewById<TextView> (Resource.Id.serviceDate).Text = Appointment.AppointmentUTC.ToString ();
            view.FindViewById<TextView> (Resource.Id.vehicle).Text = Appointment.Vehicle;
            view.FindViewById<TextView> (Resource.Id.comment).Text = Appointment.Comment;

            // A customer ID of zero or less leaves the name without a click handler, so it is
            // plain text.
            if (Appointment.GlobalCustomerID > 0) {
                view.FindViewById<TextView> (Resource.Id.customerName).Click += (object sender, EventArgs e) => {
                    var customerDashboardFragment = new CustomerDashboardFragment();
                    customerDashboardFragment.GlobalCustomerId = Appointment.GlobalCustomerID;
                    Utils.PushFragment(FragmentManager, customerDashboardFragment, true);
                };
            }

            return view;
        }

        public override void OnResume ()
        {
            Activity.ActionBar.Title = Title;
            base.OnResume ();
        }
    }
}
