/*
 * Builds and runs a form for creating a customer appointment. The form has an appointment-type
 * button, an optional sales-person button, date and time pickers, and description and notes
 * fields. Each picker or popup choice stores a value, then calls EnableSave, which turns the
 * action-bar Done button on only when every required value is set. Lookup lists are fetched once
 * through async loaders and then kept in shared Global lists. A single popup window and list serve
 * both choices, and popupType records which choice the next row click applies to. DoSave sends the
 * appointment, flags the parent dashboard for reload, and pops the fragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using LorleTro.Models;
using LorleTro.Enums;

namespace VinMobileA
{
    public class NewAppointmentFragment : Android.App.Fragment
    {
        View view;
        /// <summary>
        /// Parent dashboard to notify; it may be null, and both exit paths check for that before
        /// setting its reload flag.
        /// </summary>
        public CustomerDashboardFragment CustomerDashboard;
        /// <summary>
        /// When false, OnCreateView adds a sales-person button and clears the preselected current
        /// user, so a rep must be chosen before saving.
        /// </summary>
        public bool UserAppointment = true;
        public string SalesRepName;

        View actionBarButtons;

        TextView txtDescription;
        TextView txtNotes;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.NewAppointmentFragment, container, false);

            // Matches the Done button being made inactive below, so EnableSave's change check
            // starts from the real button state.
            currentSaveState = false;

            ((MainActivity)(App.RootActivity)).ShowHideSearchMenu(false);

            actionBarButtons = Utils.SetupActionBarCancelDone(inflater, container, null, null);

            actionBarButtons.FindViewById(Resource.Id.actionbar_done_button).Click += delegate
            { 
                this.DoSave(); 
            };

            actionBarButtons.FindViewById(Resource.Id.actionbar_cancel_button).Click += delegate
            {
                // Cancelling tells the dashboard that nothing changed and a reload is not needed.
                if (CustomerDashboard != null)
                {
                    CustomerDashboard.NeedToReload = false;
                }

                Utils.DisplayGlobalMessage("Appointment not saved", ToastLength.Short);
                //close the keyboard
                Utils.HideKeyboard();

                Utils.RemoveCustomActionBarView();
                Utils.PopFragment(this);
            };

            Utils.MakeActionBarDoneActive(actionBarButtons, false);

            // Own appointments default to the signed-in user, so no sales-person choice is needed.
            selectedUserId = LorleTro.Common.Global.CurrentUserId;

            LinearLayout parent = view.FindViewById<LinearLayout>(Resource.Id.parent);

            // The type list is fetched from the server only the first time; later taps reuse the
            // cached Global list.
            View button = Utils.RenderButton(parent, inflater, 0, "Appt Type", "Appointment Type", delegate(int tag)        
            {
                if (!LorleTro.Common.Global.HasAppointmentTypes)
                {
                    LoadAppointmentTypes();
                }
                else
                {
                    SelectAppointmentType();
                }
            });

            tvButton[0] = button.FindViewById<TextView>(Resource.Id.button_value);
            tvButton[0].Text = "Appointment Type";

            if (!UserAppointment)
            {
                selectedUserId = -1;
                button = Utils.RenderButton(parent, inflater, 0, "Sales Person", "Assign Sales Person", delegate(int tag)
                {
                    if (!LorleTro.Common.Global.HasSalesReps)
                    {
                        LoadUsers();
                    }
                    else
                    {
                        SelectUser();
                    }
                });

                tvButton[1] = button.FindViewById<TextView>(Resource.Id.button_value);
                tvButton[1].Text = "Assign Sales Person";
            }

            View tvDateTimeView = inflater.Inflate(Resource.Layout.DateTimeButton, null);
            parent.AddView(tvDateTimeView);

            tvDate = tvDateTimeView.FindViewById<TextView>(Resource.Id.tvDate);
            tvDate.Text = "Select Date";

            tvTime = tvDateTimeView.FindViewById<TextView>(Resource.Id.tvTime);
            tvTime.Text = "Select Time";

            tvDate.Click +=
                delegate
                {
                    // Android's date picker uses zero-based months, so the stored month is shifted
                    // down by one.
                    DatePickerDialog dlg = new DatePickerDialog(this.Activity, OnDateSet, dtAppointment.Year, dtAppointment.Month - 1, dtAppointment.Day);
                    dlg.Show();
                };

            tvTime.Click +=
                delegate
                {
                    int now = System.DateTime.Now.Minute;
                    // Before any time is picked, the dialog opens at values that Utils helpers
                    // derive from the current minute; after a pick, it reopens at that time.
                    int hour = dtTime != null ? dtTime.Value.Hour : Utils.NextHourBlock(now);
                    int minute = dtTime != null ? dtTime.Value.Minute : Utils.NextFifteenMinuteBlock(now);

                    TimePickerDialog dlg = new TimePickerDialog(this.Activity, OnTimeSet, hour, minute, false);
                    dlg.Show();
                };

            LinearLayout fragmentcontainer = this.Activity.FindViewById<LinearLayout>(Resource.Id.fragment_container);
            // With a non-null root, Inflate attaches the overlay to the container and returns the
            // container. The header and list lookups below search inside it.
            popupView = inflater.Inflate(Resource.Layout.PopupOverlay, fragmentcontainer);

            tvPopupHeader = popupView.FindViewById<TextView>(Resource.Id.popup_header);

            lst = popupView.FindViewById<ListView>(Resource.Id.popup_list);

            // One list serves both popups. The window closes first, then the row is routed by
            // popupType.
            lst.ItemClick += (sender2, ee) =>
                {
                    popupWindow.Dismiss();
                    PopupCallback(ee.Position);
                };            

            txtDescription = view.FindViewById<EditText>(Resource.Id.description);
            txtNotes = view.FindViewById<EditText>(Resource.Id.notes);

            return view;
        }

        PopupWindow popupWindow;

        /// <summary>
        /// Sales reps as (full name, user id) pairs, built and sorted once, then reused each time
        /// the popup opens.
        /// </summary>
        protected List<KeyValuePair<string, int>> users { get; private set; }
        /// <summary>
        /// Slot 0 is the appointment-type button value and slot 1 the sales-person value; slot 1 is
        /// filled only when UserAppointment is false.
        /// </summary>
        TextView[] tvButton = new TextView[2];
        /// <summary>
        /// -1 in these fields means not chosen yet, and both EnableSave and DoSave require values
        /// above -1.
        /// </summary>
        int appointmentTypeId = -1;
        int selectedUserId = -1;
        DateTime dtAppointment = DateTime.Now;
        int hour = -1;
        int minute = -1;

        /// <summary>
        /// Type names cached in the same order as Global.AppointmentTypes, so a popup row index
        /// maps straight back to that list.
        /// </summary>
        string[] apptTypes = null;

        async void LoadAppointmentTypes()
        {
            try
            {
                XHUD.HUD.Show("Loading Appt. Types", -1, XHUD.MaskType.None);

                List<Lookup> lookup = await Lookup.Load(LOOKUP_TYPE.AppointmentType);

                XHUD.HUD.Dismiss();

                if (lookup != null)
                {
                    LorleTro.Common.Global.AppointmentTypes = lookup;
                    SelectAppointmentType();
                }
                else
                {
                    Utils.RestFailureCheck();
                }
            }
            catch
            {
                XHUD.HUD.Dismiss();
            }
        }

        void SelectAppointmentType()
        {
            if (apptTypes == null)
            {
                apptTypes = new string[LorleTro.Common.Global.AppointmentTypes.Count];

                for (int i = 0; i < apptTypes.Length; i++)
                {
                    apptTypes[i] = LorleTro.Common.Global.AppointmentTypes[i].Name;
                }
            }

            // Must be set before the popup is shown, because PopupCallback reads it when a row is
            // clicked.
            popupType = 0;

            popupWindow = Utils.DisplayPopup(tvButton[0], tvPopupHeader, popupView, this.view, "Select Appt Type", apptTypes, false, lst);
        }

        /// <summary>
        /// Culture-sensitive comparison of display names, used to order reps alphabetically.
        /// </summary>
        private static int CompareByLabel(KeyValuePair<string, int> a, KeyValuePair<string, int> b)
        {
            return a.Key.CompareTo(b.Key);
        }

        async void LoadUsers()
        {
            try
            {
                XHUD.HUD.Show("Loading Users", -1, XHUD.MaskType.None);

                List<LorleTro.Models.User> users = await LorleTro.Models.User.Load();

                XHUD.HUD.Dismiss();

                if (users != null)
                {
                    LorleTro.Common.Global.SalesReps = users;
                    SelectUser();
                }
                else
                {
                    Utils.RestFailureCheck();
                }
            }
            catch
            {
                XHUD.HUD.Dismiss();
            }
        }

        void SelectUser()
        {
            if (users == null)
            {
                users = new List<KeyValuePair<string, int>>();

                foreach (User user in LorleTro.Common.Global.SalesReps)
                {
                    users.Add(new KeyValuePair<string, int>(user.FullName, user.UserID));
                }

                users.Sort(CompareByLabel);
            }

            ListItemCollection<ListItemValue<int>> list = new ListItemCollection<ListItemValue<int>>();

            foreach (KeyValuePair<string, int> user in users)
            {
                list.Add(new ListItemValue<int>(user.Key, user.Value));
            }

            popupType = 1;

            // This popup takes no string array; its list gets a sectioned adapter right after it
            // is shown.
            popupWindow = Utils.DisplayPopup(tvButton[1], tvPopupHeader, popupView, this.view, "Sales Salesperson", null, true, lst);

            lst.Adapter = CreateAdapter(list.GetSortedData());
        }

        /// <summary>
        /// Adds one ArrayAdapter section per dictionary key, with sections in ascending key order.
        /// </summary>
        private SeparatedListIndexerAdapter CreateAdapter<K>(Dictionary<string, List<K>> sortedObjects) where K : IHasLabel, IComparable<K>
        {
            SeparatedListIndexerAdapter adapter = new SeparatedListIndexerAdapter(Activity);

            var orderedSortedObjects = from de in sortedObjects
                                       orderby SectionKey(de)
                                       select de;

            foreach (KeyValuePair<string, List<K>> dictionaryEntry in orderedSortedObjects)
            {
                string key = dictionaryEntry.Key;

                List<K> sectionValues = dictionaryEntry.Value;

                adapter.AddSection(key, new ArrayAdapter<K>(this.Activity, Resource.Layout.ListItem1, sectionValues));
            }

            return adapter;
        }

        private static string SectionKey<K>(KeyValuePair<string, List<K>> de) where K : IHasLabel, IComparable<K>
        {
            return de.Key;
        }

        void PopupCallback(int row)
        {
            switch (popupType)
            {
                case 0:
                    tvButton[0].Text = LorleTro.Common.Global.AppointmentTypes[row].Name;
                    // Type ids are stored as strings, so a non-numeric id would make Int32.Parse
                    // throw here.
                    appointmentTypeId = Int32.Parse(LorleTro.Common.Global.AppointmentTypes[row].Id);
                    break;

                case 1:
                    // The rep list is sorted and split into sections, so the row is resolved
                    // through the adapter rather than the users list.
                    ListItemValue<int> item = (ListItemValue<int>)lst.Adapter.GetItem(row);
                    tvButton[1].Text = item.Text;
                    selectedUserId = item.Value;
                    break;
            }

            EnableSave();
        }

        int popupType;

        View popupView;
        TextView tvPopupHeader;
        ListView lst;

        TextView tvDate;        
        TextView tvTime;

        bool dateSet = false;

        DateTime? dtTime = null;

        /// <summary>
        /// The picker's date has a midnight time, so a time already chosen is added back onto it.
        /// </summary>
        void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // A time picked earlier is kept on the new date.
            dtAppointment = dtTime.HasValue ? e.Date.Add(dtTime.Value.TimeOfDay) : e.Date;
            tvDate.Text = dtAppointment.ToShortDateString();
            dateSet = true;

            EnableSave();
        }

        void OnTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            hour = e.HourOfDay;
            minute = e.Minute;

            // The date and time are rebuilt by formatting the date and joining the picked hour and
            // minute, then parsing the result. For example, 14 and 30 give the date text plus "
            // 14:30".
            dtAppointment = System.DateTime.Parse(dtAppointment.ToShortDateString() + " " + hour + ":" + minute);

            // Kept apart from dtAppointment so a later date change can reapply this time of day.
            dtTime = System.DateTime.Parse(dtAppointment.ToShortDateString() + " " + hour + ":" + minute);

            tvTime.Text = dtAppointment.ToShortTimeString();

            EnableSave();
        }

        public int? AutoLeadID { get; set; }
        public int GlobalCustomerId = -1;

        bool saveInProgress;

        async void DoSave()
        {
            // Guards against repeated Done taps while a save is still awaiting the server.
            if (saveInProgress)
            {
                return;
            }

            // Repeats EnableSave's rule, so a tap with incomplete input does nothing.
            if (!(dateSet && hour > -1 && minute > -1 && appointmentTypeId > -1 && selectedUserId > -1))
            {
                return;
            }

            saveInProgress = true;

            LorleTro.Models.GlobalCustomerAppointmentBase appt = new LorleTro.Models.GlobalCustomerAppointmentBase();
            appt.AutoLeadID = AutoLeadID;
            appt.GlobalCustomerAppointmentTypeID = appointmentTypeId;
            appt.GlobalCustomerID = GlobalCustomerId;
            // The picked value is device-local wall time converted to UTC. On a device at UTC+2,
            // 10:00 local is sent as 08:00.
            appt.StartTimeUTC = DateTime.SpecifyKind(dtAppointment, DateTimeKind.Local).ToUniversalTime();
            appt.AssignedToUserID = selectedUserId;
            appt.Subject = txtDescription.Text;
            appt.Memo = txtNotes.Text;

            XHUD.HUD.Show("Saving Appointment", -1, XHUD.MaskType.None);

            bool success = await GlobalCustomerAppointmentBase.Save(appt);

            // Reset before the result is checked, so a failed save can be retried with the same
            // input.
            saveInProgress = false;

            XHUD.HUD.Dismiss();

            if (success)
            {
                if (CustomerDashboard != null)
                {   
                    // Tells the dashboard to refetch so the new appointment shows up when it
                    // returns.
                    CustomerDashboard.NeedToReload = true;
                }

                Utils.DisplayGlobalMessage("Appointment saved", ToastLength.Short); 

                //close the keyboard
                Utils.HideKeyboard();

                Utils.RemoveCustomActionBarView();
                Utils.PopFragment(this);
            }
            else
            {
                Utils.RestFailureCheck();
            }
        }

        bool currentSaveState;

        /// <summary>
        /// Called after every input change. It touches the action bar only when the computed
        /// enabled state differs from the last one applied.
        /// </summary>
        void EnableSave()
        {
            bool state = dateSet && hour > -1 && minute > -1 && appointmentTypeId > -1 && selectedUserId > -1;

            if (currentSaveState == state)
            {
                return;
            }

            currentSaveState = state;
            Utils.MakeActionBarDoneActive(actionBarButtons, state);
        }
    }
}
