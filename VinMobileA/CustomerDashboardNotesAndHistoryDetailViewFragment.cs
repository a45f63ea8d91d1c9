/*
 * Shows one notes-and-history entry: its title in the action bar, its message body as HTML in a
 * web view, and its date and author in two labels. The caller must set NotesAndHistory before the
 * view is created, since the title is read from it at once. LoadData returns two strings, in the
 * same order as the label ids passed with it to Utils.ViewBinder.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using LorleTro.Models;
using XHUD;
using System.Threading.Tasks;
using Android.Text.Util;
using Android.Webkit;
using LorleTro.Models.DashboardObjects;

namespace VinMobileA
{
	public class CustomerDashboardNotesAndHistoryDetailViewFragment : BaseFragment
	{
		public AutoLeadNotesAndHistory NotesAndHistory;

		private WebView webView;

		public CustomerDashboardNotesAndHistoryDetailViewFragment()
			: base()
		{
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			if (App.BackStackClearInProgress)
				return null;

			View view = this.Init(inflater, container, Resource.Layout.DashboardUserNotesAndHistoryDetailView, (string.IsNullOrEmpty(this.NotesAndHistory.Title) ? "Unknown" : this.NotesAndHistory.Title));

			this.webView = view.FindViewById<WebView>(Resource.Id.aboutSDP_ctrl_body);
			ImageView messageTypeIcon = view.FindViewById<ImageView>(Resource.Id.image_messageType);
			messageTypeIcon.SetImageResource(Resource.Drawable.ico_callDetails);

			int[] labelIds = new int[] { Resource.Id.date_created, Resource.Id.createdBy };
			Utils.ViewBinder(view, labelIds, this.LoadData);

			return view;
		}

		private async Task<string[]> LoadData()
		{
			AutoLeadMessage message = await AutoLeadMessage.LoadMessageContent(this.NotesAndHistory.AutoLeadMessageID, 11);
			// Init showed the HUD, so it is dismissed as soon as the fetch completes, whatever the
			// result.
			HUD.Dismiss();

			if (message != null)
			{
				string description = message.MessageContent ?? string.Empty;
				// An empty message body falls back to the entry's own description; a null
				// MessageContent first becomes empty and then takes Description.
				if (description == string.Empty)
				{
					description = this.NotesAndHistory.Description;
				}

				// The text is HTML-encoded before line breaks become br tags, so only the inserted
				// tags act as markup; for example a<b, then CRLF, then c becomes a&lt;b<br/>c.
				// Replacing CRLF first keeps the pair from turning into two breaks.
				description = System.Net.WebUtility.HtmlEncode(description ?? string.Empty);
				description = description.Replace("\r\n", "<br/>").Replace("\r", "<br/>").Replace("\n", "<br/>");

				this.webView.LoadDataWithBaseURL(null, description, "text/html", "UTF-8", null);
			}

			// A null message returns null instead of label text, and the web view is left
			// unloaded.
			return message != null ? new string[]
            {
                this.NotesAndHistory.MessageDateTimeUTC.ToString(),
                "By: " + (string.IsNullOrEmpty(this.NotesAndHistory.AssociatedUserFullName) ? "System" : this.NotesAndHistory.AssociatedUserFullName)
            } : null;
		}
	}

}
