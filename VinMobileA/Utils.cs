/*
 * Static helpers for the Android screens: touch feedback for image buttons, dp and pixel
 * conversion, fragment navigation into content_layout, action bar setup, popups, the keyboard,
 * toasts and dialogs, routing of push notifications, rounding times to quarter hours, MD5 hex
 * hashing and placing phone calls. Nearly every helper reaches the screen through
 * App.RootActivity, and Global flags decide whether calls are tracked and whether a REST failure
 * leads to login or an error alert. The second HandleTouch overload keeps its drag-out state in
 * two static fields, so every button using it shares that state. RestFailureCheck shows a login
 * dialog whose "OK" result makes HandleLogin clear the back stack and install the dashboard from
 * CreateVinDash.
 */
using System;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Text;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;

using XHUD;

using Com.Elnonix;

using LorleTro.Common;
using LorleTro.Common.Model;
using LorleTro.Common.Model.Enums;

using LorleTro.Models;
using LorleTro.Models.DashboardObjects;

using VinMobileA.Views;
using VinMobileA.Views.Dashboard;

namespace VinMobileA
{
	class Utils
	{
		/// <summary>
		/// Cleared on each Down and set when the finger moves outside the pressed view, so the
		/// following Up skips the callback; all views using the per-event HandleTouch share it.
		/// </summary>
		static bool cancelButtonTouch;
		/// <summary>
		/// Bounds of the pressed view in its own coordinates, taken on Down; MotionEvent GetX and
		/// GetY are view-relative, so they can be tested against it directly.
		/// </summary>
		static System.Drawing.RectangleF rect;
		/// <summary>
		/// No byte order mark, and invalid input is replaced instead of throwing, so
		/// GetHashForString hashes only the text's own UTF-8 bytes.
		/// </summary>
		private static readonly UTF8Encoding encoding = new UTF8Encoding(false, false);
		private static readonly MD5 md5Provider = MD5.Create();

		public Utils()
		{
		}


		/// <summary>
		/// Attaches a handler that reads the button's tag on every event: Down tints it with a
		/// translucent gray filter, Up clears the tint and reports the tag, Cancel only clears it.
		/// int.Parse throws if the tag is missing or not numeric. Dragging off the button is not
		/// tracked here, unlike the other overload.
		/// </summary>
		public static void HandleTouch(View v, int id, Action<int> callback)
		{
			ImageView btn = v.FindViewById<ImageView>(id);
			btn.Touch += (sender, e) =>
			{
				// A tag of "3" makes the Up event call callback(3).
				int ibutton = int.Parse(btn.Tag.ToString());
				if (ibutton < 0)
				{
					// buttons with negative tags are not to be handled here
					return;
				}
				if (e.Event.Action == MotionEventActions.Down)
				{
					btn.SetColorFilter(Color.Argb(150, 155, 155, 155));
				}
				else if (e.Event.Action == MotionEventActions.Up)
				{
					btn.ClearColorFilter();
					callback(ibutton);
				}
				else if (e.Event.Action == MotionEventActions.Cancel)
				{
					btn.ClearColorFilter();
				}
			};
		}

		/// <summary>
		/// Meant to be called from a Touch handler for each event. Down resets the shared cancel
		/// flag and records the view bounds, Move outside the bounds clears the tint and cancels,
		/// and Up fires the callback only if no cancel happened. A null tag reports 0.
		/// </summary>
		public static void HandleTouch(ImageView v, View.TouchEventArgs e, Action<int> callback)
		{
			if (e.Event.Action == MotionEventActions.Down)
			{
				cancelButtonTouch = false;
				rect = new System.Drawing.RectangleF(0, 0, v.Width, v.Height);
				v.SetColorFilter(Color.Argb(150, 155, 155, 155));
			}
			else if (e.Event.Action == MotionEventActions.Up)
			{
				if (cancelButtonTouch)
				{
					return;
				}
				v.ClearColorFilter();
				int ibutton = 0;
				if (v.Tag != null)
				{
					ibutton = int.Parse(v.Tag.ToString());
				}
				callback(ibutton);
			}
			else if (e.Event.Action == MotionEventActions.Cancel)
			{
				v.ClearColorFilter();
			}
			else if (e.Event.Action == MotionEventActions.Move)
			{
				// For a 100x40 view, moving to x=120 cancels the press; moving back inside does
				// not re-arm it, because only Down resets the flag.
				if (!rect.Contains(e.Event.GetX(), e.Event.GetY()))
				{
					v.ClearColorFilter();
					cancelButtonTouch = true;
				}
			}
		}

