/*
 * A base class for dashboard screens that load one data object of type TDashboard and show counts
 * on tappable item images. OnCreateView wires the pull-to-refresh layout, the dealer name with its
 * dealer picker popup, and a touch handler for each DashboardItem. It then calls the subclass's
 * InitializeView and starts LoadDashboardData. LoadDashboardData awaits the subclass's RequestData
 * for the current DateType and hands the result to UpdateDashboardCounts, while SetImageText
 * writes one count into an item's label and image. Choosing another dealer in the popup updates
 * the Global selection and reloads, and a pull gesture triggers a delayed reload.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using LorleTro.Enums;
using LorleTro.Models;
using XHUD;
using Android.Graphics;
using Android.Support.V4.Widget;
using Android.Util;
using LorleTro.Common;

namespace VinMobileA.Views.Dashboard
{
    public abstract class DashboardFragmentBase<TDashboard> : Fragment where TDashboard: class
    {
		private SwipeRefreshLayout refresh;
		private TextView dealerNameView;
		private LorleTro.Enums.DASHBOARD_DATES _dateType;

		private PopupWindow dealerSelectorPopup;

		protected abstract DashboardItem[] DashboardItems { get; }
		protected abstract int LayoutResId { get; }
		protected abstract void UpdateDashboardCounts(TDashboard db);
		protected abstract void InitializeView(View v);
		protected abstract Task<TDashboard> RequestData(LorleTro.Enums.DASHBOARD_DATES dateType);

		protected LorleTro.Enums.DASHBOARD_DATES DateType
		{
			set { _dateType = value;}
			get { return _dateType; }
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Returns no view while App.BackStackClearInProgress is set, so none of the wiring or
			// loading below happens.
			if (App.BackStackClearInProgress)
				return null;

			var rootView = inflater.Inflate(LayoutResId, container, false);

			// Pull to refresh component:
			refresh = rootView.FindViewById<SwipeRefreshLayout> (Resource.Id.refresher);
			refresh.SetColorScheme (
				Android.Resource.Color.HoloBlueBright, 
				Android.Resource.Color.HoloGreenLight, 
				Android.Resource.Color.HoloOrangeLight, 
				Android.Resource.Color.HoloRedLight);
			refresh.Refresh += RefreshActivated;

			dealerNameView = rootView.FindViewById<TextView> (Resource.Id.txt_dealer_name);
			// Global.SelectedDealerIndex must be a valid index into Global.Dealers.
			dealerNameView.Text = " " + Global.Dealers [Global.SelectedDealerIndex].Name;

			dealerNameView.Click += (sender, e) =>
			{
				// With one or no dealer, tapping the name opens nothing.
				if (Global.Dealers.Count <= 1) return;

				LinearLayout layout = (LinearLayout)Activity.FindViewById(Resource.Id.Dealer_Popup_Element);
				LayoutInflater layoutInflater = (LayoutInflater)Activity.GetSystemService(Android.Content.Context.LayoutInflaterService);
				View popupView = layoutInflater.Inflate(Resource.Layout.Main_Dealer_Popup, layout);

				string[] options = new string[Global.Dealers.Count];
				for (int i = 0; i < options.Length; i++)
				{
					options[i] = Global.Dealers[i].Name;
				}
				var adapter = new ArrayAdapter<string>(Activity, Android.Resource.Layout.SimpleListItem1, options);
				ListView viewDealers = popupView.FindViewById<ListView>(Resource.Id.Dealer_Popup_List);
				viewDealers.Adapter = adapter;

				viewDealers.ItemClick += (object sender2, AdapterView.ItemClickEventArgs ee) =>
				{
					dealerSelectorPopup.Dismiss();
					// Tapping the dealer that is already active only closes the popup.
					if (Global.Dealers[ee.Position].DealerId != Global.DealerId)
					{
						SetDealer(Global.Dealers[ee.Position].DealerId, ee.Position);
					}
				};

				int[] location = new int[2];
				(sender as TextView).GetLocationInWindow(location);

				Point point = new Point ();
				point.X = location [0];
				point.Y = location [1];

				DisplayMetrics metrics = new DisplayMetrics ();
				Activity.WindowManager.DefaultDisplay.GetMetrics (metrics);

				dealerSelectorPopup = new PopupWindow (Activity);
				dealerSelectorPopup.ContentView = popupView;
				// Size is given in dp and scaled by density; at density 2 the popup is 550 by 420
				// px, placed 80 px right of the name and 60 px below its top.
				dealerSelectorPopup.Width = (int)(275 * metrics.Density);
				dealerSelectorPopup.Height = (int)(210 * metrics.Density);
				dealerSelectorPopup.Focusable = true;
				dealerSelectorPopup.SetBackgroundDrawable (new Android.Graphics.Drawables.BitmapDrawable());
				dealerSelectorPopup.ShowAtLocation(popupView, GravityFlags.NoGravity, point.X + 80, point.Y + (int)(30 * metrics.Density));

			};

			// Initialize all dashboard items:
			for (int i = 0; i < DashboardItems.Length; i++)
			{
				// Each item's image gets a touch handler that reports to OnDashboardItemSelected.
				Utils.HandleTouch(rootView, DashboardItems[i].ImageId, OnDashboardItemSelected);
			}

			InitializeView (rootView);
			LoadDashboardData (false);

			return rootView;
		}

		protected abstract void OnDashboardItemSelected(int tag);

		async void SetDealer(int id, int index)
		{
			HUD.Show("Setting Dealer");

			bool switched = await Dealer.SwitchDealer (id);

			// The HUD closes before the result is checked, so it is dismissed on both outcomes.
			HUD.Dismiss();

			if (switched) 
			{
				// Globals change only after the switch succeeds, and then the dashboard reloads
				// for the new dealer.
				Global.SelectedDealerIndex = index;
				Global.DealerId = id;
				dealerNameView.Text = " " + Global.Dealers [index].Name;
				LoadDashboardData (false);
			}
			else
			{
				Utils.RestFailureCheck();
			}
		}

		protected void SetImageText(DashboardItem item, int val)
		{
			item.Value = val;

			var tv = View.FindViewById<TextView>(item.LabelId);
			tv.Text = string.Format ("{0} {1}", item.Value, item.LabelText);

			var imgView = View.FindViewById<ImageView>(item.ImageId);
			// The tag must hold an integer string, and its sign marks empty items. Example: tag 3
			// with value 0 becomes -3 and the image drops to alpha 70; a later value of 5 restores
			// 3 and alpha 255, since Math.Abs undoes the earlier sign.
			int absTag = Math.Abs (int.Parse (imgView.Tag.ToString ()));
			imgView.Tag = item.Value <= 0 ? -absTag : absTag;
			// Mutate keeps the alpha change from reaching other views that share the same drawable
			// state.
			imgView.Drawable.Mutate().SetAlpha(item.Value <= 0 ? 70 : 255);
			imgView.Invalidate ();
		}

		protected async void LoadDashboardData (bool fromPullToRefresh)
		{
			// A pull refresh uses the layout's spinner instead of the HUD.
			if (!fromPullToRefresh)
			{
				HUD.Show("Getting Data");
			}
			else
			{
				refresh.Refreshing = true;
			}

			var dashboardData = await RequestData(DateType);

			if (!fromPullToRefresh)
			{
				HUD.Dismiss();
			}
			else
			{
				refresh.Refreshing = false;
			}

			// The view is gone when the user left while the data was awaited.
			if (View == null)
				return;

			if (dashboardData != null)
			{
				UpdateDashboardCounts(dashboardData);
			}
			else
			{
				Utils.RestFailureCheck();
			}

			// A pending push notification is handled once after a load, then cleared by setting
			// the id back to 0.
			if (MainActivity.NotificationId > 0)
			{
				Utils.HandlePushNotification (this, MainActivity.NotificationId, MainActivity.AutoLeadMessageId, MainActivity.NotificationType);
				MainActivity.NotificationId = 0;
			}
		}

		public override void OnDestroyView()
		{
			if (refresh != null)
			{
				// Unsubscribing keeps the handler from staying attached to the layout of a
				// destroyed view.
				refresh.Refresh -= RefreshActivated;
			}

			base.OnDestroyView ();
		}

		private void RefreshActivated(object sender, EventArgs args)
		{
			// The reload starts 500 ms after the pull, and LoadDashboardData(true) keeps the
			// spinner showing until the data arrives.
			View.PostDelayed(() => LoadDashboardData(true), 500);
		}

    }
}
