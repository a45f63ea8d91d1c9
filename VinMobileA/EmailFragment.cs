/*
 * Composes and sends an email to one customer, either as plain text typed into an EditText or from
 * a server-generated HTML template edited in place in a WebView. When the view is created, the
 * action bar's Send and Cancel buttons are wired up, an optional quoted reply is shown, and
 * LoadTemplates is started to fill the template drawer. Picking a template calls
 * GenerateEmailTemplate, which fills the subject and the HTML body, and ToggleBodyControls then
 * switches between the text box and the WebView. SendEmail chooses the body by
 * dealerILMTemplateId: a template's edited HTML is read back from the page through the WebViewApi
 * JavaScript bridge, and plain text is converted to HTML line breaks with the reply appended.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using LorleTro.Models;
using LorleTro.Common;
using Android.Content.PM;
using Android.Webkit;
using Java.Interop;

namespace VinMobileA
{
	public class EmailFragment : Fragment
	{
		/// <summary>
		/// Bridge between C# and the page's JavaScript. Each GetHtmlContent call gets a numbered
		/// token and a pending task, and the page's callback completes the task whose token it
		/// sends back.
		/// </summary>
		class WebViewApi : Java.Lang.Object
		{
			WebView webView;
			long lastHtmlContentToken;
			/// <summary>
			/// Pending requests by token. Entries are removed when their result arrives.
			/// </summary>
			Dictionary<long, TaskCompletionSource<string>> htmlContentTasks = new Dictionary<long, TaskCompletionSource<string>>();

			public WebViewApi()
			{
			}

			/// <summary>
			/// Registers this object under the name "App", which the injected script calls. It must
			/// run before GetHtmlContent.
			/// </summary>
			public void Attach(WebView webView)
			{
				this.webView = webView;
				webView.AddJavascriptInterface(this, "App");
			}

			public Task<string> GetHtmlContent()
			{
				// Tokens run 0, 1, 2… per instance, so replies that overlap still reach the right
				// caller.
				var token = lastHtmlContentToken++;
				var tcs = new TaskCompletionSource<string>();
				htmlContentTasks[token] = tcs;

				// Reads the innerHTML of the body's first element, which is the contenteditable
				// div built by WrapBodyTemplate, so the result holds the user's edits to the
				// template.
				webView.LoadUrl(string.Format("javascript:App.GetHtmlContent_OnHtmlResult({0}, document.body.firstElementChild.innerHTML);", token));

				return tcs.Task;
			}

			[JavascriptInterface]
			[Export("GetHtmlContent_OnHtmlResult")]
			public void GetHtmlContent_OnHtmlResult(long token, Java.Lang.String html)
			{
				if (htmlContentTasks.ContainsKey(token))
				{
					var tcs = htmlContentTasks[token];
					htmlContentTasks.Remove(token);
					tcs.SetResult(html.ToString());
				}
			}
		}

		WebViewApi webViewApi = new WebViewApi();

		View actionBarButtons;
		View view = null;
		int globalCustomerId = 0;
		int autoLeadId = 0;
		long taskId = 0;
		int dealerILMTemplateId = 0;
		string toEmail;
		string recipientName;
		/// <summary>
		/// Template HTML from the last GenerateEmailTemplate, shown in the WebView.
		/// </summary>
		string htmlBody = null;
		/// <summary>
		/// Quoted original message with backslashes removed and a trailing line break. It stays
		/// null when there is nothing to reply to.
		/// </summary>
		string htmlReplyBody = null;
		WebView wvCommonEmail_Body;
		WebView webViewReply;
		EditText txtSubject;
		EditText txtBody;
		View focusView = null;
		ListView lstTemplates;
		string subject;

		public EmailFragment(int globalCustomerId, int autoLeadId, long taskId, int dealerILMTemplateId, string email, string name, string subject, string replyBody)
		{
			this.globalCustomerId = globalCustomerId;
			this.autoLeadId = autoLeadId;
			this.taskId = taskId;
			this.dealerILMTemplateId = dealerILMTemplateId;
			this.recipientName = name;
			this.toEmail = email;
			this.subject = subject;

			if (!string.IsNullOrEmpty(replyBody))
			{
				htmlReplyBody = replyBody.Replace(@"\", string.Empty) + "<BR/>";
			}
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Returns no view while the app is clearing its back stack.
			if (App.BackStackClearInProgress)
				return null;

			// AdjustResize lets the layout shrink when the keyboard opens instead of being covered
			// by it.
			Activity.Window.SetSoftInputMode(SoftInput.AdjustResize);

			view = inflater.Inflate (Resource.Layout.Email, container, false);

			((MainActivity) App.RootActivity).ShowHideSearchMenu(false);
			Activity.ActionBar.Title = recipientName;
			Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;

			this.actionBarButtons = Utils.SetupActionBarCancelDone(inflater, container, null, "Send");
			View btnSend = this.actionBarButtons.FindViewById<View>(Resource.Id.actionDone);
			// Send starts disabled until EnableSend sees a subject or a body.
			btnSend.Enabled = false;
			btnSend.Click += (sender, e) => 
			{
				SendEmail();
			};

			View btnCancel = actionBarButtons.FindViewById<View>(Resource.Id.actionCancel);
			btnCancel.Click += (sender, e) => 
			{
				Utils.HideKeyboard();
				Utils.RemoveCustomActionBarView();
				Utils.PopFragment(this);
			};

			this.txtSubject = view.FindViewById<EditText>(Resource.Id.txtCommonEmail_Subject);
			this.txtSubject.Text = subject;
			this.txtBody = view.FindViewById<EditText>(Resource.Id.txtCommonEmail_Body);

			this.wvCommonEmail_Body = view.FindViewById<WebView>(Resource.Id.wvCommonEmail_Body);
			this.wvCommonEmail_Body.Settings.JavaScriptEnabled = true;
			this.webViewApi.Attach(this.wvCommonEmail_Body);

			this.webViewReply = view.FindViewById<WebView>(Resource.Id.wvCommonEmail_Reply);
			// The quoted reply is display-only. A tap on it moves focus to the editable field
			// through SetFocus.
			this.webViewReply.FocusableInTouchMode = false;
			WebViewClickListener touchListener = new WebViewClickListener();
			touchListener.Clicked += (sender, e) => this.SetFocus();
			this.webViewReply.SetOnTouchListener(touchListener);

			this.txtSubject.TextChanged += (sender, e) => 
			{
				this.EnableSend();
			};
			this.txtBody.TextChanged +=(sender, e) => 
			{
				this.EnableSend();
			};

			if (!string.IsNullOrEmpty(htmlReplyBody))
				webViewReply.LoadDataWithBaseURL(null, htmlReplyBody, "text/html", "UTF-8", null);
			else
				webViewReply.Visibility = ViewStates.Gone;

			this.LoadTemplates();

			return view;
		}

		public override void OnResume ()
		{
			base.OnResume ();
			this.SetFocus();
		}

		private void EnableSend()
		{
			View btnSend = this.actionBarButtons.FindViewById<View>(Resource.Id.actionDone);
			// Enabled unless both fields are empty. For example, subject "Hi" with an empty body
			// still enables Send.
			btnSend.Enabled = !(string.IsNullOrEmpty(this.txtSubject.Text) && string.IsNullOrEmpty(this.txtBody.Text));
		}

		/// <summary>
		/// Chooses the focus target once: the body when replying, since the subject is usually
		/// filled already, otherwise the subject. Later calls reuse that choice and reopen the
		/// keyboard.
		/// </summary>
		private void SetFocus()
		{
			if (focusView == null)
			{
				if (!string.IsNullOrEmpty(htmlReplyBody))
					focusView = txtBody;
				else
					focusView = txtSubject;
			}

			focusView.FocusableInTouchMode = true;
			focusView.RequestFocus();
			Utils.ShowKeyboard(focusView);
		}

		private async void LoadTemplates()
		{
			lstTemplates = view.FindViewById<ListView>(Resource.Id.lstSlidingDrawerContent);
			lstTemplates.ChoiceMode = ChoiceMode.Single;
			lstTemplates.FastScrollAlwaysVisible = true;
			lstTemplates.FastScrollEnabled = true;
			lstTemplates.ItemClick += (sender, e) => 
			{
				this.view.FindViewById<SlidingDrawer>(Resource.Id.sdTemplates).Close();
				// The list entry's value is the template id. Entry "Plain Text" has id 0, which
				// returns to the text box. A positive id generates that template.
				this.dealerILMTemplateId = ((ListItemValue<int>) lstTemplates.Adapter.GetItem(e.Position)).Value;
				if (this.dealerILMTemplateId > 0)
					this.GenerateEmailTemplate();
				else
					ToggleBodyControls(false);
			};

			// Template loading runs after the view is returned, and the list stays without an
			// adapter until it arrives.
			List<EmailTemplate> templates = await EmailTemplate.Load();
			this.SetFocus();
			if (templates != null && templates.Count > 0)
			{
				Global.EmailTemplates = templates;

				var listItems = new ListItemCollection<ListItemValue<int>>();
				// "Plain Text" is added first as id 0, so the user can go back from a template to
				// plain text.
				listItems.Add(new ListItemValue<int>("Plain Text", 0));
				foreach (EmailTemplate t in templates)
					listItems.Add(new ListItemValue<int>(t.TemplateName, t.DealerILMTemplateID));
				var sortedTemplates = listItems.GetSortedData();
				lstTemplates.Adapter = CreateAdapter<ListItemValue<int>>(sortedTemplates);

				// A template id passed in to the constructor is generated only when it matches one
				// of the loaded templates.
				if (this.dealerILMTemplateId != 0)
				{
					int index = Global.EmailTemplates.FindIndex(et => et.DealerILMTemplateID == this.dealerILMTemplateId);
					if (index >= 0)
						GenerateEmailTemplate();
				}
			}
			else
			{
				// An empty or missing list shows an auth failure check or the server's error
				// message.
				if (Global.AuthFailure)
					Utils.RestFailureCheck();
				else if (!string.IsNullOrEmpty(Global.ErrorCode))
					Utils.DisplayAlertDialog("Error", Global.ErrorMessage);
			}
		}

		/// <summary>
		/// Builds one list section per sorted key, in key order, each backed by a simple one-line
		/// ArrayAdapter.
		/// </summary>
		private SeparatedListIndexerAdapter CreateAdapter<K>(Dictionary<string, List<K>> sortedObjects) where K : IHasLabel, System.IComparable<K>
		{
			SeparatedListIndexerAdapter listIndexerAdapter = new SeparatedListIndexerAdapter(this.Activity);
			foreach(KeyValuePair<string, List<K>> de in sortedObjects.OrderBy(de => de.Key))
			{
				string key = de.Key;
				List<K> data = de.Value;
				listIndexerAdapter.AddSection(key, new ArrayAdapter<K>(this.Activity, Android.Resource.Layout.SimpleListItem1, data));
			}
			return listIndexerAdapter;
		}

		private async void GenerateEmailTemplate()
		{
			XHUD.HUD.Show("Generating Template", -1, XHUD.MaskType.None);

			EmailTemplateGenerateInput input = new EmailTemplateGenerateInput 
			{
				AutoLeadID = this.autoLeadId,
				GlobalCustomerID = this.globalCustomerId,
				DealerILMTemplateID = this.dealerILMTemplateId,
				StationaryID = -1,
			};

			// The progress HUD stays shown while the server builds the template for this lead and
			// customer.
			EmailTemplateGenerateOutput data = await EmailTemplate.Generate(input);

			XHUD.HUD.Dismiss();

			if (data != null)
			{
				this.txtSubject.Text = data.Subject;
				// Stores the HTML so ToggleBodyControls can load it wrapped in an editable div.
				this.htmlBody = data.Body;

				this.ToggleBodyControls(true);
			}
			else
				Utils.RestFailureCheck();
		}

		private void ToggleBodyControls(bool showTemplate)
		{
			if (showTemplate)
			{
				this.txtBody.Visibility = ViewStates.Gone;
				this.wvCommonEmail_Body.Visibility = ViewStates.Visible;
				// The body is wrapped in a contenteditable div so the user can edit the generated
				// HTML directly in the WebView.
				this.wvCommonEmail_Body.LoadDataWithBaseURL(null, WrapBodyTemplate(htmlBody), "text/html", "UTF-8", null);
			}
			else
			{
				this.txtBody.Visibility = ViewStates.Visible;
				this.wvCommonEmail_Body.Visibility = ViewStates.Gone;
			}

			this.EnableSend();
		}

		private async void SendEmail()
		{
			XHUD.HUD.Show("Sending Email", -1, XHUD.MaskType.None);

			// Converts typed line breaks to HTML. For example "a\r\nb\nc" becomes "a<BR>b<BR/>c".
			var textBody = txtBody.Text.Replace("\r\n", "<BR>")
				.Replace("\r", "<BR/>")
				.Replace("\n", "<BR/>");

			var htmlBody = textBody;
			try
			{
				// A template body is read back from the WebView with the user's edits and sent
				// without the quoted reply. Plain text gets the reply added.
				if (dealerILMTemplateId > 0)
				{
					htmlBody = await webViewApi.GetHtmlContent();
				}
				else
				{
					htmlBody = textBody + htmlReplyBody;
				}
			}
			catch {}

			var result = await Email.Send(
				globalCustomerId,
				autoLeadId,
				taskId,
				toEmail,
				txtSubject.Text,
				htmlBody);

			XHUD.HUD.Dismiss();

			// On success the screen closes as Cancel does. On failure it stays open for a retry.
			if (result)
			{
				Utils.HideKeyboard();
				Utils.RemoveCustomActionBarView();
				Utils.PopFragment(this);
			}
			else
				Utils.RestFailureCheck();
		}

		private string WrapBodyTemplate(string template)
		{
			return string.Format("<div contenteditable='true'>{0}</div>", template);
		}
	}

	/// <summary>
	/// Touch listener that raises Clicked when a finger lifts.
	/// </summary>
	public class WebViewClickListener : Java.Lang.Object, View.IOnTouchListener
	{
		public event System.EventHandler Clicked;

		public bool OnTouch(View v, MotionEvent e)
		{
			if (e.Action == MotionEventActions.Up)
			{
				if (Clicked != null)
					Clicked(null, null);
			}

			// Returning false lets the WebView still handle the touch itself, for example for
			// scrolling.
			return false;
		}

		public bool OnDown(MotionEvent e)
		{
			return true;
		}

		public void OnLongPress(MotionEvent e)
		{
		}

		public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
		{
			return true;
		}

		public void OnShowPress(MotionEvent e)
		{
		}

		public bool OnSingleTapUp(MotionEvent e)
		{
			return false;
		}
	}
}