		/// <summary>
		/// MD5 of the UTF-8 bytes written as lowercase hex: 16 hash bytes give 32 characters, and
		/// "x2" pads, so byte 0x0a becomes "0a".
		/// </summary>
		public static string GetHashForString(string data)
		{
			byte[] dataBytes = encoding.GetBytes(data);
			byte[] hash = md5Provider.ComputeHash(dataBytes);
			StringBuilder builder = new StringBuilder();

			for (int i = 0; i < hash.Length; ++i)
			{
				builder.Append(hash[i].ToString("x2"));
			}

			dataBytes = null;
			hash = null;
			return builder.ToString();
		}

		/// <summary>
		/// Lead id of the customer whose call MakeCall last reported as placed; it is written only
		/// by CallPhone.
		/// </summary>
		static int AutoLeadId = -1;

		/// <summary>
		/// Only an empty string stops the call; the progress dialog stays up while MakeCall runs.
		/// As async void, it returns to the caller at the first await.
		/// </summary>
		public async static void CallPhone(Customer customer, Customer.PhoneNumberType type)
		{
			string selectedPhoneNumber;
			selectedPhoneNumber = customer.GetPhoneNumber(type);
			if (selectedPhoneNumber == string.Empty) { return; }
			ProgressDialog barProgressDialog;
			barProgressDialog = ProgressDialog.Show(App.RootActivity, null, "Making Call...");
			// MakeCall returns true on every path, so AutoLeadId is updated whenever the call
			// completes without throwing.
			if (await MakeCall(customer, type))
			{
				AutoLeadId = customer.AutoLeadId;
			}
			barProgressDialog.Dismiss();
		}

		public static int ConvertPixelsToDp(float pixelValue)
		{
			// Truncates toward zero: 101 px at density 2.0 gives 50 dp. ConvertDpToPixels does not
			// round, so 16 dp at 1.5 gives 24.0 px.
			int dp = (int)((pixelValue) / App.RootActivity.Resources.DisplayMetrics.Density);
			return dp;
		}

		public static float ConvertDpToPixels(float dp)
		{
			float px = dp * App.RootActivity.Resources.DisplayMetrics.Density;
			return px;
		}

		public static int DisplayWidth()
		{
			return App.RootActivity.Resources.DisplayMetrics.WidthPixels;
		}

		public static int DisplayHeight()
		{
			return App.RootActivity.Resources.DisplayMetrics.HeightPixels;
		}

		//ids: list of subviews use to view the data
		//getData: function to return the array of strings to set in the respective views
		public async static void ViewBinder(View v, int[] ids, Func<Task<string[]>> getData)
		{
			// Values are matched to ids by index, and extra values are ignored. A null array
			// leaves the views as they are. Any exception, such as a missing view, fewer values
			// than ids, or a failing getData, is swallowed, and views already set keep their new
			// text.
			try
			{

				string[] values = await getData();

				if (values != null)
				{
					for (int iView = 0; iView < ids.Length; iView++)
					{
						TextView tv = v.FindViewById<TextView>(ids[iView]);
						tv.Text = values[iView];
					}
				}
			}
			catch
			{ }
		}

