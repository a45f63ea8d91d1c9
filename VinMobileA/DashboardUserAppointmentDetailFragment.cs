/*
 * Shows the read-only details of one appointment, which must be assigned to Appointment before the
 * view is created, and can open that customer's dashboard when the name is tapped.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using LorleTro.Enums;

namespace VinMobileA
{
	public class DashboardUserAppointmentDetailFragment : Fragment
	{
		public LorleTro.Models.Appointment Appointment;
		public string Title = "Scheduled";
		public bool NavigateToCustomer = true;

		public DashboardUserAppointmentDetailFragment()
		{
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Returns no view while the back stack is being cleared, so none of the fields below
			// are read.
			if (App.BackStackClearInProgress)
				return null;
			
			var view = inflater.Inflate(Resource.Layout.DashboardUserAppointmentDetailFragmentView, container, false);
						
			Utils.SetupDefaultActionBar(Activity.ActionBar, Title, ActionBarNavigationMode.Standard);
			
			view.FindViewById<TextView>(Resource.Id.au_txtName).Text = Appointment.FullName;
			view.FindViewById<TextView>(Resource.Id.au_txtStartTime).Text = Appointment.StartTimeUTC.ToString();
			view.FindViewById<TextView>(Resource.Id.au_txtVehicleID).Text = Appointment.Vehicle;
			view.FindViewById<TextView>(Resource.Id.au_txtSubject).Text = Appointment.Subject;
			view.FindViewById<TextView>(Resource.Id.au_txtSpace).Text = Appointment.AppointmentTypeName;
			view.FindViewById<TextView>(Resource.Id.au_txtMemo).Text = Appointment.Memo;
			view.FindViewById<TextView>(Resource.Id.au_txtCreated).Text = Appointment.CreatedUTC.ToString();

			// Optional timestamps are written only when present; otherwise the label keeps the
			// text from the layout.
			if (Appointment.ConfirmedUTC.HasValue)
				view.FindViewById<TextView>(Resource.Id.au_txtConfirmed).Text = Appointment.ConfirmedUTC.ToString();

			if (Appointment.CompletedUTC.HasValue)
				view.FindViewById<TextView>(Resource.Id.au_txtCompleted).Text = Appointment.CompletedUTC.ToString();

			if (Appointment.LastUpdatedUTC.HasValue)
				view.FindViewById<TextView>(Resource.Id.au_txtLastUpdated).Text = Appointment.LastUpdatedUTC.ToString();
			
			// With NavigateToCustomer false the name is plain text; otherwise a tap pushes a
			// customer dashboard for the appointment's GlobalCustomerID onto the back stack.
			if (NavigateToCustomer) {
				view.FindViewById<TextView> (Resource.Id.au_txtName).Click += delegate {
					var frg = new CustomerDashboardFragment {
						GlobalCustomerId = Appointment.GlobalCustomerID
					};
					Utils.PushFragment (FragmentManager, frg, true);
				};
			}
			
			return view;
		}

		public override void OnResume()
		{
			// Reapplies Title on every resume, so the action bar shows it again after another
			// screen has changed it.
			Activity.ActionBar.Title = Title;
			base.OnResume();
		}
	}
}
