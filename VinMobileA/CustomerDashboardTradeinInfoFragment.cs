/*
 * Shows a customer's trade-in vehicles as up to three action-bar tabs backed by a ViewPager, with
 * an extra add page when fewer than three exist. OnCreateView sets up the tabbed action bar and
 * pager, then LoadData fetches the trade-ins for AutoLeadId, builds the tabs and attaches
 * MyAdapter, whose pages are built by AddView. Tabs and pages are kept in step in both directions
 * through selectedTab, and the edit menu item is enabled only on a page showing an existing
 * trade-in. Trade-in pages can push their trade-in to a norraVo dealer, picked from a popup when
 * several are configured.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using System.Drawing;
using Android.Graphics;
using Android.Util;
using LorleTro.Models;

using Utils = VinMobileA.Utils;
using System.Threading.Tasks;
using XHUD;
using LorleTro.Common;

namespace VinMobileA
{
	public class CustomerDashboardTradeinInfoFragment : Fragment, ActionBar.ITabListener
	{
		/// <summary>
		/// Index of the current tab and page; it equals tradeIns.Count on the add page, which both
		/// the edit handler and the add button rely on.
		/// </summary>
		private int selectedTab = 0;
		private View view;
		private ViewPager vp;
		/// <summary>
		/// Null until LoadData succeeds; MyAdapter is attached only after it is set, since its
		/// Count reads it.
		/// </summary>
		private List<AutoLeadTradeIn> tradeIns;
        public int AutoLeadId;
        public string CustomerFullName;

        /// <summary>
        /// Captured in OnPrepareOptionsMenu and enabled or disabled as pages change.
        /// </summary>
        private IMenuItem editMenu;

        /// <summary>
        /// These fields are filled by AddView and read by PushToNorraVoDialog and the list click
        /// handler to show and dismiss the dealer popup.
        /// </summary>
        Button btnNorraVo;
        View popupView;
        PopupWindow popupWindow;
        TextView tvPopupHeader;
        ListView lst;

		public CustomerDashboardTradeinInfoFragment () { }

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			if (App.BackStackClearInProgress)
				return null;

			// Reset so a recreated view starts on the first trade-in.
			selectedTab = 0;

            Activity.ActionBar.Title = "Trade-in";
			Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;

            // Required for OnCreateOptionsMenu and OnPrepareOptionsMenu to be called for this
            // fragment.
            this.SetHasOptionsMenu(true);

			view = inflater.Inflate (Resource.Layout.CustomerTradeinInfo, container, false);

            // Clears tabs left by a previous screen; LoadData adds this screen's tabs once data
            // arrives.
            Activity.ActionBar.RemoveAllTabs ();

			vp = view.FindViewById<ViewPager> (Resource.Id.vp);
			// A swipe selects the matching action-bar tab, which invokes OnTabSelected and updates
			// selectedTab. Edit is allowed only below tradeIns.Count; with two trade-ins, page 2
			// is the add page and disables it.
			vp.PageSelected += (object sender, ViewPager.PageSelectedEventArgs e) => {
				Activity.ActionBar.SelectTab(Activity.ActionBar.GetTabAt (e.Position));

				editMenu.SetEnabled (e.Position < tradeIns.Count);
			};

			vp.SetCurrentItem (selectedTab, false);

            LoadData();

			return view;
		}

        /// <summary>
        /// Being async void, it lets OnCreateView return the view at once; tabs and pages are
        /// filled in when the load completes.
        /// </summary>
        private async void LoadData()
        {
            HUD.Show("Loading Trade-in Info", -1, MaskType.Clear);

            var list = await AutoLeadTradeIn.Load(this.AutoLeadId);

            HUD.Dismiss();

            if (list != null)
            {
                tradeIns = list;

                // One tab per trade-in plus one add tab, capped at three: 0 trade-ins give 1 tab,
                // 2 give 3, and 3 or more give 3 with no add page.
                int tabCount = Math.Min(3, (tradeIns.Count + 1));

                string[] titles = new string[3] {"Trade-in 1", "Trade-in 2", "Trade-in 3" };

                for (int i = 0; i < tabCount; i++)
                {
                    var tab = Activity.ActionBar.NewTab ();
                    tab.SetTag (i);
                    tab.SetTabListener (this);
                    tab.SetText (titles[i]);

                    Activity.ActionBar.AddTab (tab, i == selectedTab);
                }

                // Set only after tradeIns is assigned because MyAdapter.Count reads it.
                vp.Adapter = new MyAdapter(this);
                vp.SetCurrentItem(selectedTab, false);

                // With no trade-ins the only page is the add page, which is shown without a page
                // change, so edit is disabled here directly.
                if (tradeIns.Count == 0)
                {
                    editMenu.SetEnabled(false);
                }
            }
            else if (!Utils.RestFailureCheck())
            {
                // Reached when the load returns null and RestFailureCheck returns false.
                tradeIns = null;
            }
        }

		/// <summary>
		/// Builds page index for MyAdapter.InstantiateItem: a details page for an existing
		/// trade-in, otherwise the add page. It also adds the page to the pager itself.
		/// </summary>
		private View AddView(int index)
		{
			LayoutInflater myInflater = (LayoutInflater) App.RootActivity.GetSystemService (Context.LayoutInflaterService);
			View v = myInflater.Inflate(index < tradeIns.Count ? Resource.Layout.TradeinUnit : Resource.Layout.TradeinAdd, vp, false);

			if (index < tradeIns.Count)
			{
                var labelIds = new int[] { Resource.Id.lblName, Resource.Id.lblVin, Resource.Id.lblYear, Resource.Id.lblMake, Resource.Id.lblModel, Resource.Id.lblTrim, Resource.Id.lblMileage, Resource.Id.lblColor, Resource.Id.lblInteriorColor, Resource.Id.lblEngine, Resource.Id.lblTransmission, Resource.Id.lblDrive, Resource.Id.lblBodyStyle, Resource.Id.lblDoors };

                // Each value maps by index to the label id at the same position in labelIds, so both
                // arrays must keep the same order and length. Mileage of zero or less shows blank.
                string[] data = new string[] { this.CustomerFullName, tradeIns[index].VIN, tradeIns[index].YearName.ToString(), tradeIns[index].Make, tradeIns[index].Model, tradeIns[index].ModelTrim, tradeIns[index].Mileage.HasValue && tradeIns[index].Mileage > 0 ? tradeIns[index].Mileage.ToString() : string.Empty, tradeIns[index].Color, tradeIns[index].InteriorColorName, tradeIns[index].EngineName, tradeIns[index].TransmissionName, tradeIns[index].DriveType, tradeIns[index].BodyStyle, tradeIns[index].Doors.HasValue ? tradeIns[index].Doors.Value.ToString() : string.Empty };

                for (int i = 0; i < labelIds.Length; i++)
                {
                    var view = v.FindViewById<TextView>(labelIds[i]);
                    view.Text = data[i];
                }

                // btnNorraVo and the popup fields are overwritten by each trade-in page
                // instantiated, so they refer to the most recently built page, not necessarily the
                // one on screen.
                btnNorraVo = v.FindViewById<Button>(Resource.Id.btnNorraVo);

                if (Global.IsNorraVoUser)
                {
                    btnNorraVo.Click += (object sender, EventArgs e) =>
                    {
                        // Uses selectedTab rather than index, so the trade-in pushed is the one on
                        // the visible page. The VIN must be exactly 17 characters before pushing.
                        if (tradeIns[selectedTab].AutoLeadTradeID != null)
                        {
                            if (string.IsNullOrEmpty(tradeIns[selectedTab].VIN) || tradeIns[selectedTab].VIN.Length != 17)
                            {
                                Utils.DisplayAlertDialog("Error", "Please enter a valid VIN");
                                return;
                            }

                            PushToNorraVoDialog((int)tradeIns[selectedTab].AutoLeadTradeID);
                        }
                    };
                    var popuplayout = (LinearLayout)Activity.FindViewById (Resource.Id.popupMenu);

                    popupView = myInflater.Inflate(Resource.Layout.NorraVoDealerPopup, popuplayout);

                    tvPopupHeader = popupView.FindViewById<TextView>(Resource.Id.tvPopupHeader);
                    lst = popupView.FindViewById<ListView>(Resource.Id.lvPopupItems);

                    // The clicked position indexes Global.norraVoDealers directly, the same list
                    // passed to DisplayPopup.
                    lst.ItemClick += (object sender2, AdapterView.ItemClickEventArgs ee) => {
                        popupWindow.Dismiss();

                        PushToNorraVo((int)tradeIns[selectedTab].AutoLeadTradeID, Global.norraVoDealers[ee.Position]);
                    };
                }
                else
                {
                    btnNorraVo.Visibility = ViewStates.Gone;
                }
			}
			else
			{
                v.FindViewById<TextView>(Resource.Id.lblName).Text = this.CustomerFullName;

                var layout = v.FindViewById<LinearLayout>(Resource.Id.layoutTradeInAdd);

				var v2 = myInflater.Inflate(Resource.Layout.LinearListItem, null);

                if (index == tradeIns.Count)
                {
                    // The row spans the screen width less 20 dp and is 46 dp high; with the 10 dp
                    // X offset it leaves 10 dp on each side.
                    v2.LayoutParameters = new ViewGroup.LayoutParams(Resources.DisplayMetrics.WidthPixels - (int)(20.0f * Resources.DisplayMetrics.Density), (int)(46.0f * Resources.DisplayMetrics.Density));

                    v2.SetX(Utils.ConvertDpToPixels(10));

                    v2.FindViewById<TextView>(Resource.Id.textView1).Text = " Add Trade-in";

                    layout.AddView(v2);

                    var image = v2.FindViewById<ImageView>(Resource.Id.imageView1);
                    image.SetImageResource(Resource.Drawable.ic_action_new);

                    image.Click += (object sender, EventArgs e) =>
                    {
                        // On the add page selectedTab equals tradeIns.Count, so the new trade-in
                        // gets the next number: with two existing it is TradeNumber 3.
                        Utils.PushFragment(FragmentManager, new TradeinEditFragment() { TradeIn = new AutoLeadTradeIn() { TradeNumber = (byte)(selectedTab + 1), AutoLeadID = this.AutoLeadId } }, true);
                    };
                }
                else
                {
                    v2.Visibility = ViewStates.Invisible;
                }
			}

            // The pager expects InstantiateItem to add the page to the container; DestroyItem
            // removes it again.
            vp.AddView(v);

			return v;
		}

        /// <summary>
        /// With more than one dealer the user picks from the popup, whose item click does the push;
        /// with exactly one the push happens at once.
        /// </summary>
        private void PushToNorraVoDialog(int autoLeadTradeId)
        {
            if (Global.norraVoDealers.Count > 1)
            {
                popupWindow = Utils.DisplayPopup(btnNorraVo, tvPopupHeader, popupView, view, "Select norraVo Dealer", Global.norraVoDealers.ToArray(), false, lst);
            }
            else
            {
                PushToNorraVo(autoLeadTradeId, Global.norraVoDealers[0]);
            }
        }

        /// <summary>
        /// Saves a norraVo record linking the trade to the dealer, showing a progress HUD during
        /// the save and a two-second toast on success; failures go to RestFailureCheck. The result
        /// is true in both cases.
        /// </summary>
        private async Task<bool> PushToNorraVo(int autoLeadTradeId, string norraVoDealer)
        {
            var norraVo = new norraVo { AutoLeadTradeID = autoLeadTradeId, norraVoDealerID = norraVoDealer };

            HUD.Show("Pushing Trade to norraVo", -1, MaskType.Clear);

            var success = await LorleTro.Models.norraVo.Save(norraVo);

            HUD.Dismiss();

            if (success)
            {
                HUD.ShowToast("Trade successfully pushed", MaskType.Clear, true, 2000);
            }
            else
            {
                Utils.RestFailureCheck();
            }

            return true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            // Clears items already in the menu so only PostAuthSearchMenu's items show.
            menu.Clear();
            inflater.Inflate(Resource.Menu.PostAuthSearchMenu, menu);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);

            editMenu = menu.FindItem(Resource.Id.postauthsearch_edit);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Edit
                case Resource.Id.postauthsearch_edit:

                    // Ignored on the add page, where there is no trade-in to edit, and before the
                    // trade-ins have loaded.
                    if (tradeIns != null && selectedTab < tradeIns.Count)
                        Utils.PushFragment(FragmentManager, new TradeinEditFragment() { TradeIn = tradeIns[selectedTab] }, true);

                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

		public void  OnTabReselected (ActionBar.Tab tab, FragmentTransaction ft) { }

		public  void OnTabSelected (ActionBar.Tab tab, FragmentTransaction ft)
		{
			// The tag holds the tab index set in LoadData.
			selectedTab = (int) tab.Tag;

			// vp is null before OnCreateView has run.
			if (vp != null)
				vp.SetCurrentItem (selectedTab, false);
		}

		public void OnTabUnselected (ActionBar.Tab tab, FragmentTransaction ft) { }

		public class MyAdapter : PagerAdapter
		{
			CustomerDashboardTradeinInfoFragment parent;

			public MyAdapter (CustomerDashboardTradeinInfoFragment parent)
			{
				this.parent = parent;
			}

			public override int Count {
				get {
					// Must match the tab count computed in LoadData so tabs and pages line up.
					return Math.Min(3, (parent.tradeIns.Count + 1));
				}
			}

			public override bool IsViewFromObject (View view, Java.Lang.Object obj)
			{
				// InstantiateItem returns the page view itself as its key.
				return view == obj;
			}

			public override Java.Lang.Object InstantiateItem (ViewGroup container, int position)
			{
				return parent.AddView(position);
			}

			public override Java.Lang.ICharSequence GetPageTitleFormatted (int p0)
			{
				return base.GetPageTitleFormatted (p0);
			}

			public override void DestroyItem (ViewGroup container, int position, Java.Lang.Object obj)
			{
				container.RemoveView((View)obj);
			}
		}
	}
}