		/// <summary>
		/// With tracking enabled the customer's Call runs first, and a non-null result counts as
		/// placed. A null result falls back to launching ActionCall on a tel: URI, which is also
		/// the only path when tracking is off.
		/// </summary>
		static async Task<bool> MakeCall(Customer customer, Customer.PhoneNumberType type)
		{
			if (Global.CallTrackingEnabled)
			{
				CallTrackingResult.CallTrackingData rtn = await customer.Call(type);
				if (rtn != null)
				{
					return true;
				}
				Android.Net.Uri uri = Android.Net.Uri.Parse("tel:" + customer.GetPhoneNumber(type));
				var intent = new Intent(Android.Content.Intent.ActionCall, uri);
				App.RootActivity.StartActivity(intent);
			}
			else
			{
				Android.Net.Uri uri = Android.Net.Uri.Parse("tel:" + customer.GetPhoneNumber(type));
				var intent = new Intent(Android.Content.Intent.ActionCall, uri);
				App.RootActivity.StartActivity(intent);
			}
			return true;
		}

		public static string FormatPhone(string phone)
		{
			return LorleTro.Common.Utils.FormatPhone(phone);
		}

		public static string CreateEmailReplyHeader(string from, DateTime messageDate)
		{
			// The date is formatted with DateTime.ToString, so the text follows the current
			// culture.
			string txt = string.Format("<BR/>On {0}, {1} wrote:<br/>", messageDate.ToString(), from);
			return txt;
		}

		public static void SendEmail(
			FragmentManager fragmentManager,
			int globalCustomerId,
			int autoLeadId,
			long taskId,
			int dealerILMTemplateId,
			string recipientName,
			string emailAddress,
			string subject = "",
			string body = "")
		{
			// A null or empty address does nothing. Otherwise the email screen is pushed onto
			// content_layout with a back-stack entry.
			if (string.IsNullOrEmpty(emailAddress))
			{
				return;
			}
			var f = new EmailFragment(globalCustomerId, autoLeadId, taskId, dealerILMTemplateId, emailAddress, recipientName, subject, body);
			PushFragment(fragmentManager, f);
		}

		/// <summary>
		/// Replaces any container without adding a back-stack entry, so Back does not return to the
		/// replaced fragment.
		/// </summary>
		public static void PushFragment(int viewId, FragmentManager fm, Fragment f)
		{
			var trans = fm.BeginTransaction();
			trans.SetCustomAnimations(Resource.Animation.fragment_slide_right_enter, Resource.Animation.fragment_slide_left_exit);
			trans.Replace(viewId, f);
			trans.Commit();
		}

		/// <summary>
		/// Always replaces content_layout. Pass addToBackStack false when Back should not
		/// return to the current screen.
		/// </summary>
		public static void PushFragment(FragmentManager fm, Fragment f, bool addToBackStack = true, bool popCurrent = false)
		{
			// Popping first makes the new fragment take the place of the current back-stack entry
			// rather than stacking on top of it.
			if (popCurrent) fm.PopBackStack();
			var trans = fm.BeginTransaction();
			trans.SetCustomAnimations(Resource.Animation.fragment_slide_right_enter, Resource.Animation.fragment_slide_left_exit);
			trans.Replace(Resource.Id.content_layout, f);
			if (addToBackStack)
			{
				trans.AddToBackStack(null);
			}
			trans.Commit();
		}

		/// <summary>
		/// Pops the top back-stack entry and also removes f in its own transaction. That
		/// transaction is created before the pop but committed after it.
		/// </summary>
		public static void PopFragment(Fragment f)
		{
			var transaction = f.FragmentManager.BeginTransaction();
			var fm = f.FragmentManager;
			fm.PopBackStack();
			transaction.Remove(f);
			transaction.Commit();
		}

