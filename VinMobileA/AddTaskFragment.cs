/*
 * Android fragment that collects a new task for one customer and saves it through VinTask.Save.
 * The task has a type, an assigned salesperson, an optional email template, a date, a time, an
 * importance flag and a note. OnCreateView builds the form and wires each control. Every picker
 * callback updates the shared fields and then calls EnableSave, which switches the action-bar Done
 * button on or off. A single popup list is reused for task type, salesperson and template, and
 * popupType tells PopupCallback how to read the chosen row.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.Content;
using Android.OS;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Util;
using Android.Text.Style;
using Android.Text;
using Android.Text.Method;

using LorleTro.Common;
using LorleTro.Enums;
using LorleTro.Models;

using HUD = XHUD.HUD;

namespace VinMobileA
{
    public class AddTaskFragment : Fragment
    {
        /// <summary>
        /// Customer the new task belongs to; SaveTask copies it into the TaskSave.
        /// </summary>
        public int GlobalCustomerId;

        /// <summary>
        /// Optional caller; after a save or cancel its NeedToReload flag tells it whether to
        /// refresh.
        /// </summary>
        public CustomerDashboardFragment CustomerDashboard;

        View view, actionBarButtons, popupView;

        #region PopupWindow Variables

        PopupWindow popupWindow;
        TextView tvPopupHeader;
        EditText txtNote;

        #endregion

        TASK_TYPE taskType;
        DateTime dtTask = DateTime.Now;
        DateTime? dtTime;
        TextView tvDate, tvTime;
        /// <summary>
        /// -1 marks "not chosen yet". A selectedUserId of -1 blocks saving, and a
        /// dealerILMTemplateID of -1 is sent as no template.
        /// </summary>
        int taskTypeIndex = -1, hour = -1, minute = -1, dealerILMTemplateID = -1, selectedUserId = -1;
        CheckBox chkImportant;

        /// <summary>
        /// Order matters: PopupCallback maps row 0..3 to GENERAL_TASK, ALERT, EMAIL and PHONE in
        /// this order.
        /// </summary>
        string[] items = new string[] { "Generic", "Alert", "Email", "Phone" };
        /// <summary>
        /// Title labels of the three popup buttons, indexed 0 task type, 1 salesperson, 2 template.
        /// </summary>
        TextView[] tvButton = new TextView[3];

        ListView lst;
        int popupType; // 0 taskType, 1 user, 2 template
        View viewEmailButton;

        /// <summary>
        /// Blocks a second Done tap while the awaited save is running; SaveTask clears it whatever
        /// the result.
        /// </summary>
        bool saveInProgress;
        /// <summary>
        /// Last state pushed to the Done button, so EnableSave only touches the action bar when the
        /// state changes.
        /// </summary>
        bool currentSaveState;

        /// <summary>
        /// Sorted label/id pairs built once from Global on the first open, then reused for later
        /// opens.
        /// </summary>
        protected List<KeyValuePair<string, int>> users { get; private set; }
        protected List<KeyValuePair<string, int>> templates { get; private set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.fragment_addTask, container, false);

            currentSaveState = false;

            ((MainActivity)App.RootActivity).ShowHideSearchMenu(false);

            actionBarButtons = Utils.SetupActionBarCancelDone(inflater, container);

            actionBarButtons.FindViewById(Resource.Id.llActionBarDoneContainer).Click += (sender, e) =>
            {
                // Mirrors the EnableSave check. The date and time labels still showing their
                // placeholder text means nothing has been picked.
                if (saveInProgress || tvDate.Text == "Select Date" || tvTime.Text == "Select Time" || selectedUserId == -1 || string.IsNullOrEmpty(txtNote.Text))
                    return;

                saveInProgress = true;

                SaveTask();
            };

            actionBarButtons.FindViewById(Resource.Id.ibActionBarCancel).Click += (sender, e) =>
            {
                // Cancelling added nothing, so the dashboard is told not to reload.
                if (CustomerDashboard != null)
                    CustomerDashboard.NeedToReload = false;

                Utils.DisplayGlobalMessage("Task not added");

                Utils.HideKeyboard();
                Utils.RemoveCustomActionBarView();
                Utils.PopFragment(this);
            };

            // Done starts disabled, which matches currentSaveState being false.
            Utils.MakeActionBarDoneActive(actionBarButtons, false);

            LinearLayout l = view.FindViewById<LinearLayout>(Resource.Id.llMainContainer);

            View groupView = Utils.RenderButton(l, inflater, 0, "Task Type", "Select Task Type", (int tag) => { DisplayTaskType(); });
            tvButton[0] = groupView.FindViewById<TextView>(Resource.Id.tvBtnTitle);
            tvButton[0].Text = "Select Task Type";

            // The first tap fetches users when Global has none; after that, the list cached in
            // Global is shown directly.
            groupView = Utils.RenderButton(l, inflater, 1, "For*", "Select Salesperson", (int tag) => { if (!Global.HasSalesReps) LoadUsers(); else SelectUser(); });
            tvButton[1] = groupView.FindViewById<TextView>(Resource.Id.tvBtnTitle);
            tvButton[1].Text = "Select Sales Person";

            viewEmailButton = Utils.RenderButton(l, inflater, 2, "Template", "Select Email Template", (int tag) => { if (!Global.HasEmailTemplates) LoadTemplates(); else SelectTemplate(); });
            // Hidden until PopupCallback sees the Email task type chosen.
            viewEmailButton.Visibility = ViewStates.Gone;
            tvButton[2] = viewEmailButton.FindViewById<TextView>(Resource.Id.tvBtnTitle);
            tvButton[2].Text = "Select Email Template";

            View vDateTime = inflater.Inflate(Resource.Layout.include_addtask_datetime, null);
            l.AddView(vDateTime);

            tvDate = vDateTime.FindViewById<TextView>(Resource.Id.tvDate);
            tvDate.Text = "Select Date";

            tvTime = vDateTime.FindViewById<TextView>(Resource.Id.tvTime);
            tvTime.Text = "Select Time";

            chkImportant = view.FindViewById<CheckBox>(Resource.Id.chkImportant);

            tvDate.Click += (sender, e) =>
            {
                DatePickerDialog datePickerDialog;
                // DatePickerDialog takes a zero-based month, so March (3) is passed as 2.
                datePickerDialog = new DatePickerDialog(this.Activity, OnDateSet, dtTask.Year, dtTask.Month - 1, dtTask.Day);
                datePickerDialog.Show();
            };

            tvTime.Click += (sender, e) =>
            {
                int minutes = DateTime.Now.Minute;
                // With no time picked yet, the dialog is preset from the current minute through
                // the Utils block helpers; afterwards it reopens at the chosen time.
                int hours = dtTime.HasValue ? dtTime.Value.Hour : Utils.NextHourBlock(minutes);
                int mins = dtTime.HasValue ? dtTime.Value.Minute : Utils.NextFifteenMinuteBlock(minutes);

                TimePickerDialog timePickerDialog;
                timePickerDialog = new TimePickerDialog(this.Activity, OnTimeSet, hours, mins, false);
                timePickerDialog.Show();
            };

            LinearLayout llBackdrop = this.Activity.FindViewById<LinearLayout>(Resource.Id.llBackdrop);
            // Inflating with a non-null root attaches the popup layout to the backdrop. The header
            // and list are then found inside it.
            popupView = inflater.Inflate(Resource.Layout.include_popup_list, llBackdrop);

            tvPopupHeader = popupView.FindViewById<TextView>(Resource.Id.tvPopupHeader);

            txtNote = view.FindViewById<EditText>(Resource.Id.txtNote);
            txtNote.AfterTextChanged += (sender, e) => EnableSave();

            lst = popupView.FindViewById<ListView>(Resource.Id.listMain);

            // The popup is closed before the row is handled; the row is the position clicked in
            // whichever list is showing.
            lst.ItemClick += (sender2, ee) =>
            {
                popupWindow.Dismiss();
                PopupCallback(ee.Position);
            };

            return view;
        }

        /// <summary>
        /// Builds a TaskSave from the form fields and awaits the server call. On success it flags
        /// the dashboard for reload and pops this fragment. On failure it leaves the form open so
        /// Done can be tapped again.
        /// </summary>
        async void SaveTask()
        {
            HUD.Show("Saving Task");

            TaskSave tasksave = new TaskSave();
            tasksave.GlobalCustomerID = GlobalCustomerId;
            tasksave.GlobalCustomerTaskTypeID = (int)taskType;
            tasksave.Important = chkImportant.Checked;
            tasksave.Note = txtNote.Text;
            tasksave.AssignedUserID = selectedUserId;
            tasksave.AssignedUserType = string.Empty;
            // -1 becomes null, so no template is sent.
            tasksave.DealerILMTemplateID = dealerILMTemplateID > -1 ? dealerILMTemplateID : default(int?);
            // dtTask holds the picked date combined with the picked time (see OnDateSet and
            // OnTimeSet).
            tasksave.TaskDateUTC = dtTask;

            bool result = await VinTask.Save(tasksave);

            HUD.Dismiss();
            // Cleared before the result is checked, so a failed save can be retried.
            saveInProgress = false;

            if (result)
            {
                if (CustomerDashboard != null)
                    CustomerDashboard.NeedToReload = true;

                Utils.DisplayGlobalMessage("Task added");

                Utils.HideKeyboard();
                Utils.RemoveCustomActionBarView();
                Utils.PopFragment(this);
            }
            else
                Utils.RestFailureCheck();
        }

        private void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // A time picked earlier is kept on the new date.
            dtTask = dtTime.HasValue ? e.Date.Add(dtTime.Value.TimeOfDay) : e.Date;
            tvDate.Text = dtTask.ToShortDateString();

            EnableSave();
        }

        private void OnTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            hour = e.HourOfDay;
            minute = e.Minute;

            // Rebuilds the date plus time by formatting and parsing. For 14 and 5 the text becomes
            // "<short date> 14:5". dtTime keeps the same value so OnDateSet and the time dialog
            // can reuse the chosen time.
            dtTask = DateTime.Parse(dtTask.ToShortDateString() + " " + hour + ":" + minute);
            dtTime = DateTime.Parse(dtTask.ToShortDateString() + " " + hour + ":" + minute);

            tvTime.Text = dtTask.ToShortTimeString();

            EnableSave();
        }

        #region Task Type

        private void DisplayTaskType()
        {
            // The task-type list is the fixed items array, passed straight to DisplayPopup.
            popupType = 0;

            popupWindow = Utils.DisplayPopup(tvButton[0], tvPopupHeader, popupView, view, "Task Type", items, false, lst);
        }

        #endregion

        #region User

        /// <summary>
        /// Ascending order by display label.
        /// </summary>
        static int CompareByLabel(KeyValuePair<string, int> a, KeyValuePair<string, int> b) { return a.Key.CompareTo(b.Key); }

        /// <summary>
        /// Fetches users, stores them in Global so later taps skip the fetch, then opens the
        /// picker. A null result goes to the shared REST failure handling.
        /// </summary>
        async void LoadUsers()
        {
            HUD.Show("Loading Users");

            List<User> users = await User.Load();

            HUD.Dismiss();

            if (users != null)
            {
                Global.SalesReps = users;

                SelectUser();
            }
            else
                Utils.RestFailureCheck();
        }

        private void SelectUser()
        {
            // Built only on the first call, so later changes to Global.SalesReps are not picked up
            // by this fragment.
            if (users == null)
            {
                users = new List<KeyValuePair<string, int>>();

                foreach (User user in Global.SalesReps)
                    users.Add(new KeyValuePair<string, int>(user.FullName, user.UserID));

                users.Sort(CompareByLabel);
            }

            ListItemCollection<ListItemValue<int>> lUser = new ListItemCollection<ListItemValue<int>>();
            foreach (KeyValuePair<string, int> item in users)
                lUser.Add(new ListItemValue<int>(item.Key, item.Value));

            popupType = 1;

            popupWindow = Utils.DisplayPopup(tvButton[1], tvPopupHeader, popupView, view, "Sales Person", null, true, lst);

            // GetSortedData groups entries into labelled sections, and CreateAdapter turns them
            // into the list's adapter after the popup is shown.
            lst.Adapter = CreateAdapter(lUser.GetSortedData());
        }

        #endregion

        #region Templates

        /// <summary>
        /// Same flow as LoadUsers, but for email templates stored in Global.EmailTemplates.
        /// </summary>
        async void LoadTemplates()
        {
            HUD.Show("Loading Email Templates");

            List<EmailTemplate> templates = await EmailTemplate.Load();

            HUD.Dismiss();

            if (templates != null)
            {
                Global.EmailTemplates = templates;

                SelectTemplate();
            }
            else
                Utils.RestFailureCheck();
        }

        private void SelectTemplate()
        {
            // Cached like users: name and DealerILMTemplateID pairs, sorted by name once.
            if (templates == null)
            {
                templates = new List<KeyValuePair<string, int>>();

                foreach (EmailTemplate template in Global.EmailTemplates)
                    templates.Add(new KeyValuePair<string, int>(template.TemplateName, template.DealerILMTemplateID));

                templates.Sort(CompareByLabel);
            }

            ListItemCollection<ListItemValue<int>> lTemplate = new ListItemCollection<ListItemValue<int>>();
            foreach (KeyValuePair<string, int> item in templates)
                lTemplate.Add(new ListItemValue<int>(item.Key, item.Value));

            popupType = 2;

            popupWindow = Utils.DisplayPopup(tvButton[2], tvPopupHeader, popupView, view, "Email Template", null, true, lst);

            lst.Adapter = CreateAdapter(lTemplate.GetSortedData());
        }

        #endregion

        /// <summary>
        /// Adds one section per dictionary key, ordered by key, each backed by an ArrayAdapter over
        /// that key's entries.
        /// </summary>
        private SeparatedListIndexerAdapter CreateAdapter<K>(Dictionary<string, List<K>> sortedObjects) where K : IHasLabel, IComparable<K>
        {
            SeparatedListIndexerAdapter adapter = new SeparatedListIndexerAdapter(this.Activity);

            foreach (KeyValuePair<string, List<K>> kvp in sortedObjects.OrderBy(de => de.Key))
            {
                string key = kvp.Key;
                List<K> entries = kvp.Value;

                adapter.AddSection(key, new ArrayAdapter<K>(this.Activity, Resource.Layout.row_item_list, entries));
            }

            return adapter;
        }

        private void PopupCallback(int row)
        {
            // For task type the row is a direct index into items. For users and templates the row
            // is read back through the list's current adapter.
            if (popupType == 0)
            {
                taskTypeIndex = row;
                tvButton[0].Text = items[taskTypeIndex];

                switch (taskTypeIndex)
                {
                    case 0: taskType = TASK_TYPE.GENERAL_TASK; break;
                    case 1: taskType = TASK_TYPE.ALERT; break;
                    case 2: taskType = TASK_TYPE.EMAIL; break;
                    case 3: taskType = TASK_TYPE.PHONE; break;
                }

                // Shows the template button only while Email is the chosen type.
                viewEmailButton.Visibility = taskType == TASK_TYPE.EMAIL ? ViewStates.Visible : ViewStates.Gone;
            }
            else
                if (popupType == 1)
                {
                    // The adapter is the sectioned one set in SelectUser, so GetItem(row) returns
                    // the ListItemValue holding the name and user id.
                    ListItemValue<int> li = (ListItemValue<int>)lst.Adapter.GetItem(row);

                    tvButton[1].Text = li.Text;
                    selectedUserId = li.Value;
                }
                else
                    if (popupType == 2)
                    {
                        ListItemValue<int> li = (ListItemValue<int>)lst.Adapter.GetItem(row);

                        tvButton[2].Text = li.Text;
                        dealerILMTemplateID = li.Value;
                    }

            // Every popup choice can change whether saving is allowed.
            EnableSave();
        }

        void EnableSave()
        {
            // Done is enabled only when a date, a time, a salesperson and a non-empty note are all
            // present.
            bool done = !(tvDate.Text == "Select Date" || tvTime.Text == "Select Time" || selectedUserId == -1 || string.IsNullOrEmpty(txtNote.Text));

            if (currentSaveState == done)
                return;

            currentSaveState = done;

            Utils.MakeActionBarDoneActive(actionBarButtons, done);
        }
    }
}
