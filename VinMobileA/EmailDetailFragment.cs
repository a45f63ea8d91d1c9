/*
 * Shows one stored email read-only: when the view is created, the header labels, a WebView and a
 * reply button are looked up, then LoadMessage fetches the message by AutoLeadMessageID and fills
 * them in. The caller sets the public fields before the view is created. Any part the server does
 * not return is taken from NotesAndHistory. The reply button hands the loaded message to
 * Utils.SendEmail, with a reply header put in front of the body.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using LorleTro.Models;
using Android.Webkit;
using LorleTro.Common;

namespace VinMobileA
{
	public class EmailDetailFragment : Fragment
	{
		/// <summary>
		/// Root of the inflated layout, kept so the controls can be found in it.
		/// </summary>
		View view = null;
		public string Title;
		public string CustomerName;
		public string CustomerEmail;
		public bool CanReply = true;
		public long AutoLeadMessageID = 0;
		/// <summary>
		/// Fallback source for body, addresses and subject when the loaded email is missing or has
		/// empty fields.
		/// </summary>
		public AutoLeadNotesAndHistory NotesAndHistory = null;
		public Email Email = null;
		public bool IsDualPane = false;

		TextView lblTo;
		TextView lblFrom;
		TextView lblSubject;
		TextView lblDate;
		ImageView ivReply;
		WebView webView;

		public EmailDetailFragment ()
		{
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			view = inflater.Inflate(Resource.Layout.EmailDetail, container, false);
			Utils.SetupDefaultActionBar(Activity.ActionBar, Title, ActionBarNavigationMode.Standard);

			lblTo = view.FindViewById<TextView>(Resource.Id.lblTo);
			lblFrom = view.FindViewById<TextView>(Resource.Id.lblFrom);
			lblSubject = view.FindViewById<TextView>(Resource.Id.lblSubject);
			lblDate = view.FindViewById<TextView>(Resource.Id.lblDate);
			ivReply = view.FindViewById<ImageView>(Resource.Id.ivReply);
			// Reads this.Email, which LoadMessage replaces asynchronously, so the reply uses
			// whatever message LoadMessage last stored.
			ivReply.Click += (s, e)=>
			{
				string body = Utils.CreateEmailReplyHeader(this.Email.From, this.Email.MessageTimeUTC) + this.Email.Body;
				Utils.SendEmail(this.FragmentManager, this.Email.GlobalCustomerID, this.Email.AutoLeadID, -1, 0, this.CustomerName, this.CustomerEmail, this.Email.Subject, body);
			};

			webView = view.FindViewById<WebView>(Resource.Id.wvMessage);

			this.LoadMessage();

			return view;
		}

		public override void OnResume ()
		{
			((MainActivity)App.RootActivity).ShowHideSearchMenu(true);
			base.OnResume ();
		}

		/// <summary>
		/// Async void: OnCreateView returns before this finishes, and the labels are filled only
		/// after the await completes.
		/// </summary>
		public async void LoadMessage()
		{
			XHUD.HUD.Show("Loading Email", -1, XHUD.MaskType.None);
			Email = await LorleTro.Models.Email.Load(this.AutoLeadMessageID);
			XHUD.HUD.Dismiss();
			// A REST failure ends the method here, so the controls stay empty.
			if (Utils.RestFailureCheck())
				return;

			// A null result shows an error, but the screen is still built from an empty Email
			// filled in from NotesAndHistory where that is available.
			if (Email == null)
			{
				Utils.DisplayAlertDialog("Error", "Error loading email");
				Email = new LorleTro.Models.Email();
				if (this.NotesAndHistory != null)
				{
					Email.Body = NotesAndHistory.Body;
					Email.To = NotesAndHistory.To;
					Email.From = NotesAndHistory.From;
					Email.Subject = NotesAndHistory.Subject;
					Email.AutoLeadID = NotesAndHistory.AutoLeadID;
					Email.AutoLeadMessageID = NotesAndHistory.AutoLeadMessageID;
					Email.MessageTimeUTC = NotesAndHistory.MessageDateTimeUTC;
				}
			}

			// Fills single empty fields of a loaded email from NotesAndHistory, for example a
			// message that comes back with a subject but no body.
			if (string.IsNullOrEmpty(Email.Body) && NotesAndHistory != null)
				Email.Body = NotesAndHistory.Body;
			if (string.IsNullOrEmpty(Email.To) && NotesAndHistory != null)
				Email.To = NotesAndHistory.To;
			if (string.IsNullOrEmpty(Email.From) && NotesAndHistory != null)
				Email.From = NotesAndHistory.From;

			// A non-breaking space stands in for an empty body, so the Replace calls below and the
			// WebView always get a non-null string.
			Email.Body = (string.IsNullOrEmpty(Email.Body)) ? "&nbsp;" : Email.Body;
			// Strips literal backslash-letter escape sequences (backslash r, backslash n), then
			// every other backslash, from the stored text. Real line breaks are left alone.
			Email.Body = Email.Body.Replace("\\r\\n", string.Empty)
				.Replace("\\r", string.Empty)
				.Replace("\\n", string.Empty)
				.Replace("\\", string.Empty);
			if (!string.IsNullOrEmpty(Email.To))
				Email.To = Email.To.Replace("\\", string.Empty);
			if (!string.IsNullOrEmpty(Email.From))
				Email.From = Email.From.Replace("\\", string.Empty);

			lblTo.Text = Email.To;
			lblFrom.Text = Email.From;
			lblSubject.Text = Email.Subject;
			lblDate.Text = Email.MessageTimeUTC.ToString();
			webView.LoadDataWithBaseURL(null, Email.Body, "text/html", "UTF-8", null);
			// The message is display-only, so the WebView cannot take focus.
			webView.Focusable = webView.FocusableInTouchMode = false;
			ivReply.Visibility = (this.CanReply) ? ViewStates.Visible : ViewStates.Gone;
		}
	}
}