		public static View SetupActionBarCancelDone(LayoutInflater inflater, ViewGroup container, string cancelText = null, string doneText = null)
		{
			// Null texts keep the titles from the layout.
			var v = inflater.Inflate(Resource.Layout.ActionBarCancelDone, container, false);
			if (cancelText != null)
			{
				var tvCancel = v.FindViewById<TextView>(Resource.Id.leftButtonTitle);
				tvCancel.Text = cancelText;
			}
			if (doneText != null)
			{
				var tvDone = v.FindViewById<TextView>(Resource.Id.rightButtonTitle);
				tvDone.Text = doneText;
			}
			// The second argument is the mask: inside it only ShowCustom is turned on, so the home
			// icon, up arrow and title are hidden and the inflated bar fills the width.
			App.RootActivity.ActionBar.SetDisplayOptions(ActionBarDisplayOptions.ShowCustom, ActionBarDisplayOptions.ShowHome | ActionBarDisplayOptions.HomeAsUp | ActionBarDisplayOptions.ShowTitle | ActionBarDisplayOptions.ShowCustom);
			App.RootActivity.ActionBar.SetCustomView(v, new ActionBar.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
			return v;
		}

		public static void MakeActionBarDoneActive(View actionBarButtons, bool active)
		{
			var tv = actionBarButtons.FindViewById<TextView>(Resource.Id.rightButtonTitle);
			var img = actionBarButtons.FindViewById<ImageView>(Resource.Id.rightButtonImg);
			var layoutRightButton = actionBarButtons.FindViewById<LinearLayout>(Resource.Id.layoutRightButton);
			if (active)
			{
				// Active uses the button text style; inactive only sets the text color to dark
				// gray. The clickable and focusable flags decide whether taps on the right button
				// do anything.
				tv.SetTextAppearance(App.RootActivity, Resource.Style.style_button_text_active);
				img.SetImageResource(Resource.Drawable.done_active);
				layoutRightButton.Focusable = true;
				layoutRightButton.Clickable = true;
			}
			else
			{
				var inactiveColor = Color.Rgb(50, 50, 50);  //<--- Default
				tv.SetTextColor(inactiveColor);
				img.SetImageResource(Resource.Drawable.done);
				layoutRightButton.Focusable = false;
				layoutRightButton.Clickable = false;
			}
			tv.Invalidate();
			img.Invalidate();
		}
		public static void RemoveCustomActionBarView()
		{
			//Do reflection
			var classRef = new ClassWrapper("android.app.ActionBar");
			// Calls Java ActionBar.setCustomView(View) through the wrapper types, passing null
			// typed as android.view.View, which detaches the current custom view.
			var reference = new ObjectWrapper(classRef, App.RootActivity.ActionBar.Handle);
			reference.CallVoidMethod("setCustomView", new[] { "android.view.View" }, new object[] { null });
		}

		/// <summary>
		/// Reverses SetupActionBarCancelDone by hiding the custom view and showing the home icon
		/// and title again.
		/// </summary>
		public static void SetupDefaultActionBar(ActionBar ab, string title, ActionBarNavigationMode navMode = ActionBarNavigationMode.Standard)
		{
			ab.Title = title;
			ab.NavigationMode = navMode;
			ab.SetDisplayShowCustomEnabled(false);
			ab.SetDisplayShowHomeEnabled(true);
			ab.SetDisplayShowTitleEnabled(true);
		}

		//The cb always passes back the same index parameter
		public static View RenderButton(LinearLayout layout, LayoutInflater inflater, int index, string prefix, string text, Action<int> cb)
		{
			View v = inflater.Inflate(Resource.Layout.ButtonItem, null);
			// Screen width minus 20 dp by 46 dp; at density 3 on a 1080 px screen this is 1020 by
			// 138 px.
			v.LayoutParameters = new ViewGroup.LayoutParams(App.RootActivity.Resources.DisplayMetrics.WidthPixels - (int)(20 * App.RootActivity.Resources.DisplayMetrics.Density), (int)(46 * App.RootActivity.Resources.DisplayMetrics.Density));
			var tvPrefix = v.FindViewById<TextView>(Resource.Id.item_prefix);
			tvPrefix.Text = prefix;
			var ivButton = v.FindViewById<ImageView>(Resource.Id.item_button);
			ivButton.SetImageResource(Resource.Drawable.right_arrow);
			layout.AddView(v);
			ImageView imgButton = v.FindViewById<ImageView>(Resource.Id.item_button);
			// The index is stored in the tag so that HandleTouch reads it back through
			// Tag.ToString() and passes it to cb.
			imgButton.Tag = index;
			imgButton.Touch += (sender, e) =>
			{
				HandleTouch(imgButton, e, (tag) =>
				{
					cb(tag);
				});
			};
			return v;
		}

		/// <summary>
		/// Sets the header and, when items are given, a fresh adapter; with null items the existing
		/// adapter stays. It then shows a focusable 250x250 dp popup relative to baseView's window
		/// position.
		/// </summary>
		public static PopupWindow DisplayPopup(View baseView, TextView tvHeader, View popupView, View view, string header, string[] items, bool displaySections, ListView listView)
		{
			tvHeader.Text = header;

			if (items != null)
			{
				listView.Adapter = new ArrayAdapter<string>(App.RootActivity, Android.Resource.Layout.SimpleListItem1, items);
			}
			listView.FastScrollAlwaysVisible = displaySections;
			listView.FastScrollEnabled = displaySections;

			int[] location = new int[2];
			var baseViewPoint = new Point();

			baseView.GetLocationInWindow(location);
			baseViewPoint.X = location[0];
			baseViewPoint.Y = location[1];

			var containingPopup = new PopupWindow(App.RootActivity);
			containingPopup.ContentView = popupView;
			containingPopup.Width = (int)(250 * App.RootActivity.Resources.DisplayMetrics.Density);
			containingPopup.Height = (int)(250 * App.RootActivity.Resources.DisplayMetrics.Density);
			containingPopup.Focusable = true;
			// A background drawable is set so that touching outside the popup can dismiss it.
			containingPopup.SetBackgroundDrawable(new BitmapDrawable());
			// Only an exact TextView gets the 10 dp offset; subclasses get 70. At density 2 with
			// baseView at (100,300), a TextView puts the popup at (120,340).
			int xOffset = (baseView.GetType() == typeof(TextView)) ? 10 : 70;
			containingPopup.ShowAtLocation(view, GravityFlags.NoGravity, baseViewPoint.X + (int)(xOffset * App.RootActivity.Resources.DisplayMetrics.Density), baseViewPoint.Y + (int)(20 * App.RootActivity.Resources.DisplayMetrics.Density));
			return containingPopup;

		}

		public static void HideKeyboard()
		{
			Activity activity = App.RootActivity;

			InputMethodManager inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
			// Uses the decor view's window token, so the keyboard is hidden whichever view holds
			// focus.
			inputMethodManager.HideSoftInputFromWindow(activity.Window.DecorView.WindowToken, HideSoftInputFlags.None);
		}
		public static void ShowKeyboard(View v)
		{
			Activity activity = App.RootActivity;

			InputMethodManager inputManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
			inputManager.ShowSoftInput(v, ShowFlags.Implicit);
		}

		/// <summary>
		/// Inserts content just after the first "&lt;body ...&gt;" tag, matched case-insensitively.
		/// For "&lt;html&gt;&lt;body class=x&gt;hi" the content lands before "hi". Empty HTML
		/// returns the content alone; HTML without a body tag comes back unchanged and the content
		/// is not inserted.
		/// </summary>
		public static string InsertIntoHtmlBody(string htmlContent, string content)
		{
			if (string.IsNullOrEmpty(htmlContent))
			{
				return content;
			}

			int iBody = htmlContent.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase);
			if (iBody >= 0)
			{
				int iEndBody = htmlContent.Substring(iBody).IndexOf(">");
				if (iEndBody > 0)
				{
					return htmlContent.Substring(0, iBody + iEndBody + 1) + content + htmlContent.Substring((iBody + iEndBody + 1));
				}
			}

			return htmlContent;
		}

