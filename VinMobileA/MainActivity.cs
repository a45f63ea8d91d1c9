/*
 * Runs the app's main screen, a navigation drawer over one content area into which fragments are
 * added and removed. On creation it shows a splash fragment and reads the stored user, password
 * and server URL from the activity's private preferences. If the launch came from a notification,
 * it copies the notification extras into static fields. When online and without a session key, it
 * runs the version-requirement check, which either shows an update dialog or goes on to login;
 * otherwise it shows a dashboard at once. A drawer tap only records the row, and SelectMenuItem
 * runs once the drawer has closed and replaces every content fragment.
 */
using System;
using System.IO;
using XHUD;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Provider;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Widget.Extensions;
using Android.Locations;
using Android.Support.V4.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Util;

using LorleTro.Common;
using VinMobileA.Views.Dashboard;
using LorleTro.Models;
using LorleTro.Common.Model;
using LorleTro.Common.Model.Enums;

using VinMobileA.Code.Services;

namespace VinMobileA
{
	/// <summary>
	/// Portrait only; orientation changes are passed to OnConfigurationChanged instead of
	/// recreating the activity, so its fields keep their values.
	/// </summary>
	[Activity (Label = "VinConnect", ConfigurationChanges = (ConfigChanges.Orientation), Icon = "@drawable/ic_launcher", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
	public class MainActivity : Android.Support.V4.App.FragmentActivity
    {
		/// <summary>
		/// Delays navigation: a list click stores the row in MenuItem, and the fragment swap starts
		/// only after the drawer has fully closed.
		/// </summary>
		private class ActionBarToggle : Android.Support.V4.App.ActionBarDrawerToggle
		{
			MainActivity parent;
			/// <summary>
			/// Row waiting to be opened, where -1 means none; set by the drawer list click handler
			/// and reset here and in OnOptionsItemSelected.
			/// </summary>
			public int MenuItem = -1;

			public ActionBarToggle(MainActivity activity, DrawerLayout drawer , int icDrawer, int drawerOpen, int drawerClose) 
				: base (activity, drawer, icDrawer, drawerOpen, drawerClose) 
			{
				parent = activity;
			}

			public override void OnDrawerOpened (View p0)
			{
				base.OnDrawerOpened (p0);
			}

			public override void OnDrawerClosed (View p0)
			{
				base.OnDrawerClosed (p0);
				// A close by swipe or by tapping outside the drawer leaves MenuItem at -1, so
				// nothing is selected.
				if (MenuItem >= 0) 
				{	
					parent.SelectMenuItem (MenuItem);
				}
				// Cleared so that a later close with no click does not run the previous selection
				// again.
				MenuItem = -1;
			}
		}

		/// <summary>
		/// Expand listener for an action view: expanding shows the search popup and collapsing
		/// dismisses it, and returning true lets the expand or collapse go ahead.
		/// </summary>
		private class MyMenuExpander : Java.Lang.Object, IMenuItemOnActionExpandListener
		{
			MainActivity parent;

			public MyMenuExpander(MainActivity act) : base()
			{
				parent = act;
			}

			public bool OnMenuItemActionCollapse (IMenuItem item)
			{
				// Relies on searchPopup, which is built at the end of OnCreate.
				parent.searchPopup.Dismiss ();
				return true;
			}

			public bool OnMenuItemActionExpand (IMenuItem item)
			{
				parent.DoSearchUI ();
				return true;
			}
		}

		/// <summary>
		/// Filled from the launching intent's "id", "rid" and "rtid" extras; public and static, so
		/// they can be read without a reference to this activity.
		/// </summary>
		public static int NotificationId;
		public static long AutoLeadMessageId;
		public static NotificationType NotificationType;


		/// <summary>
		/// Set true in OnCreate, OnResume and OnStop, and false only in OnDestroy.
		/// </summary>
		public static bool IsRunning;

		/// <summary>
		/// Pixels per dp, read once in OnCreate; BuildNavigationMenu uses it to size the drawer's
		/// spacer header.
		/// </summary>
		private float screenDensity;
        
		/// <summary>
		/// True only while the first-run login dialog from ShowLoginFragment is open; HandleLogin
		/// uses it to choose between adding a dashboard and calling SelectMenuItem(0).
		/// </summary>
		private bool isInitialLogin;

		private DrawerLayout drawerLayout;
		private ActionBarToggle drawerToggle;
		private ScrollView scrollViewDrawer;
		private ListView lstDrawer;
		private PopupWindow searchPopup;
		private View layout;
		private IMenuItem searchMenuItem;
		private IMenuItem settingsMenuItem;
		private IMenuItem emailSupportMenuItem;
        private string currentVersionStr;
        /// <summary>
        /// Integer forms of the required and installed versions, filled by ConvertVersionText and
        /// compared in UpdateDeviceAndCheckForUpdate.
        /// </summary>
        private int requiredVersion;
        private int currentVersion;
        /// <summary>
        /// Set when the user taps OK to open the update location; OnResume then shows the update
        /// dialog once more and clears the flag.
        /// </summary>
        private bool pendingUpdate;


        private string username;
		private SplashFragment splashFragment;
        private ISharedPreferences pref;

        /// <summary>
        /// Drawer row last opened. Row 4 (change user) is never stored, and 11 is written when
        /// settings are opened.
        /// </summary>
        public static int CurrentSelectedMenuItem = 0;
		/// <summary>
		/// SelectMenuItem's switch and the ActionBar title both use positions in this array, so the
		/// order of entries must match the switch cases.
		/// </summary>
		private string[] menuItems = new string[] { "VinDash", "Customers", "Inventory", "Notifications", "Change User" };

		public MainActivity ()
		{
		}
			
		public override void OnConfigurationChanged (Android.Content.Res.Configuration newConfig)
		{
			base.OnConfigurationChanged (newConfig);
			// Since the activity is not recreated on rotation, the toggle has to be told about the
			// new configuration here.
			this.drawerToggle.OnConfigurationChanged (newConfig);
		}



		protected override void OnCreate(Bundle bundle)
		{
			// These run before base.OnCreate, so App and the HUD hold this activity before any
			// fragment code runs.
			IsRunning = true;
			App.Init (this);
			XHUD.HUD.MyActivity = this;
            
			base.OnCreate(bundle);
            
			Android.Util.DisplayMetrics displayMetrics = new Android.Util.DisplayMetrics ();
			this.WindowManager.DefaultDisplay.GetMetrics (displayMetrics);
			// For example, a density of 2.0 makes the 10 dp drawer header 20 px tall.
			this.screenDensity = displayMetrics.Density;

			//Show splash screen while loading
			this.splashFragment = new SplashFragment ();
			// The splash sits in content_layout until RemoveSplashScreen takes it out, after login
			// or when a dashboard is shown directly.
			FragmentTransaction trans = this.FragmentManager.BeginTransaction ();
			trans.Add (Resource.Id.content_layout, this.splashFragment, "Splash");
			// Commit only schedules the transaction, so it runs after SetContentView below has
			// created content_layout.
			trans.Commit ();

			ActionBar.Title = "VinDash";
			ActionBar.SetIcon (Resource.Drawable.header_logo);
			ActionBar.SetHomeButtonEnabled (true);
			// The second argument is the mask: of ShowHome, HomeAsUp, ShowTitle and ShowCustom,
			// only ShowTitle is turned on and the other three are cleared.
			ActionBar.SetDisplayOptions (ActionBarDisplayOptions.ShowTitle, ActionBarDisplayOptions.ShowHome | ActionBarDisplayOptions.HomeAsUp | ActionBarDisplayOptions.ShowTitle | ActionBarDisplayOptions.ShowCustom);
			
			this.SetContentView (Resource.Layout.drawerlayout);

			//Navigation Drawer Layout
			this.drawerLayout = this.FindViewById<DrawerLayout> (Resource.Id.drawer_layout);
			drawerLayout.SetDrawerShadow (Resource.Drawable.drawer_shadow, GravityCompat.Start);
			drawerToggle = new ActionBarToggle(this, drawerLayout, Resource.Drawable.header_logo, Resource.String.menu_open, Resource.String.menu_close);
			// Without this listener OnDrawerClosed never fires, and drawer taps would never open
			// anything.
			drawerLayout.SetDrawerListener (drawerToggle);

			this.scrollViewDrawer = this.FindViewById<ScrollView> (Resource.Id.scrollviewsidebar);
			this.lstDrawer = this.FindViewById <ListView> (Resource.Id.lstmenu);
            // Must come after lstDrawer, screenDensity and drawerToggle are set, because it uses
            // all three.
            BuildNavigationMenu();
            // The same private store holds the credentials and the version-check keys read by
            // UpdateDeviceAndCheckForUpdate and OnResume.
            this.pref = this.GetPreferences(FileCreationMode.Private);
            this.username = pref.GetString("CurrentUser", String.Empty);
			Global.CurrentUserPassword = pref.GetString("CurrentPassword", String.Empty);
			Global.BaseUrl = pref.GetString("ServerEnv", "https://wsvc.dealer-services.example/");

            // Only a non-empty "id" extra marks a launch from a notification; otherwise the static
            // values from an earlier launch are left as they were.
            string strNotificationId = this.Intent.GetStringExtra("id");
			if (!String.IsNullOrEmpty(strNotificationId))
			{
                NotificationId = 0;
                // TryParse leaves NotificationId at 0 if the text is not a number.
                int.TryParse(strNotificationId, out NotificationId);

				//Only Auto lead message notifications
				string strAutoLeadMessageId = Intent.GetStringExtra ("rid");
				AutoLeadMessageId = 0;
				// A missing or malformed "rid" leaves 0.
				long.TryParse (strAutoLeadMessageId, out AutoLeadMessageId);

				string strNotificationType = Intent.GetStringExtra ("rtid");
				int notificationType = 0;
				int.TryParse (strNotificationType, out notificationType);
				// The int is cast with no range check; a missing "rtid" gives the enum value 0.
				NotificationType = (NotificationType)notificationType;
			}

			//Check if internet connection exists
			bool isConnectionActive = Reachability.GetConnectionStatus(ignoreWifiNotAssociated: true);
			// When offline, neither the update check nor a dashboard starts, so the splash stays;
			// the search popup below is still built.
			if (isConnectionActive)
			{
				// An empty Global.Key means no session yet, so the update check runs and leads on
				// to login; with a key, the existing session is used and a dashboard is shown.
				if (String.IsNullOrEmpty(Global.Key))
				{
					UpdateDeviceAndCheckForUpdate();
				}
				else
				{
					RemoveSplashScreen ();
					CurrentSelectedMenuItem = 0;
					FragmentTransaction trans2 = this.FragmentManager.BeginTransaction ();
				    // The user's role picks the dashboard; looking up the tag first avoids adding
				    // a second copy if one is already in the fragment manager.
				    if (Global.IsILMOnlyManagerOrAdmin)
				    {
				        DashboardDealerFragment newDashboard = (DashboardDealerFragment)this.FragmentManager.FindFragmentByTag("DashboardDealerFragment");
				        if (newDashboard == null)
				        {
				            newDashboard = new DashboardDealerFragment();
				            trans2.Add(Resource.Id.content_layout, newDashboard, "DashboardDealerFragment");
				            // CommitAllowingStateLoss lets the commit go through even if the
				            // activity state has already been saved.
				            trans2.CommitAllowingStateLoss();
				        }
				    }
				    else
				    {
				        // The lookup tag must match the tag used in Add below, or a second
				        // dashboard would be added.
				        DashboardSalesPersonFragment newDashboard = (DashboardSalesPersonFragment)this.FragmentManager.FindFragmentByTag("DashboardSalesFragment");
				        if (newDashboard == null)
				        {
				            newDashboard = new DashboardSalesPersonFragment();
				            trans2.Add(Resource.Id.content_layout, newDashboard, "DashboardSalesFragment");
				            trans2.CommitAllowingStateLoss();
				        }
				    }
                }

            } // End if

			//Search popup
			LinearLayout viewgroup = FindViewById<LinearLayout>(Resource.Id.popup);
			LayoutInflater layoutInflater = (LayoutInflater) GetSystemService (Context.LayoutInflaterService);
			layout  = layoutInflater.Inflate (Resource.Layout.popupsearch, viewgroup);
            // Popup is as wide as the display, 480 dp tall, and focusable (third argument true).
            searchPopup = new PopupWindow(layout, Utils.DisplayWidth(), (int)Utils.ConvertDpToPixels(480), true);

            // test for oauth pending images
		    if (!string.IsNullOrWhiteSpace(Global.Key))
		    {
		        // Pending photo uploads resume only when a session key already exists;
		        // Authenticate does the same after a successful login.
		        PhotoUploadService.ResumeSession(this);
		    }
		}

        /// <summary>
        /// async void, so callers cannot await it; every exception is caught below and shown as an
        /// alert, and the flow stops there without login.
        /// </summary>
        private async void UpdateDeviceAndCheckForUpdate()
        {
            try
            {
                // A null result skips the version comparison and goes straight to DoLogin.
                MobileAppRequirements mobileRequirements = await LorleTro.Models.MobileApplication.GetRequirements(2);

                if (mobileRequirements != null)
                {
                    ISharedPreferencesEditor editor = pref.Edit();

                    // get last stored required version
                    string currentRequiredVersion = pref.GetString("RequiredVersion", String.Empty);

                    // This all assume there will be a continuous roll out of mobile updates, and we won't leap frog. (UAT -> Live or Beta)
                    DateTime? initialRequiredVersionNotice;
                    DateTime? lastRequiredVersionReminder;

                    // A new required version restarts the grace period: the notice date becomes
                    // now and the last reminder is cleared. For example, if the requirement moves
                    // from one version to the next on day 0, the grace period counts from day 0.
                    if (currentRequiredVersion != mobileRequirements.RequiredApplicationVersion)
                    {
                        initialRequiredVersionNotice = DateTime.Now;
                        editor.PutString("RequiredVersion", mobileRequirements.RequiredApplicationVersion);
                        editor.PutString("RequiredVersionInitialNoticeDate", initialRequiredVersionNotice.ToString());
                        // Putting null for a key removes it, so a new requirement starts with no
                        // reminder recorded.
                        editor.PutString("RequiredVersionLastRemindDate", null);
                        lastRequiredVersionReminder = null;
                    }
                    else
                    {
                        string strInitialRequiredVersionNotice = pref.GetString("RequiredVersionInitialNoticeDate", null);
                        // Parsed with the current culture, matching the DateTime.ToString() text
                        // written when the dates were stored.
                        initialRequiredVersionNotice = strInitialRequiredVersionNotice == null ? (DateTime?)null : DateTime.Parse(strInitialRequiredVersionNotice);

                        string strLastRequiredVersionReminder = pref.GetString("RequiredVersionLastRemindDate", null);
                        lastRequiredVersionReminder = strLastRequiredVersionReminder == null ? (DateTime?)null : DateTime.Parse(strLastRequiredVersionReminder);
                    }

                    editor.PutString("ApplicationUpdateLocation", mobileRequirements.ApplicationUpdateLocation);
                    editor.PutInt("ApplicationUpdateMaxDelayDays", mobileRequirements.ApplicationUpdateMaxDelayDays);
                    // Commit writes synchronously, so the read just below sees the required
                    // version stored above.
                    editor.Commit();


                    currentVersionStr = this.PackageManager.GetPackageInfo(PackageName, 0).VersionName;

                    currentRequiredVersion = pref.GetString("RequiredVersion", String.Empty);
                    if (currentRequiredVersion != null)
                    {
                        // Fills both integers by reference from the installed and required version
                        // strings.
                        LorleTro.Common.Utils.ConvertVersionText(currentVersionStr, currentRequiredVersion, ref currentVersion, ref requiredVersion);
                    }
                    else
                    {
                        //'current' is something like '1.0.1', so get rid of the periods, thus we'll have a basic integer comparison
                        currentVersion = int.Parse(currentVersionStr.Replace(".", String.Empty));
                    }

                    // Only a required version strictly higher than the installed one leads to
                    // update handling; an equal or lower one goes to login.
                    if (requiredVersion > currentVersion)
                    {
                        HandleAppUpdate(mobileRequirements.ApplicationUpdateLocation, mobileRequirements.ApplicationUpdateMaxDelayDays, initialRequiredVersionNotice, lastRequiredVersionReminder);
                    }
                    else
                    {
                        DoLogin();
                    }
                }
                else
                {
                    DoLogin();
                }
            }
            catch (Exception ex)
            {
                Utils.DisplayAlertDialog("Error", ex.Message);
            }
        }

        void HandleAppUpdate (string updateLocation, int maxDelayDays, DateTime? initialRequiredVersionNotice, DateTime? lastRequiredVersionReminder = null)
        {
            // Show the dialog with a reminder when no reminder has been recorded and maxDelayDays
            // > 0, or when the last reminder is at least a day old and now is still inside the
            // grace period. Example: notice on day 0, maxDelayDays 7, reminded on day 2. On day
            // 2.5 neither part holds, so login goes ahead; on day 3 the first part holds, so the
            // reminder dialog shows.
            if (
                (maxDelayDays >= 0 && updateLocation != null && lastRequiredVersionReminder.HasValue && lastRequiredVersionReminder.Value.AddDays(1) <= DateTime.Now && DateTime.Now < initialRequiredVersionNotice.Value.AddDays(maxDelayDays))
                || 
                (!lastRequiredVersionReminder.HasValue && maxDelayDays > 0)
            )
            {
                ShowUpdateDialog (true, updateLocation);
            }
            else
            {
                // if they haven't updated in maxDelayDays, show a message (w/o reminder button) that they can't use the app anymore
                if (maxDelayDays >= 0 && updateLocation != null && DateTime.Now >= initialRequiredVersionNotice.Value.AddDays(maxDelayDays)) 
                {
                    ShowUpdateDialog (false, updateLocation);
                }
                else
                {
                    DoLogin();
                }
            }
        }

        void DoLogin()
        {
            // Silent login needs both the stored username and the password; if either is missing
            // the login dialog is shown.
            if (!String.IsNullOrEmpty(this.username) && !String.IsNullOrEmpty (Global.CurrentUserPassword))
            {
                Authenticate();
            }
            else
            {
                ShowLoginFragment();
            }
        }

        private void ShowLoginFragment()
        {
            // Tells HandleLogin that a successful login should add a dashboard instead of going
            // through SelectMenuItem.
            isInitialLogin = true;

            FragmentTransaction trans = this.FragmentManager.BeginTransaction();
            LoginFragment login = new LoginFragment();
            // Cannot be cancelled, so the user has to log in before going on.
            login.IsCancelable = false;
            // HandleLogin acts only on the result "OK".
            login.ValueChanged += (sender, result) => HandleLogin(login, result);
            login.ShowsDialog = true;
            login.Show(trans, "change_user");
        }

        async void Authenticate()
        {
            try
            {
                XHUD.HUD.Show("Authenticating...", -1, MaskType.None);

                bool success = await Login.Authenticate(this.username, Global.CurrentUserPassword, App.GetDevice());

                // The HUD is dismissed on success, on failure and in the catch block.
                XHUD.HUD.Dismiss();
                if (success)
                {
                    // test for oauth pending images
                    PhotoUploadService.ResumeSession(this);

                    FragmentTransaction trans = this.FragmentManager.BeginTransaction();
                    trans.Add(Resource.Id.content_layout, Utils.CreateVinDash());
                    trans.CommitAllowingStateLoss();

                    RemoveSplashScreen();
                }
                else
                {
                    Utils.DisplayGlobalErrorMessage();
                    // Only the in-memory password is cleared, so the DoLogin call below shows the
                    // login dialog instead of trying the same password again.
                    Global.CurrentUserPassword = string.Empty;
                    DoLogin();
                }
            }
            catch (Exception ex)
            {
                XHUD.HUD.Dismiss();
                Utils.DisplayAlertDialog("Error", ex.Message);
            }
        }

        /// <summary>
        /// With a reminder: OK opens the update location, and Remind Me Later records now as the
        /// last reminder and goes on to login. Without it there is only OK. The dialog cannot be
        /// cancelled, so Back does not close it.
        /// </summary>
        void ShowUpdateDialog(bool allowReminder, string updateLocation)
        {
            AlertDialog.Builder dialog = new AlertDialog.Builder(this);

            dialog.SetTitle("Update Required").SetMessage("There is a new version of VinMobile available. Please upgrade.");
            if (allowReminder)
            {
                dialog.SetPositiveButton("OK", (sender, args) => { 
                    StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(updateLocation)));
                    // On return to the activity, OnResume sees this flag and shows the dialog
                    // again.
                    pendingUpdate = true;
                });
                dialog.SetNegativeButton("Remind Me Later", (sender, args) => 
                {
                    ISharedPreferences prefs = GetPreferences(FileCreationMode.Private);
                    ISharedPreferencesEditor editor = prefs.Edit();
                    // HandleAppUpdate reads this date and waits one day before it shows the
                    // reminder dialog again.
                    editor.PutString("RequiredVersionLastRemindDate", DateTime.Now.ToString());
                    editor.Commit();

                    DoLogin();
                });
            }
            else
            {
                dialog.SetNeutralButton("OK", (sender, args) => { 
                    StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(updateLocation)));
                    pendingUpdate = true;
                });
            }
            dialog.SetCancelable(false);
            var alert = dialog.Create();
            alert.Show();
        }

        void BuildNavigationMenu()
		{
			TextView h=new TextView(this);
			h.SetHeight((int)(10 * this.screenDensity));
			// The spacer header takes list position 0, so every menu row is one position after its
			// index in menuItems.
			this.lstDrawer.AddHeaderView(h);

			this.lstDrawer.Adapter = new SidebarAdapter (this, Resource.Layout.sidemenuitem, menuItems);
			this.lstDrawer.ItemClick += (sender, e) =>
			{
                // Example: tapping "Inventory" gives position 3, so MenuItem becomes 2.
                drawerToggle.MenuItem = e.Position - 1;
				// The checked state uses the raw list position, header included.
				lstDrawer.SetItemChecked (e.Position, true);
				drawerLayout.CloseDrawer (scrollViewDrawer);
			};
		}

		void SelectMenuItem(int row)
		{
			// When offline the selection is dropped with no message.
			bool isConnectionActive = Reachability.GetConnectionStatus(ignoreWifiNotAssociated: true);
			if (!isConnectionActive)
			{
				return;
			}

			// Without a session the update check and login run again instead of navigation.
			if (String.IsNullOrEmpty(Global.Key))
			{
                UpdateDeviceAndCheckForUpdate();
				return;
			}

			// Row 4 opens a dialog over the current screen, so the title and the stored selection
			// stay as they are.
			if (row != 4)
			{
				CurrentSelectedMenuItem = row;
				ActionBar.Title = this.menuItems [row];
			}

			Fragment newFragment = new Fragment ();
			switch (row) 
			{
				case 0 :
					newFragment = Utils.CreateVinDash ();
					break;
				case 1:
					ActionBar.NavigationMode = ActionBarNavigationMode.Standard;
					AddCustomerFragment addCustomer = new AddCustomerFragment ();
					newFragment = addCustomer;
					break;
				case 2:
					ActionBar.NavigationMode = ActionBarNavigationMode.Standard;
					InventoryMainFragment invMain = new InventoryMainFragment();
					newFragment = invMain;
					break;
				case 3:
					ActionBar.NavigationMode = ActionBarNavigationMode.Standard;
					NotificationsMainFragment notificationsOnlyMain = new NotificationsMainFragment ();
					newFragment = notificationsOnlyMain;
					break;
				case 4:
					ActionBar.NavigationMode = ActionBarNavigationMode.Standard;
					LoginFragment login = new LoginFragment ();
					newFragment = login;
					break;
			}

			if (newFragment != null) 
			{
				if (row == 4) 
				{
					// Change user is shown as a cancelable dialog over the current content, and
					// the content fragments are not cleared.
					FragmentTransaction trans = this.FragmentManager.BeginTransaction ();
					((LoginFragment)newFragment).IsCancelable = true;
					((LoginFragment)newFragment).Show (trans, "change_user");
					((LoginFragment)newFragment).ValueChanged += (sender2, result) => HandleLogin ((LoginFragment) newFragment, result);
				} 
				else
				{
					//Clean up backstack
				    var fm = this.FragmentManager;

				    // Set only while the back stack and content fragments are being removed, and
				    // cleared before the new fragment is added.
				    App.BackStackClearInProgress = true;	// flag for fragments

                    // Pops every back-stack entry; ExecutePendingTransactions makes it happen now,
                    // so the loop below sees the result.
                    fm.PopBackStack(null, PopBackStackFlags.Inclusive);
				    fm.ExecutePendingTransactions();

                    Fragment fragment;
				    // Also removes fragments that were never on the back stack, such as the splash
				    // and the root dashboard. Each removal runs at once, so the next lookup finds
				    // the next fragment or null.
				    while ((fragment = fm.FindFragmentById(Resource.Id.content_layout)) != null)
				    {
				        fm.BeginTransaction().Remove(fragment).Commit();
				        fm.ExecutePendingTransactions();
				    }

				    App.BackStackClearInProgress = false;	// flag for fragments
                    
                    FragmentTransaction trans = this.FragmentManager.BeginTransaction ();
					trans.SetCustomAnimations (Android.Resource.Animator.FadeIn, Android.Resource.Animator.FadeOut);
					trans.Add (Resource.Id.content_layout, newFragment);
					trans.Commit ();
				}
			}
		}

		public override bool OnCreateOptionsMenu (IMenu menu)
		{
			
			MenuInflater inflater = MenuInflater;
			inflater.Inflate (Resource.Menu.mainmenu, menu);
			// These items are kept in fields so ShowHideSearchMenu can change their visibility
			// later.
			this.searchMenuItem = menu.FindItem (Resource.Id.menu_search);
			this.settingsMenuItem = menu.FindItem(Resource.Id.menu_settings);
			this.emailSupportMenuItem = menu.FindItem (Resource.Id.menu_email_support);
			
			// When the flag is off, the settings and email items are hidden along with search.
			if (!App.ShowSearchActionMenu) {
				searchMenuItem.SetVisible (false);
				settingsMenuItem.SetVisible(false);
				emailSupportMenuItem.SetVisible (false);
			}
            

			return true;
		}

		public void ShowHideSearchMenu (bool show)
		{
			// Kept in App so that OnCreateOptionsMenu and OnPrepareOptionsMenu follow it after the
			// menu is invalidated.
			App.ShowSearchActionMenu = show;
			if (searchMenuItem != null)
			{
				 searchMenuItem.SetVisible (show);
			}
			if (emailSupportMenuItem != null)
			{
				emailSupportMenuItem.SetVisible (show);
			}
			if (show)
			{
				ActionBar.NavigationMode = ActionBarNavigationMode.Standard;
			}
			// Hiding search also locks the drawer closed; showing it unlocks the drawer.
			drawerLayout.SetDrawerLockMode (show ? DrawerLayout.LockModeUnlocked : DrawerLayout.LockModeLockedClosed);
			App.RootActivity.InvalidateOptionsMenu ();
		}

		public override bool OnPrepareOptionsMenu (IMenu menu)
		{
			base.OnPrepareOptionsMenu (menu);
			IMenuItem searchActionMenuItem = menu.FindItem (Resource.Id.menu_search);
			if (searchActionMenuItem != null) {
				// Only the search item is refreshed here; the settings and email items keep
				// whatever visibility was set elsewhere.
				searchActionMenuItem.SetVisible (App.ShowSearchActionMenu);
			}

			return true;
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			// The toggle handles the home button by opening or closing the drawer.
			if (drawerToggle.OnOptionsItemSelected (item))
			{
				return true;
			}

			// The network and session checks apply only to these four items; when either fails,
			// the item counts as handled and nothing opens.
			if (item.ItemId == Resource.Id.menu_search || item.ItemId == Resource.Id.menu_settings || item.ItemId == Resource.Id.menu_settings_bk || item.ItemId == Resource.Id.menu_email_support)
			{
				bool isConnectionActive = Reachability.GetConnectionStatus(ignoreWifiNotAssociated: true);
				if (!isConnectionActive)
				{
					return true;
				}

				if (String.IsNullOrEmpty(Global.Key))
				{
				    UpdateDeviceAndCheckForUpdate();
				    return true;
				}
			}

			if (item.ItemId == Resource.Id.menu_search)
			{
				if (this.drawerLayout.IsDrawerOpen(this.scrollViewDrawer))
				{
					this.drawerLayout.CloseDrawer(this.scrollViewDrawer);
				}

				// Search is hidden and the drawer is locked while SearchFragment is on screen.
				ShowHideSearchMenu (false);
				SearchFragment searchFragment = new SearchFragment ();
				Utils.PushFragment (this.FragmentManager, searchFragment, true);
				return true;
			}
			if (item.ItemId == Resource.Id.menu_settings)
			{
				// 11 is outside the drawer's rows 0 to 4, so it marks settings.
				CurrentSelectedMenuItem = 11;
				VinMobileA.Views.SettingsMain settingsMain = new VinMobileA.Views.SettingsMain();
				Utils.PushFragment(this.FragmentManager, settingsMain, true);
				return true;
			}
			if (item.ItemId == Resource.Id.menu_email_support)
			{
				var email = new Intent(Android.Content.Intent.ActionSend);
				email.PutExtra(Android.Content.Intent.ExtraEmail, new string[] { Global.HelpSupportEmail });
				email.PutExtra(Android.Content.Intent.ExtraSubject, "VinConnect Support");
				// The message/rfc822 type limits the chooser to apps that can send email.
				email.SetType("message/rfc822");
				this.StartActivity(email);
			}

			//If back using b-key (from phone) enable drawer layout (hamburger icon)
			drawerToggle.MenuItem = -1;
			return base.OnOptionsItemSelected (item);
		}

		protected override void OnPostCreate(Bundle savedInstanceState)
		{
			base.OnPostCreate(savedInstanceState);
		}

		public override void OnBackPressed ()
		{
			// Pops one back-stack entry; when nothing can be popped the activity finishes.
			if (!this.FragmentManager.PopBackStackImmediate())
			{
				this.Finish();
			}
		}

		void HandleLogin (LoginFragment login, string result)
		{
			// The splash is removed whatever the result, before the result is checked.
			RemoveSplashScreen ();
			if (result == "OK")
			{
				login.Dismiss ();
				if (isInitialLogin)
				{
					isInitialLogin = false;
					FragmentTransaction trans = this.FragmentManager.BeginTransaction ();
					trans.Add (Resource.Id.content_layout, Utils.CreateVinDash ());
					trans.Commit ();
				}
				else
				{
					// After a change of user, SelectMenuItem(0) clears all content and shows
					// VinDash.
					this.SelectMenuItem(0);						
				}
			}
		}

		private void RemoveSplashScreen()
		{
			//Remove Splash
			if (this.splashFragment != null)
			{
				FragmentTransaction trans = this.FragmentManager.BeginTransaction ();
				trans.Remove (this.splashFragment);
				trans.CommitAllowingStateLoss ();
			}
		}

		private void DoSearchUI ()
		{
			Point displaySize = new Point ();
			displaySize.X = 0;
			displaySize.Y = (int)Utils.ConvertDpToPixels(80);
			// Shows the popup 80 dp from the top of the screen, with gravity 0.
			searchPopup.ShowAtLocation (layout, 0, 0, displaySize.Y);
		}

		protected override void OnStop()
		{
			IsRunning = true;
			base.OnStop();
		}

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnResume()
        {
            IsRunning = true;
            base.OnResume();

            // Shows the dialog again when the user comes back from the update location. A reminder
            // is offered only while inside the grace period. Example: notice on day 0 and 7 delay
            // days; coming back on day 5 allows a reminder, and on day 8 the dialog is the one
            // without it.
            if (pendingUpdate)
            {
                var updateLocation = pref.GetString("ApplicationUpdateLocation", String.Empty);
                // If no delay was stored the value is -1, which puts the end of the grace period a
                // day before the notice date, so no reminder is offered.
                var delayDays = pref.GetInt("ApplicationUpdateMaxDelayDays", -1);

                string strLastRequiredVersionReminder = pref.GetString("RequiredVersionInitialNoticeDate", null);
                var initialRequiredVersionNotice = strLastRequiredVersionReminder == null ? (DateTime?)null : DateTime.Parse(strLastRequiredVersionReminder);

                bool allowReminder = DateTime.Now < initialRequiredVersionNotice.Value.AddDays(delayDays);

                ShowUpdateDialog(allowReminder, updateLocation);
                pendingUpdate = false;
            }
        }

		protected override void OnDestroy()
		{
			// The only place that sets IsRunning to false.
			IsRunning = false;
			base.OnDestroy();
		}
    }

	//Universal Changes to all spinner headers across the app.
	public class CustomHeaderAdapter<T> : ArrayAdapter<T> {

		private bool useCustomHeader = false;


		public CustomHeaderAdapter (Context c, int layout, bool _useCustomHeader) : base(c, layout)
		{
			this.useCustomHeader = _useCustomHeader;
		}

		public CustomHeaderAdapter (Context c, int layout) : base(c, layout)
		{
			this.useCustomHeader = false;
		}
		/// <summary>
		/// Every row gets a light grey background and black text; the layout given to the
		/// constructor must contain a TextView with the id Text1.
		/// </summary>
		public override View GetView (int position, View convertView, ViewGroup parent)
		{
				
			View v = base.GetView(position, convertView, parent);
			v.SetBackgroundColor (Color.Rgb (239, 239, 244));
			TextView spinnerText = v.FindViewById<TextView> (Android.Resource.Id.Text1);
			spinnerText.SetTextColor(Color.Black);
			
			return v;
			
		}
	}

}
