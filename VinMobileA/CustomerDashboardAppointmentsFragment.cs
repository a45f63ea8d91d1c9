/*
 * Shows a customer's appointments in a list inside a pull-to-refresh layout. OnCreateView builds
 * the view and starts the first load. LoadData fetches the appointments for GlobalCustomerId and,
 * on success, replaces the cached list and the adapter. A pull gesture runs the same load, using
 * the refresh spinner instead of the HUD. Tapping a row opens a detail fragment for the
 * appointment at that position in the cached list.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using LorleTro.Models;
using XHUD;
using Android.Provider;
using Android.Graphics.Drawables;
using Android.Support.V4.Widget;

namespace VinMobileA
{
	public class CustomerDashboardAppointmentsFragment : Fragment
	{
		/// <summary>
		/// The caller must set this before the view is created, because the first load reads it at
		/// once.
		/// </summary>
		public int GlobalCustomerId;
		List<Appointment> appointments = new List<Appointment>();
		SwipeRefreshLayout refresh;
		ListView lst;

		public CustomerDashboardAppointmentsFragment()
			: base()
		{
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// While the back stack is being cleared no view is built, so no load starts.
			if (App.BackStackClearInProgress)
				return null;

			Utils.SetupDefaultActionBar(this.Activity.ActionBar, "Appointments", ActionBarNavigationMode.Standard);
			View view = inflater.Inflate(Resource.Layout.DashboardUserAppointmentsList, container, false);
			this.refresh = view.FindViewById<SwipeRefreshLayout>(Resource.Id.ptr_layout);
			this.refresh.SetColorScheme(global::Android.Resource.Color.HoloBlueBright, global::Android.Resource.Color.HoloGreenLight, global::Android.Resource.Color.HoloOrangeLight, global::Android.Resource.Color.HoloRedLight);
			this.refresh.Refresh += ptr_view_RefreshActivated;

			this.lst = view.FindViewById<ListView>(Resource.Id.appointmentsList);
			this.lst.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) =>
			{
				this.SelectRow(e.Position);
			};

			LoadData(false);

			return view;
		}

		async void LoadData(bool fromPullToRefresh)
		{
			if (!fromPullToRefresh)
			{
				HUD.Show("Loading Data", -1, MaskType.None);
			}
			else
			{
				this.refresh.Refreshing = true;
			}
			List<Appointment> data = await Appointment.Load(this.GlobalCustomerId);
			if (!fromPullToRefresh)
			{
				HUD.Dismiss();
			}
			else
			{
				this.refresh.Refreshing = false;
			}

			// On a null result the previous list and adapter stay in place, so row taps still
			// index the old data.
			if (data != null)
			{
				this.appointments = data;
				this.lst.Adapter = new AppointmentAdapter(this.Activity, Resource.Layout.DashboardUserAppointmentRow, this.appointments);
			}
			else
			{
				Utils.RestFailureCheck();
			}

		}

		private void SelectRow(int row)
		{
			DashboardUserAppointmentDetailFragment fragment = new DashboardUserAppointmentDetailFragment();
			// The row index maps straight into appointments because the adapter was built from
			// this same list.
			fragment.Appointment = this.appointments[row];
			fragment.Title = "Appointment Details";
			fragment.NavigateToCustomer = false;
			Utils.PushFragment(this.FragmentManager, fragment, true);
		}

		#region PullForRefresh
		public override void OnDestroyView()
		{
			if (this.refresh != null)
			{
				// Unsubscribing here stops the refresh layout of a destroyed view from starting
				// more loads into this fragment.
				this.refresh.Refresh -= ptr_view_RefreshActivated;
			}
			base.OnDestroyView();
		}

		private void ptr_view_RefreshActivated(object sender, EventArgs args)
		{
			LoadData(true);
		}
		#endregion
	}
}