		public static void DisplayGlobalErrorMessage()
		{
			// Shows Global.ErrorMessage as it stands and does not clear it.
			var toast = Toast.MakeText(App.RootActivity, Global.ErrorMessage, ToastLength.Long);
			toast.SetGravity(GravityFlags.CenterVertical, 0, 0);
			toast.Show();
		}

		public static void DisplayAlertDialog(string title, string message)
		{
			AlertDialog.Builder builder = new AlertDialog.Builder(App.RootActivity);
			builder.SetTitle(title);
			builder.SetMessage(message);
			builder.SetPositiveButton("OK", (sender, args) => { });
			var dialog = builder.Create();
			dialog.Show();
		}

		public static void DisplayGlobalMessage(string message, ToastLength length = ToastLength.Short)
		{

			var toast = Toast.MakeText(App.RootActivity, message, length);
			toast.SetGravity(GravityFlags.CenterVertical, 0, 0);
			toast.Show();
		}

		public static void HandlePushNotification(Activity a, int notificationId, long autoLeadMessageId, NotificationType notificationType)
		{
			// Both overloads only differ in where the FragmentManager comes from.
			_HandleNotification(a.FragmentManager, notificationId, autoLeadMessageId, notificationType);
		}

		public static void HandlePushNotification(Fragment f, int notificationId, long autoLeadMessageId, NotificationType notificationType)
		{
			_HandleNotification(f.FragmentManager, notificationId, autoLeadMessageId, notificationType);
		}

