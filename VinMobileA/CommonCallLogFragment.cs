/*
 * A fragment where a user records a phone call, creates a task and creates an appointment for one
 * customer, each on its own page of a three-page ViewPager. OnCreateView sets up the Cancel/Done
 * action bar buttons, the pager, the contact-history list, one popup list shared by every picker,
 * and the customer's phone lookups. MyAdapter builds each page and stores that page's widgets in
 * the fragment's fields. A picker button sets popupType and opens the shared popup. A row tap then
 * goes by popupType to a Set* method and then to EnableSave. EnableSave recomputes three can-save
 * flags and turns Done on or off. DoSave then saves each ready section in the order call log,
 * task, appointment, and closes the fragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V4.View;
using Android.Text;
using Android.Views;
using Android.Widget;

using LorleTro.Common;
using LorleTro.Models;
using LorleTro.Models.DashboardObjects;
using LorleTro.Enums;

using XHUD;

namespace VinMobileA {
	public class CommonCallLogFragment : Android.App.Fragment {

		/// <summary>
		/// Must be assigned before the view is created, because OnCreateView and LoadData read its
		/// name, phone fields and AutoLeadId without a null check.
		/// </summary>
		public Customer Customer;
		public string CustomerName;

		/// <summary>
		/// When greater than zero, the call log page shows its Complete checkbox and a new
		/// PhoneCall carries this id. The default zero hides the checkbox and leaves the id off.
		/// </summary>
		public long GlobalCustomerTaskId = default(long);
		/// <summary>
		/// Optional. Done sets its NeedToReload to true after a successful save, and Cancel sets it
		/// to false.
		/// </summary>
		public CustomerDashboardFragment CustomerDashboard;

		//mode 0=callog, 1=task, 2=appointment
		private bool[] dateSet = new bool[3];
		/// <summary>
		/// Paired with dateSet and indexed by dateMode. OnDateSet and OnTimeSet only ever write
		/// slots 1 and 2, and EnableSave needs both flags of a slot before its section can save.
		/// </summary>
		private bool[] timeSet = new bool[3];

		/// <summary>
		/// Row picked in the call-type popup, or -1 before a pick. EnableSave branches on it, and a
		/// new PhoneCall gets it as its Type.
		/// </summary>
		private int callTypeIndex = -1;
		/// <summary>
		/// Built once by SelectUser from Global.SalesReps, sorted by name, then reused by both the
		/// task and the appointment salesperson popups.
		/// </summary>
		protected List<KeyValuePair<string, int>> users { get; private set; }
		/// <summary>
		/// Built once by SelectTemplate from Global.EmailTemplates and sorted by template name.
		/// </summary>
		protected List<KeyValuePair<string, int>> templates { get; private set; }
		/// <summary>
		/// Maps the call-type popup row to the model enum. Row 0 is Outbound and row 1 is Inbound,
		/// matching the order of the callTypeItems array, and -1 means nothing has been picked yet.
		/// </summary>
		public CallType? CallType {
			get {
				switch(callTypeIndex) {
					case 0: return LorleTro.Models.CallType.Outbound;
					case 1: return LorleTro.Models.CallType.Inbound;
					default: return null;
				}
			}
			set {
				if(value.HasValue) {
					callTypeIndex = (value == LorleTro.Models.CallType.Outbound) ? 0 : 1;
				}
				else {
					callTypeIndex = -1;
				}
			}
		}
		/// <summary>
		/// Lookup rows with Id codes C, D, E and O. Each phone Name starts with a five-character
		/// prefix ("cell-", "day- ", "eve- "), and the Dialed label drops it with Substring(5), so
		/// "cell-" plus the formatted number shows only the number.
		/// </summary>
		private List<Lookup> phoneNumbers = new List<Lookup>();
		/// <summary>
		/// SetContactedType stores only the first letter of the picked entry as contactedCode,
		/// giving "Y", "N" or "M".
		/// </summary>
		private string[] contacted = new string[] { "Yes", "No", "Machine Answered" };

		/// <summary>
		/// Order must match the CallType property's mapping (row 0 Outbound, row 1 Inbound).
		/// </summary>
		private string[] callTypeItems = new string[] { "Outbound", "Inbound" };
		/// <summary>
		/// Order must match the index switches in SetTaskType and SaveTask, where row 2 is the only
		/// one that uses an email template.
		/// </summary>
		private string[] taskTypeItems = new string[] { "Generic", "Alert", "Email", "Phone" };
		/// <summary>
		/// Page index taken from the tab's Tag in OnTabSelected and used to move the pager.
		/// </summary>
		private int selectedTab;
		private Android.Views.View actionBarButtons;
		private View view;
		private ViewPager vp;
		private ListView lst;
		private ListView lstHistory;
		/// <summary>
		/// One popup shared by every picker on all three pages. Only popupType tells the item-click
		/// handler which field the tapped row belongs to.
		/// </summary>
		private Android.Views.View popupView;
		private PopupWindow popupWindow;
		private TextView tvPopupHeader;
		/// <summary>
		/// The item-click handler in OnCreateView also handles 5 (email template), 6 (appointment
		/// type) and 7 (appointment salesperson).
		/// </summary>
		private int popupType;  // 0 = call type, 1 = phone, 2 = contacted, 3 = taskType, 4 = user
		/// <summary>
		/// Section written by the open date or time dialog: 1 for the task, 2 for the appointment.
		/// SelectDate and SelectTime set it before the dialog shows, and the OnDateSet/OnTimeSet
		/// callbacks read it.
		/// </summary>
		private int dateMode;

		/// <summary>
		/// Set before DoSave's first await, so a second Done tap during a save returns at once. It
		/// is reset on each failure path. On success the fragment is popped instead.
		/// </summary>
		private bool saveInProgress = false;

		//call log
		private bool canSaveCallLog = false;
		private TextView tvCallType;
		private TextView tvDialed;
		private TextView tvContacted;
		private CheckBox chkCallLogComplete;
		private TextView tvCallLogNote;
		private View viewDialedButton;
		private View viewContactedButton;
		/// <summary>
		/// True when the customer has no cell, day or evening phone. NumberDialedCode is then
		/// forced to "O", and the Dialed button does nothing.
		/// </summary>
		private bool noPhones = false;
		/// <summary>
		/// Stays null until a Contacted row is picked, so an outbound call log can't be saved
		/// before that.
		/// </summary>
		private string contactedCode = null;
		private ImageView imgCallLogComplete;
		/// <summary>
		/// When set, the call log edits this existing message instead of creating a PhoneCall. The
		/// Call Type and Dialed popups are then blocked.
		/// </summary>
		public LorleTro.Models.DashboardObjects.AutoLeadMessage Message { get; set; }
		/// <summary>
		/// Id of the chosen phoneNumbers entry. A caller may preset it, and the Dialed label then
		/// shows the matching number when the page is built.
		/// </summary>
		public string NumberDialedCode { get; set; }

		//task
		private bool canSaveCallTask = false;
		private int taskTypeIndex = -1;
		private TextView tvTaskType;
		private TextView tvSalesPerson;
		/// <summary>
		/// -1 until a salesperson is picked for the task. EnableSave treats -1 as missing.
		/// </summary>
		private int selectedUserId = -1;
		private TextView tvEmailTemplate;
		/// <summary>
		/// Sent with the task only when the task type row is 2, and otherwise ignored.
		/// </summary>
		private int dealerILMTemplateID = -1;
		private TextView tvDateTask;
		private TextView tvTimeTask;
		/// <summary>
		/// Holds the task's date and time together. It starts at now and is rewritten by both the
		/// date callback and the time callback.
		/// </summary>
		private DateTime dtTaskDate;
		/// <summary>
		/// Remembers a picked task time, so a later date pick keeps it instead of falling back to
		/// the default time.
		/// </summary>
		private DateTime? dtTaskTime;
		private TextView tvTaskNote;
		/// <summary>
		/// Set by SetTaskType only to show or hide the template button. SaveTask works out its own
		/// local value from taskTypeIndex.
		/// </summary>
		private TASK_TYPE taskType;
		private View viewEmailButton;
		private CheckBox chkTaskImportant;
		private ImageView imgTaskComplete;

		//appt
		private bool canSaveCallAppt = false;
		private TextView tvApptType;
		private TextView tvApptPerson;
		private TextView tvApptNote;
		private TextView tvApptDescription;
		private TextView tvDateAppt;
		private TextView tvTimeAppt;
		private DateTime dtApptDate;
		private DateTime? dtApptTime;
		/// <summary>
		/// Names cached once from Global.AppointmentTypes. A popup row index equals the index into
		/// Global.AppointmentTypes that SetAppointmentType reads.
		/// </summary>
		private string[] apptTypes;
		private int appointmentTypeId = -1;
		private int selectedAppointmentUserId = -1;
		private ImageView imgApptComplete;

		/// <summary>
		/// Last enabled state pushed to the Done button, so EnableSave calls
		/// MakeActionBarDoneActive only when the state changes. It starts false to match the
		/// disabled button set up in OnCreateView.
		/// </summary>
		bool currentSaveState;

		private List<AutoLeadMessage> contactHistory;

		public CommonCallLogFragment() {
			
		}

		/// <summary>
		/// Fetches the customer's message history behind a loading HUD. A null result is treated as
		/// a REST failure: Utils.RestFailureCheck runs and the history list keeps no adapter.
		/// </summary>
		private async void LoadData() {

			HUD.Show("Loading Contact History", -1, MaskType.None);
			List<AutoLeadMessage> messages = await AutoLeadMessage.LoadCustomers(Customer.AutoLeadId);
			HUD.Dismiss();

			if(messages != null) {
				contactHistory = messages;
				// Each message is shown with the platform's two-line list item layout.
				lstHistory.Adapter = new GenericAdapter<AutoLeadMessage>(Activity, Android.Resource.Layout.SimpleListItem2, contactHistory);
			}
			else {
				Utils.RestFailureCheck();
			}
		}

		/// <summary>
		/// Builds the screen. lstHistory must be looked up before LoadData is called. The
		/// phoneNumbers and noPhones values computed at the end are read by MyAdapter when it
		/// builds the call-log page.
		/// </summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
			((MainActivity)App.RootActivity).ShowHideSearchMenu(false);
			// Both sections start at the current date and time, so the date pickers open on today
			// until a date is picked.
			dtApptDate = dtTaskDate = DateTime.Now;
			view = inflater.Inflate(Resource.Layout.CallLogList, container, false);
			view.FindViewById<TextView>(Resource.Id.txtHeader).Text = Customer.FirstName + " " + Customer.LastName;
			actionBarButtons = Utils.SetupActionBarCancelDone(inflater, container);
			// Matches the Done button being made inactive a few lines below, so the first time
			// EnableSave sees a ready section it switches Done on.
			currentSaveState = false;
			//add handler for the save button
			actionBarButtons.FindViewById<View>(Resource.Id.ibDone).Click += delegate {
				DoSave();
			};

			// Cancel tells the dashboard not to reload, reports that nothing was saved, and closes
			// the fragment without calling any save method.
			actionBarButtons.FindViewById<View>(Resource.Id.ibCancel).Click += delegate {
				if(CustomerDashboard != null) {
					CustomerDashboard.NeedToReload = false;
				}
				Utils.DisplayGlobalMessage("Call log was not saved");
				Utils.HideKeyboard();
				Utils.RemoveCustomActionBarView();
				Utils.PopFragment(this);
			};
			Utils.MakeActionBarDoneActive(actionBarButtons, false);

			vp = view.FindViewById<ViewPager>(Resource.Id.pagerCallLog);

			var titleStrip = vp.FindViewById<PagerTabStrip>(Resource.Id.pagerTabCallLog);
			vp.Adapter = new MyAdapter(this);
			vp.PageSelected += delegate {
			};

			lstHistory = view.FindViewById<ListView>(Resource.Id.lstCollection);
			LoadData();

			LinearLayout llout = Activity.FindViewById<LinearLayout>(Resource.Id.mainlayout);
			popupView = inflater.Inflate(Resource.Layout.PopupWithHeader, llout);
			tvPopupHeader = popupView.FindViewById<TextView>(Resource.Id.tvHeader);
			lst = popupView.FindViewById<ListView>(Resource.Id.listViewPopup);
			// The popup is dismissed first. The row is then routed by the current popupType, and
			// EnableSave re-checks all three sections after every pick.
			lst.ItemClick += delegate(object sender2, AdapterView.ItemClickEventArgs ee) {
				popupWindow.Dismiss();
				switch(popupType) {
					case 0: SetCallType(ee.Position); break; //call type
					case 1: SetPhoneNumber(ee.Position); break; //phone number
					case 2: SetContactedType(ee.Position); break; //contacted
					case 3: SetTaskType(ee.Position); break; //task type
					case 4: SetUser(ee.Position); break; //user
					case 5: SetEmailTemplate(ee.Position); break; //templates
					case 6: SetAppointmentType(ee.Position); break; //appt type
					// Cases 4 and 7 both go to SetUser, which branches on popupType itself to
					// decide whether the task or the appointment gets the user.
					case 7: SetUser(ee.Position); break; //appt sales person user
				}
				EnableSave();
			};

			// A customer counts as phoneless only when all three numbers are null or empty.
			noPhones = string.IsNullOrEmpty(Customer.CellPhone) && string.IsNullOrEmpty(Customer.DayPhone) && string.IsNullOrEmpty(Customer.EvePhone);
			if(noPhones) {
				NumberDialedCode = "O";
			}
			else {
				// The list outlives the view, so a rebuilt view starts it afresh.
				phoneNumbers.Clear();
				if(!string.IsNullOrEmpty(Customer.CellPhone)) {
					phoneNumbers.Add(new Lookup() { Id = "C", Name = "cell-" + Utils.FormatPhone(Customer.CellPhone) });
				}
				if(!string.IsNullOrEmpty(Customer.DayPhone)) {
					phoneNumbers.Add(new Lookup() { Id = "D", Name = "day- " + Utils.FormatPhone(Customer.DayPhone) });
				}
				if(!string.IsNullOrEmpty(Customer.EvePhone)) {
					phoneNumbers.Add(new Lookup() { Id = "E", Name = "eve- " + Utils.FormatPhone(Customer.EvePhone) });
				}
				// "Other" (Id "O") is always appended last, so the list holds between two and four
				// entries whenever the customer has any phone.
				phoneNumbers.Add(new Lookup() { Id = "O", Name = "Other" });
			}
			return view;
		}

		public void OnTabReselected(Android.App.ActionBar.Tab tab, Android.App.FragmentTransaction ft) { }

		/// <summary>
		/// Expects the tab's Tag to hold the page index. The pager jumps there without animation,
		/// and only when it already exists.
		/// </summary>
		public void OnTabSelected(Android.App.ActionBar.Tab tab, Android.App.FragmentTransaction ft) {
			selectedTab = (int)tab.Tag;
			if(vp != null) {
				vp.SetCurrentItem(selectedTab, false);
			}
		}

		public void OnTabUnselected(Android.App.ActionBar.Tab tab, Android.App.FragmentTransaction ft) { }

		/// <summary>
		/// Pager adapter with three fixed pages. Each call to InstantiateItem inflates one page and
		/// writes its widgets into the parent's fields, so those fields refer to the most recently
		/// built instance of that page.
		/// </summary>
		public class MyAdapter : PagerAdapter {

			private CommonCallLogFragment parent;
			/// <summary>
			/// Display names copied from parent.phoneNumbers for the Dialed popup. It stays null
			/// when the customer has no phones, but the Dialed handler returns early in that case.
			/// </summary>
			private string[] phones;

			public MyAdapter(CommonCallLogFragment parent) {
				this.parent = parent;
			}

			public override int Count {
				get { return 3; }
			}

			public override bool IsViewFromObject(View view, Java.Lang.Object obj) {
				// Matches because InstantiateItem returns the same LinearLayout it adds to the
				// pager.
				return view == (LinearLayout)obj;
			}

			public override Java.Lang.Object InstantiateItem(View container, int position) {

				LinearLayout layout = new LinearLayout(parent.Activity);
				layout.Orientation = Orientation.Vertical;
				layout.LayoutParameters = new LinearLayout.LayoutParams(-1, -1);

				LayoutInflater inflater = (LayoutInflater)App.RootActivity.GetSystemService(Context.LayoutInflaterService);
				// Position 0 is the call log, 1 the task and 2 the appointment. The layout and the
				// button container id are chosen together for the same page.
				int resId = position == 0 ? Resource.Layout.CallLogListItemCall : (position == 1 ? Resource.Layout.CallLogListItemTask : Resource.Layout.CallLogListItemAppt);
				int inflateId = position == 0 ? Resource.Id.llButlerCallLog : (position == 1 ? Resource.Id.llButlerTask : Resource.Id.llButlerAppt);
				View row = inflater.Inflate(resId, null);
				LinearLayout ll = row.FindViewById<LinearLayout>(inflateId);
				layout.AddView(row);

				if(position == 0) { //call log
					View v = Utils.RenderButton(ll, inflater, 0, "Call Type", string.Empty, delegate(int tag) {
						//if this is a message, then don't allow editing.
						if(parent.Message == null) {
							parent.popupType = 0; //call type popup
							parent.popupWindow = Utils.DisplayPopup(parent.tvCallType, parent.tvPopupHeader, parent.popupView, parent.view, "Call Type", parent.callTypeItems, false, parent.lst);
						}
					});
					parent.tvCallType = v.FindViewById<TextView>(Resource.Id.tvFirstString);
					// Restores the label when CallType was set before the page was built.
					if(parent.CallType.HasValue) {
						parent.tvCallType.Text = parent.callTypeItems[parent.callTypeIndex];
					}
					else {
						parent.tvCallType.Text = "Select Call Type";
					}
					parent.viewDialedButton = Utils.RenderButton(ll, inflater, 0, "Dialed", string.Empty, delegate(int tag) {
						if(parent.noPhones) {
							return;
						}
						if(parent.Message != null) {
							return;
						}
						parent.popupType = 1; //phone number popup
						parent.popupWindow = Utils.DisplayPopup(parent.tvDialed, parent.tvPopupHeader, parent.popupView, parent.view, "Dialed", phones, false, parent.lst);
					});
					if(!parent.noPhones) {
						phones = new string[parent.phoneNumbers.Count];
						for(int i = 0;i < phones.Length;i++) {
							phones[i] = parent.phoneNumbers[i].Name;
						}
					}
					//default to other
					parent.tvDialed = parent.viewDialedButton.FindViewById<TextView>(Resource.Id.tvFirstString);
					// No phones shows "Other". A blank NumberDialedCode shows "Select Phone #".
					// Otherwise the code is looked up: "Other" is shown as is, a phone shows its
					// name without the prefix, and a code with no match shows "Other".
					parent.tvDialed.Text = !parent.noPhones ?
					(!string.IsNullOrWhiteSpace(parent.NumberDialedCode) ?
					((parent.phoneNumbers.Where(p => p.Id == parent.NumberDialedCode).Select(p => p.Name == "Other" ? p.Name : p.Name.Substring(5)).FirstOrDefault()) ??
					"Other") : "Select Phone #") : "Other";

					//default to unknown
					parent.viewContactedButton = Utils.RenderButton(ll, inflater, 0, "Contacted?", string.Empty, delegate(int tag) {
						parent.popupType = 2; //contacted popup
						parent.popupWindow = Utils.DisplayPopup(parent.tvContacted, parent.tvPopupHeader, parent.popupView, parent.view, "Contacted?", parent.contacted, false, parent.lst);
					});
					parent.tvContacted = parent.viewContactedButton.FindViewById<TextView>(Resource.Id.tvFirstString);
					parent.tvContacted.Text = "Contacted?";

					//timestamp
					row.FindViewById<TextView>(Resource.Id.txtTimePostedHeader).Text = "Call Time   " + DateTime.Now.ToShortTimeString();

					//complete task
					parent.chkCallLogComplete = row.FindViewById<CheckBox>(Resource.Id.checkAssignmentComplete);
					// The Complete checkbox only has meaning when the call is tied to a task id.
					parent.chkCallLogComplete.Visibility = parent.GlobalCustomerTaskId > 0 ? ViewStates.Visible : ViewStates.Gone;

					//description
					parent.tvCallLogNote = row.FindViewById<TextView>(Resource.Id.txtDescriptionTextBox);
					// Re-checks saving on each edit, because an outbound call log needs a
					// non-blank note.
					parent.tvCallLogNote.AfterTextChanged += delegate {
						parent.EnableSave();
					};
					parent.imgCallLogComplete = row.FindViewById<ImageView>(Resource.Id.imgCallLogComplete);
				}
				else if(position == 1) { //tasks

					//task type popup
					View vtaskType = Utils.RenderButton(ll, inflater, 0, "Task Type", "Select Task Type", delegate(int tag) {
						parent.popupType = 3; //task type popup
						parent.popupWindow = Utils.DisplayPopup(parent.tvTaskType, parent.tvPopupHeader, parent.popupView, parent.view, "Task Type", parent.taskTypeItems, false, parent.lst);
					});
					parent.tvTaskType = vtaskType.FindViewById<TextView>(Resource.Id.tvFirstString);
					parent.tvTaskType.Text = "Select Task Type";

					//user popup
					View vuser = Utils.RenderButton(ll, inflater, 0, "For*", "?", delegate(int tag) {
						parent.popupType = 4; //user popup
						parent.LoadUsers();
					});
					parent.tvSalesPerson = vuser.FindViewById<TextView>(Resource.Id.tvFirstString);
					parent.tvSalesPerson.Text = "Select Salesperson";

					//email template popup
					parent.viewEmailButton = Utils.RenderButton(ll, inflater, 0, "Template", "Select Email Template", delegate(int tag) {
						parent.popupType = 5; //template popup
						parent.SetupTemplate();
					});
					// Hidden until the Email task type is picked in SetTaskType.
					parent.viewEmailButton.Visibility = ViewStates.Gone;
					parent.tvEmailTemplate = parent.viewEmailButton.FindViewById<TextView>(Resource.Id.tvFirstString);
					parent.tvEmailTemplate.Text = "Select Email Template";

					//date, time
					View viewDateTime = inflater.Inflate(Resource.Layout.ButtonsDateTime, null);
					ll.AddView(viewDateTime);
					parent.tvDateTask = viewDateTime.FindViewById<TextView>(Resource.Id.txtDate);
					parent.tvDateTask.Text = "Select Date";
					parent.tvTimeTask = viewDateTime.FindViewById<TextView>(Resource.Id.txtTime);
					parent.tvTimeTask.Text = "Select Time";
					// Mode 1 sends the picked date and time to the task fields.
					parent.tvDateTask.Click += delegate { parent.SelectDate(1); };
					parent.tvTimeTask.Click += delegate { parent.SelectTime(1); };

					//task description
					parent.chkTaskImportant = row.FindViewById<CheckBox>(Resource.Id.checkImportant);
					parent.tvTaskNote = row.FindViewById<TextView>(Resource.Id.txtBoxDescription);
					parent.tvTaskNote.AfterTextChanged += delegate {
						parent.EnableSave();
					};
					parent.imgTaskComplete = row.FindViewById<ImageView>(Resource.Id.imgTaskComplete);
				}
				else if(position == 2) { //appts

					//appt type popup
					View vapptType = Utils.RenderButton(ll, inflater, 0, "Appt Type", "Select Appt Type", delegate(int tag) {

						parent.popupType = 6; //appt type popup
						parent.SetupAppointmentType();
					});
					parent.tvApptType = vapptType.FindViewById<TextView>(Resource.Id.tvFirstString);
					parent.tvApptType.Text = "Select Appt Type";

					//user popup
					View vuser = Utils.RenderButton(ll, inflater, 0, "For*", "Selec", delegate(int tag) {
						parent.popupType = 7; //appt user popup
						parent.LoadUsers();
					});
					parent.tvApptPerson = vuser.FindViewById<TextView>(Resource.Id.tvFirstString);
					parent.tvApptPerson.Text = "Select Saleserson";

					//date, time
					View viewDateTimeAppt = inflater.Inflate(Resource.Layout.ButtonsDateTime, null);
					ll.AddView(viewDateTimeAppt);
					parent.tvDateAppt = viewDateTimeAppt.FindViewById<TextView>(Resource.Id.txtDate);
					parent.tvDateAppt.Text = "Select Date";
					parent.tvTimeAppt = viewDateTimeAppt.FindViewById<TextView>(Resource.Id.txtTime);
					parent.tvTimeAppt.Text = "Select Time";
					// Mode 2 sends the picked date and time to the appointment fields.
					parent.tvDateAppt.Click += delegate { parent.SelectDate(2); };
					parent.tvTimeAppt.Click += delegate { parent.SelectTime(2); };

					//notes
					parent.tvApptNote = row.FindViewById<TextView>(Resource.Id.txtApptNote);
					parent.tvApptDescription = row.FindViewById<TextView>(Resource.Id.txtApptSubject);
					parent.imgApptComplete = row.FindViewById<ImageView>(Resource.Id.imgApptComplete);
				}

				// The page is inserted into the pager directly at child index 0. DestroyItem later
				// removes the same layout.
				parent.vp.AddView(layout, 0);
				return layout;
			}

			public override Java.Lang.ICharSequence GetPageTitleFormatted(int p0) {
				// Titles are indexed by page position, which is always 0, 1 or 2.
				string[] stitle = new string[] { "Call Log", "Create Task", "Create Appointment" };
				return new Android.Text.SpannableString(stitle[p0]);
			}

			public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object obj) {
				parent.vp.RemoveView((LinearLayout)obj);
			}

			private void SetCallType() {

			}
		}

		/// <summary>
		/// Saves each ready section in turn and stops at the first failure, leaving earlier saves
		/// in place. The toast names what was saved: with the call log and appointment ready it
		/// reads "Call log, appointment was saved", and with only the task it reads "Task was
		/// saved".
		/// </summary>
		private async void DoSave() {
			if(saveInProgress) {
				return;
			}
			//check the logic for the save button
			if(!canSaveCallLog && !canSaveCallTask && !canSaveCallAppt) {
				return;
			}
			saveInProgress = true;
			XHUD.HUD.Show("Saving Data", -1, MaskType.None);
			//save call log
			string toastMsg = string.Empty;
			if(canSaveCallLog) {
				bool success = await SaveCallLog();
				if(!success) {
					Utils.RestFailureCheck();
					XHUD.HUD.Dismiss();
					saveInProgress = false;
					return;
				}
				toastMsg = "Call log";
			}
			if(canSaveCallTask) {
				bool success = await SaveTask();
				if(!success) {
					Utils.RestFailureCheck();
					XHUD.HUD.Dismiss();
					saveInProgress = false;
					return;
				}
				if(toastMsg != string.Empty) {
					toastMsg += ", task";
				}
				else {
					toastMsg = "Task";
				}
			}
			if(canSaveCallAppt) {
				bool success = await SaveAppointment();
				if(!success) {
					Utils.RestFailureCheck();
					XHUD.HUD.Dismiss();
					saveInProgress = false;
					return;
				}
				if(toastMsg != string.Empty) {
					toastMsg += ", appointment";
				}
				else {
					toastMsg = "Appointment";
				}
			}
			toastMsg += " was saved";
			XHUD.HUD.Dismiss();
			// Only a fully successful run asks the dashboard to reload.
			if(CustomerDashboard != null) {
				CustomerDashboard.NeedToReload = true;
			}
			Utils.DisplayGlobalMessage(toastMsg);
			Utils.HideKeyboard();
			Utils.RemoveCustomActionBarView();
			Utils.PopFragment(this);
		}

		/// <summary>
		/// Recomputes the three can-save flags from the current picks. It then shows each page's
		/// completion icon and enables Done when at least one section is ready.
		/// </summary>
		private void EnableSave() {
			// Outbound calls need a dialed code, a contacted answer and a non-blank note. For a
			// customer with no phones the dialed code is already "O", so only the other two are
			// needed.
			if(callTypeIndex == 0) { //outbound calls require more info
				var hasContacted = contactedCode != null;
				var hasNumberDialed = !string.IsNullOrWhiteSpace(NumberDialedCode);
				var hasNote = !string.IsNullOrWhiteSpace(tvCallLogNote.Text);
				canSaveCallLog = hasNumberDialed && hasContacted && hasNote;
			} //inbound calls do not, though
			else if(callTypeIndex == 1) {
				canSaveCallLog = true;
			}
			else {
				canSaveCallLog = false;
			}

			// A task needs a type, a picked date and time, a user and a non-empty note. An
			// appointment needs no note.
			canSaveCallTask = (taskTypeIndex != -1 && dateSet[1] && timeSet[1] && selectedUserId != -1 && !string.IsNullOrEmpty(tvTaskNote.Text));
			canSaveCallAppt = (appointmentTypeId != -1 && dateSet[2] && timeSet[2] && selectedAppointmentUserId != -1);

			// Icons are null-checked because a page may not have been built by the adapter yet.
			if(imgCallLogComplete != null) {
				imgCallLogComplete.Visibility = canSaveCallLog ? ViewStates.Visible : ViewStates.Invisible;
			}
			if(imgTaskComplete != null) {
				imgTaskComplete.Visibility = canSaveCallTask ? ViewStates.Visible : ViewStates.Invisible;
			}
			if(imgApptComplete != null) {
				imgApptComplete.Visibility = canSaveCallAppt ? ViewStates.Visible : ViewStates.Invisible;
			}
			bool allOK = (canSaveCallLog || canSaveCallTask || canSaveCallAppt);

			if(currentSaveState == allOK) {
				return;
			}
			currentSaveState = allOK;
			Utils.MakeActionBarDoneActive(actionBarButtons, allOK);
		}

		/// <summary>
		/// The Dialed and Contacted buttons are shown only for outbound calls (row 0) and are
		/// hidden for inbound.
		/// </summary>
		private void SetCallType(int row) {
			tvCallType.Text = callTypeItems[row];
			callTypeIndex = row;
			viewDialedButton.Visibility = callTypeIndex == 0 ? ViewStates.Visible : ViewStates.Gone;
			viewContactedButton.Visibility = callTypeIndex == 0 ? ViewStates.Visible : ViewStates.Gone;
		}

		/// <summary>
		/// The row indexes phoneNumbers directly, because the popup's phones array was copied from
		/// it in the same order.
		/// </summary>
		private void SetPhoneNumber(int row) {
			tvDialed.Text = phoneNumbers[row].Name == "Other" ? "Other" : phoneNumbers[row].Name.Substring(5);
			NumberDialedCode = phoneNumbers[row].Id;
		}

		private void SetContactedType(int row) {
			tvContacted.Text = contacted[row];
			contactedCode = contacted[row].Substring(0, 1);
		}

		/// <summary>
		/// Maps the popup row to a TASK_TYPE in the same order as taskTypeItems.
		/// </summary>
		private void SetTaskType(int row) {
			tvTaskType.Text = taskTypeItems[row];
			taskTypeIndex = row;
			switch(taskTypeIndex) {
				case 0: taskType = TASK_TYPE.GENERIC; break;
				case 1: taskType = TASK_TYPE.ALERT; break;
				case 2: taskType = TASK_TYPE.EMAIL; break;
				case 3: taskType = TASK_TYPE.OUTGOING_CALL; break;
			}
			viewEmailButton.Visibility = (taskType == TASK_TYPE.EMAIL) ? ViewStates.Visible : ViewStates.Gone;
		}

		/// <summary>
		/// Reads the tapped entry from the adapter that SelectUser installed, because that adapter
		/// groups and sorts the users differently from the users list.
		/// </summary>
		private void SetUser(int row) {
			ListItemValue<int> l = (ListItemValue<int>)((lst.Adapter).GetItem(row));
			switch(popupType) {
				case 4: //tasks
					tvSalesPerson.Text = l.Text;
					selectedUserId = l.Value;
					break;
				case 7: //appt
					tvApptPerson.Text = l.Text;
					selectedAppointmentUserId = l.Value;
					break;
			}
		}

		/// <summary>
		/// Loads the sales reps only when Global has none, and caches them in Global so later
		/// popups skip the network. A null result runs RestFailureCheck and opens no popup.
		/// </summary>
		private async void LoadUsers() {
			// see if we have to load users.
			if(!Global.HasSalesReps) {

				XHUD.HUD.Show("Loading Users", -1, MaskType.None);
				var lUsers = await User.Load();
				XHUD.HUD.Dismiss();
				if(lUsers != null) {
					// convert to global.
					Global.SalesReps = lUsers;
					SelectUser();
				}
				else {
					Utils.RestFailureCheck();
				}
				return;
			}
			SelectUser();
		}

		/// <summary>
		/// Opens the popup with no items, then replaces its adapter with the sorted users grouped
		/// into sections by GetSortedData.
		/// </summary>
		private void SelectUser() {
			if(users == null) {
				users = new List<KeyValuePair<string, int>>();
				foreach(var u in Global.SalesReps) {
					users.Add(new KeyValuePair<string, int>(u.FullName, u.UserID));
				}
				users.Sort(CompareByLabel);
			}
			var items = new ListItemCollection<ListItemValue<int>>();
			foreach(var u in users) {
				items.Add(new ListItemValue<int>(u.Key, u.Value));
			}
			popupWindow = Utils.DisplayPopup(tvSalesPerson, tvPopupHeader, popupView, view, "Sales Person", null, true, this.lst);
			lst.Adapter = CreateAdapter(items.GetSortedData());
		}

		/// <summary>
		/// Like SetUser, it reads the template from the sectioned adapter installed by
		/// SelectTemplate.
		/// </summary>
		private void SetEmailTemplate(int row) {
			ListItemValue<int> l = (ListItemValue<int>)((lst.Adapter).GetItem(row));
			tvEmailTemplate.Text = l.Text;
			dealerILMTemplateID = l.Value;
		}

		/// <summary>
		/// Uses the same caching pattern as LoadUsers, but stores the templates in
		/// Global.EmailTemplates.
		/// </summary>
		private async void SetupTemplate() {
			if(!Global.HasEmailTemplates) {

				XHUD.HUD.Show("Loading Email Templates", -1, MaskType.None);
				var lTemplates = await EmailTemplate.Load();
				XHUD.HUD.Dismiss();

				if(lTemplates != null) {
					Global.EmailTemplates = lTemplates;
					SelectTemplate();
				}
				else {
					Utils.RestFailureCheck();
				}
				return;
			}
			SelectTemplate();
		}

		private void SelectTemplate() {
			if(templates == null) {
				templates = new List<KeyValuePair<string, int>>();
				foreach(var u in Global.EmailTemplates) {
					templates.Add(new KeyValuePair<string, int>(u.TemplateName, u.DealerILMTemplateID));
				}
				templates.Sort(CompareByLabel);
			}
			var items = new ListItemCollection<ListItemValue<int>>();
			foreach(var u in templates) {
				items.Add(new ListItemValue<int>(u.Key, u.Value));
			}
			// Sets popupType itself, so a row tap is routed to SetEmailTemplate even after the
			// async load.
			popupType = 5;
			popupWindow = Utils.DisplayPopup(tvEmailTemplate, tvPopupHeader, popupView, view, "Email Template", null, true, this.lst);
			lst.Adapter = CreateAdapter(items.GetSortedData());
		}

		/// <summary>
		/// Orders entries by label with string.CompareTo, which is culture-sensitive.
		/// </summary>
		private static int CompareByLabel(KeyValuePair<string, int> a, KeyValuePair<string, int> b) {
			return a.Key.CompareTo(b.Key);
		}

		/// <summary>
		/// Creates one adapter section per dictionary key, in key order, and shows each section's
		/// items with the multiple-choice row layout.
		/// </summary>
		private SeparatedListIndexerAdapter CreateAdapter<K>(Dictionary<string, List<K>> sortedObjects)
			where K : IHasLabel, IComparable<K> {
			SeparatedListIndexerAdapter ret = new SeparatedListIndexerAdapter(Activity);
			foreach(var d in sortedObjects.OrderBy(de => de.Key)) {
				string section = d.Key;
				List<K> values = d.Value;
				ret.AddSection(section, new ArrayAdapter<K>(Activity, Resource.Layout.SimpleListItemMultipleChoice, values));
			}
			return ret;
		}

		/// <summary>
		/// Loads appointment types only when Global lacks them and caches them there. A null result
		/// runs RestFailureCheck and shows no popup.
		/// </summary>
		private async void SetupAppointmentType() {
			if(!Global.HasAppointmentTypes) {

				XHUD.HUD.Show("Loading Appt. Types", -1, MaskType.None);
				var lApptTypes = await Lookup.Load(LOOKUP_TYPE.APPOINTMENT_TYPE);
				XHUD.HUD.Dismiss();

				if(lApptTypes != null) {
					Global.AppointmentTypes = lApptTypes;
					SelectAppointmentType();
				}
				else {
					Utils.RestFailureCheck();
				}
				return;
			}
			SelectAppointmentType();
		}

		private void SelectAppointmentType() {
			if(apptTypes == null) {
				apptTypes = new string[Global.AppointmentTypes.Count];
				for(int i = 0;i < apptTypes.Length;i++) {
					apptTypes[i] = Global.AppointmentTypes[i].Name;
				}
			}
			popupType = 6;
			popupWindow = Utils.DisplayPopup(tvApptType, tvPopupHeader, popupView, view, "Select Appt Type", apptTypes, false, lst);
		}

		private void SetAppointmentType(int row) {
			tvApptType.Text = Global.AppointmentTypes[row].Name;
			// The Lookup Id is a string, and Int32.Parse throws a FormatException if it isn't
			// numeric.
			appointmentTypeId = Int32.Parse(Global.AppointmentTypes[row].Id);
		}

		/// <summary>
		/// Opens the picker on the section's stored date. The month is reduced by one because
		/// Android's DatePickerDialog counts months from zero.
		/// </summary>
		private void SelectDate(int mode) {
			dateMode = mode;
			DateTime d = DateTime.Now;
			switch(mode) {
				case 1: d = dtTaskDate; break;
				case 2: d = dtApptDate; break;
			}
			DatePickerDialog dialog = new DatePickerDialog(Activity, OnDateSet, d.Year, d.Month - 1, d.Day);
			dialog.Show();
		}

		private void SelectTime(int mode) {
			dateMode = mode;
			DateTime? time = null;
			switch(mode) {
				case 1: time = dtTaskTime; break;
				case 2: time = dtApptTime; break;
			}
			int minutes = DateTime.Now.Minute;
			// With a stored time, the dialog starts there. Otherwise the hour and minute come from
			// Utils.NextHourBlock and Utils.NextFifteenMinuteBlock applied to the current minute.
			int h = time != null ? ((DateTime)time).Hour : Utils.NextHourBlock(minutes);
			int m = time != null ? ((DateTime)time).Minute : Utils.NextFifteenMinuteBlock(minutes);
			// The last argument false makes the dialog use 12-hour display.
			TimePickerDialog dialog = new TimePickerDialog(Activity, OnTimeSet, h, m, false);
			dialog.Show();
		}

		/// <summary>
		/// Combines the picked date with the section's remembered time, or with the default time
		/// when none was picked, by building a string and parsing it with the current culture. A
		/// task time of 3:30 PM keeps 3:30 PM on the new date.
		/// </summary>
		void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e) {
			dateSet[dateMode] = true;
			int minutes = DateTime.Now.Minute;
			var time = Utils.NextHourBlock(minutes) + ":" + Utils.NextFifteenMinuteBlock(minutes);
			if(dateMode == 1) {
				if(dtTaskTime != null) {
					time = dtTaskTime.Value.ToShortTimeString();
				}
				dtTaskDate = DateTime.Parse(e.Date.ToShortDateString() + " " + time);
				tvDateTask.Text = dtTaskDate.ToLongDateString();
			}
			else if(dateMode == 2) {
				if(dtApptTime != null) {
					time = dtApptTime.Value.ToShortTimeString();
				}
				dtApptDate = DateTime.Parse(e.Date.ToShortDateString() + " " + time);
				tvDateAppt.Text = dtApptDate.ToLongDateString();
			}
			EnableSave();
		}

		/// <summary>
		/// Replaces the time part of the section's stored date with the picked hour (0 to 23) and
		/// minute. It also records the time, so a later date pick keeps it.
		/// </summary>
		void OnTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e) {
			timeSet[dateMode] = true;
			if(dateMode == 1) {
				dtTaskDate = DateTime.Parse(dtTaskDate.ToShortDateString() + " " + e.HourOfDay + ":" + e.Minute);
				dtTaskTime = DateTime.Parse(dtTaskDate.ToShortDateString() + " " + e.HourOfDay + ":" + e.Minute);
				tvTimeTask.Text = dtTaskDate.ToShortTimeString();
			}
			else if(dateMode == 2) {
				dtApptDate = DateTime.Parse(dtApptDate.ToShortDateString() + " " + e.HourOfDay + ":" + e.Minute);
				dtApptTime = DateTime.Parse(dtTaskDate.ToShortDateString() + " " + e.HourOfDay + ":" + e.Minute);
				tvTimeAppt.Text = dtApptDate.ToShortTimeString();
			}
			EnableSave();
		}

		/// <summary>
		/// Takes one of two paths. With a Message, it updates that message and then completes its
		/// task. Without one, it logs a new PhoneCall.
		/// </summary>
		private async Task<bool> SaveCallLog() {
			//update an existing message log
			if(Message != null) {
				Message.AutoLeadID = Customer.AutoLeadId;
				Message.MessageContent = tvCallLogNote.Text;
				Message.MessageField1 = NumberDialedCode;
				Message.MessageField2 = contactedCode;
				if(CallType != null) {
					// Inbound maps to message type 5 and Outbound to 6. With no call type, the
					// existing type is left unchanged.
					switch(CallType) {
						case LorleTro.Models.CallType.Inbound: {
								Message.LeadMessageTypeID = 5;
								break;
							}
						case LorleTro.Models.CallType.Outbound: {
								Message.LeadMessageTypeID = 6;
								break;
							}
					}
				}
				// The task is completed only after the message save succeeds, and the completion
				// result becomes the method's result.
				bool b = await AutoLeadMessage.SaveMessage(Message);
				if(b) {
					return await AutoLeadMessage.CompleteVctTask(Message.AutoLeadMessageID);
				}
				else {
					return false;
				}
			}
			//if its a new message log
			else {
				// Builds the call from the current picks. CompleteTask comes from the checkbox
				// even when the checkbox is hidden.
				PhoneCall p = new PhoneCall { GlobalCustomerID = Customer.GlobalCustomerID, AutoLeadID = Customer.AutoLeadId, NumberDialedCode = NumberDialedCode, CustomerContactedCode = contactedCode, Note = tvCallLogNote.Text, CompleteTask = chkCallLogComplete.Checked, CallDateTimeUTC = DateTime.Now };
				if(GlobalCustomerTaskId > 0) {
					p.GlobalCustomerTaskID = GlobalCustomerTaskId;
				}
				// The raw popup index is sent: 0 for Outbound, 1 for Inbound.
				p.Type = callTypeIndex;

				return await PhoneCall.LogCall(p);
			}
		}

		/// <summary>
		/// A template id is sent only for the Email row. Every other type sends null.
		/// </summary>
		private async Task<bool> SaveTask() {
			TASK_TYPE taskType = TASK_TYPE.GENERIC;
			int? templateId = null;
			switch(taskTypeIndex) {
				case 0: taskType = TASK_TYPE.GENERIC; break;
				case 1: taskType = TASK_TYPE.ALERT; break;
				case 2: taskType = TASK_TYPE.EMAIL; templateId = dealerILMTemplateID; break;
				case 3: taskType = TASK_TYPE.OUTGOING_CALL; break;
			}
			TaskSave t = new TaskSave {
				GlobalCustomerID = Customer.GlobalCustomerID,
				GlobalCustomerTaskTypeID = (int)taskType,
				Important = chkTaskImportant.Checked,
				Note = tvTaskNote.Text,
				AssignedUserID = selectedUserId,
				AssignedUserType = string.Empty,
				DealerILMTemplateID = templateId,
				TaskDateUTC = dtTaskDate
			};

			return await VinTask.Save(t);
		}

		/// <summary>
		/// dtApptDate is marked as local time and converted to UTC. A 2 PM local start in a UTC-5
		/// zone is sent as 7 PM UTC.
		/// </summary>
		private async Task<bool> SaveAppointment() {
			var c = new GlobalCustomerAppointmentBase();
			c.GlobalCustomerAppointmentTypeID = appointmentTypeId;
			c.GlobalCustomerID = Customer.GlobalCustomerID;
			c.StartTimeUTC = System.DateTime.SpecifyKind(dtApptDate, DateTimeKind.Local).ToUniversalTime();
			c.AssignedToUserID = selectedAppointmentUserId;
			c.Subject = tvApptDescription.Text;
			c.Memo = tvApptNote.Text;
			return await GlobalCustomerAppointmentBase.Save(c);
		}
	}
}