		/// <summary>
		/// Loads the notification under a HUD and reports failure if it is null. Otherwise it
		/// pushes the notifications list with a back-stack entry, and on phones pushes a detail
		/// fragment for the notification type above it, so Back returns to the list.
		/// CommitAllowingStateLoss lets these commits go through even after the activity has saved
		/// its state.
		/// </summary>
		private async static void _HandleNotification(FragmentManager fm, int notificationId, long autoLeadMessageId, NotificationType notificationType)
		{
			HUD.Show("Loading Notifications");
			LorleTro.Models.Notification notification = await LorleTro.Models.Notification.Load(notificationId);
			if (notification == null)
			{
				DisplayGlobalMessage("Unable to load Notification");
				HUD.Dismiss();
				return;
			}
			App.RootActivity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;
			var nmf = new NotificationsMainFragment();
			var trans = fm.BeginTransaction();
			trans.SetCustomAnimations(Resource.Animation.fragment_slide_right_enter, Resource.Animation.fragment_slide_left_exit);
			trans.Replace(Resource.Id.content_layout, nmf);
			trans.AddToBackStack(null);
			trans.CommitAllowingStateLoss();
			if (App.IsPhone)
			{
				Fragment f;
				if (notificationType == NotificationType.LeadEmail)
				{
					f = new EmailDetailFragment()
					{
						AutoLeadMessageID = autoLeadMessageId,
						Title = "Lead Email Response Received",
						CustomerName = notification.FirstName + " " + notification.LastName,
						CustomerEmail = notification.Email
					};
				}
				else if (notificationType == NotificationType.Message)
				{
					f = new TextDetailFragment()
					{
						GlobalCustomerId = notification.GlobalCustomerID,
						Message = notification.Message,
						MessageDateTime = notification.CreatedUTC,
						Title = "SMS Message Received"
					};
				}
				else if (notificationType == NotificationType.Call)
				{

					// Call notifications need two more loads, the message content and the
					// customer, before the fragment is complete; MessageField1 supplies the
					// dialed-number code.
					var cdf = new CommonCallLogFragment();
					var am = await AutoLeadMessage.LoadMessageContent(autoLeadMessageId);
					cdf.Message = am;
					cdf.Customer = await Customer.Load(notification.GlobalCustomerID);
					cdf.NumberDialedCode = am.MessageField1;
					cdf.CallType = CallType.Incoming;
					f = cdf;
				}
				else
				{
					f = new CustomerDashboardFragment()
					{
						GlobalCustomerId = notification.GlobalCustomerID
					};
				}

				trans = fm.BeginTransaction();
				trans.SetCustomAnimations(Resource.Animation.fragment_slide_right_enter, Resource.Animation.fragment_slide_left_exit);
				trans.Replace(Resource.Id.content_layout, f);
				trans.AddToBackStack(null);
				trans.CommitAllowingStateLoss();
			}
			HUD.Dismiss();
		}

		public static int NextHourBlock(int currentMinute)
		{
			// Pairs with NextFifteenMinuteBlock: minutes 46–59 roll to the next hour, and AddHours
			// wraps 23 to 0. The minute comes from the argument, but the hour comes from
			// DateTime.Now.
			if (currentMinute > 45)
			{
				return DateTime.Now.AddHours(1).Hour;
			}
			else
			{
				return DateTime.Now.Hour;
			}
		}

		public static int NextFifteenMinuteBlock(int currentMinute)
		{
			// Rounds up to the next quarter: 50 gives 0, 31–45 give 45, 16–30 give 30, and 0–15
			// give 15. So 45 stays 45 while 0 becomes 15.
			if (currentMinute > 45)
			{
				return 0;
			}
			else if (currentMinute > 30)
			{
				return 45;
			}
			else if (currentMinute > 15)
			{
				return 30;
			}
			else
			{
				return 15;
			}
		}

		public static bool IsGooglePlayServiceAvailable()
		{
			int errorCode = Android.Gms.Common.GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(App.RootActivity);
			// On failure it shows a dialog whose OK opens the Play Store page and returns false at
			// once, without waiting for the user.
			if (errorCode != Android.Gms.Common.ConnectionResult.Success)
			{
				AlertDialog.Builder builder = new AlertDialog.Builder(App.RootActivity);
				string errorMessage = string.Empty;
				if (errorCode == Android.Gms.Common.ConnectionResult.ServiceVersionUpdateRequired)
				{
					errorMessage = "You must upgrade your version of Google Play Service.  Please upgrade.";
				}
				else
				{
					errorMessage = "Google Play Services is possibly disabled or missing.";
				}
				builder.SetTitle("Error Occurred")
						   .SetMessage(errorMessage);
				builder.SetPositiveButton("OK", (sender, args) =>
				{
					App.RootActivity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=com.google.android.gms")));
				});
				builder.SetNegativeButton("Cancel", (sender, args) =>
				{
				});
				var dialog = builder.Create();
				dialog.Show();
				return false;
			}
			return true;
		}

		public static bool RestFailureCheck()
		{
			// An auth failure opens a non-cancelable login dialog. Otherwise a pending error
			// message is shown in an alert. The result is true whenever either is shown;
			// Global.ErrorMessage is not cleared here.
			if (Global.AuthFailure)
			{
				var transaction = App.RootActivity.FragmentManager.BeginTransaction();
				var login = new LoginFragment();
				login.IsCancelable = false;
				login.ValueChanged += (sender, result) =>
				{
					HandleLogin(login, result);
				};
				login.ShowsDialog = true;
				login.Show(transaction, "change_user");
				return true;
			}
			else
			{
				if (!string.IsNullOrEmpty(Global.ErrorMessage))
				{
					DisplayAlertDialog("Error", Global.ErrorMessage);
					return true;
				}
			}
			return false;
		}

		public static Fragment CreateVinDash()
		{
			Fragment vinDash;
			// Managers and admins get the dealer dashboard with list navigation; everyone else
			// gets the salesperson dashboard in standard mode.
			if (Global.IsILMOnlyManagerOrAdmin)
			{
				App.RootActivity.ActionBar.NavigationMode = ActionBarNavigationMode.List;
				vinDash = new DashboardDealerFragment();
			}
			else
			{
				App.RootActivity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;
				vinDash = new DashboardSalesPersonFragment();
			}
			return vinDash;
		}

		static void HandleLogin(LoginFragment login, string result)
		{
			// Results other than "OK" do nothing, so the non-cancelable dialog stays open.
			if (result == "OK")
			{
				login.Dismiss();
				Fragment vinDash = CreateVinDash();
				var fm = App.RootActivity.FragmentManager;

				// The flag is raised while the whole stack is popped, inclusively.
				// ExecutePendingTransactions runs the pop right away, so the flag is lowered only
				// after the pop has finished.
				App.BackStackClearInProgress = true;
				fm.PopBackStack(null, PopBackStackFlags.Inclusive);
				fm.ExecutePendingTransactions();

				App.BackStackClearInProgress = false;
				// No back-stack entry is added, so the dashboard becomes the root screen.
				var transaction = fm.BeginTransaction();
				transaction.SetCustomAnimations(Resource.Animation.fragment_slide_right_enter, Resource.Animation.fragment_slide_left_exit);
				transaction.Replace(Resource.Id.content_layout, vinDash);
				transaction.Commit();
			}
		}
	}
}
