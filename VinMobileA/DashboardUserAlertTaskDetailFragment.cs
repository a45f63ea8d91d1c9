/*
 * Shows one customer's alert details above a list of that customer's tasks, and acts on a tapped
 * task according to its type. OnCreateView fills the header fields from Task and wires row taps.
 * OnResume calls LoadData every time. LoadData fetches the tasks, binds a new adapter, subscribes
 * ListClicked, and then loads the customer into Customer. Row taps and the adapter's Clicked event
 * both reach DismissTask(int). DismissTask(int) dismisses the task on the server, starts an email
 * or starts a call. The email paths read Customer, which is only set once the second load in
 * LoadData finishes.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Widget;
using LorleTro.Common;
using LorleTro.Models;
using System.Threading.Tasks;
using Android.Views;
using Android.OS;
using VinMobileA.Views.Common;
using XHUD;

namespace VinMobileA
{
    public class DashboardUserAlertTaskDetailFragment : TaskListBaseFragment
    {
        /// <summary>
        /// Must be set before the view is created, because OnCreateView and LoadData read it
        /// without a null check.
        /// </summary>
        public TaskCustomer Task;
        TextView tvHeader;
        /// <summary>
        /// Filled by LoadData in adapter order, so a list row index selects the matching task here.
        /// </summary>
        List<VinTask> tasks;
        ListView lst;
        public string Title = "Alerts";

        public DashboardUserAlertTaskDetailFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // While the back stack is being cleared, no layout is built and the fragment gets no
            // view.
            if (App.BackStackClearInProgress)
            {
                return null;
            }

            var layout = Init(inflater, container, Resource.Layout.DashboardUserAlertTaskDetail, Title);
            
            var tvName = layout.FindViewById<TextView>(Resource.Id.tvName);
            tvName.Text = Task.CustomerFullName;
            // Tapping the name opens the customer dashboard for the same GlobalCustomerID as this
            // alert.
            tvName.Click += (sender, e) =>
            {
                var dashboard = new CustomerDashboardFragment
                {
                    GlobalCustomerId = Task.GlobalCustomerID
                };

                Utils.PushFragment(FragmentManager, dashboard);
            };

            var tvVehDes = layout.FindViewById<TextView>(Resource.Id.tvVehDes);
            tvVehDes.Text = Task.Vehicle;
            var tvLeadStatus = layout.FindViewById<TextView>(Resource.Id.tvLeadStatus);
            tvLeadStatus.Text = Task.LeadStatus;
            var tvSource = layout.FindViewById<TextView>(Resource.Id.tvLeadSource);
            tvSource.Text = Task.LeadSource;
            var tvLastAct = layout.FindViewById<TextView>(Resource.Id.tvLastUpdated);
            tvLastAct.Text = Task.LastUpdatedUTC.ToString();
            var tvLeadAge = layout.FindViewById<TextView>(Resource.Id.tvLeadAge);
            tvLeadAge.Text = Task.LeadAge.ToString();
            tvHeader = layout.FindViewById<TextView>(Resource.Id.tvHeader);
            lst = layout.FindViewById<ListView>(Resource.Id.lstTasks);
            // Item taps and the adapter's Clicked event both go through DismissTask, so either
            // path acts on the task at that row.
            lst.ItemClick += (sender, e) =>
            {
                DismissTask(e.Position);
            };

            return layout;
        }

        public override void OnResume()
        {
            Activity.ActionBar.Title = Title;
            ((MainActivity)App.RootActivity).ShowHideSearchMenu(true);
            base.OnResume();
            // Runs on every resume, so coming back to this fragment fetches the tasks and customer
            // again and replaces the adapter.
            LoadData();
        }

        public override void OnDestroyView()
        {
            // Removes the handler that LoadData attached; the null checks cover a view destroyed
            // before any data arrived.
            if (lst != null && lst.Adapter != null)
            {
                ((UserAlertTaskDetailAdapter)lst.Adapter).Clicked -= ListClicked;
            }
            base.OnDestroyView();
        }

        async void LoadData()
        {
            HUD.Show("Getting Data");
            var tasksList = await VinTask.Load(Task.GlobalCustomerID);
            HUD.Dismiss();

            // A null list means the request failed, and then no adapter is bound.
            if (tasksList != null)
            {
                tasks = tasksList;
                UpdateTaskCount();
                lst.Adapter = new UserAlertTaskDetailAdapter(Activity, Resource.Layout.DashboardUserAlertTaskDetailItem, tasks, false);
                // attach the clicked event
                ((UserAlertTaskDetailAdapter)lst.Adapter).Clicked += ListClicked;
            }
            else
            {
                Utils.RestFailureCheck();
            }

            //We need to get the customer info for the task so we are making the customer call here

            var customer = await Customer.Load(Task.GlobalCustomerID);
            if (customer != null)
            {
                // Until this completes, Customer keeps its previous value, and CompleteEmailTask
                // and LoadEmail read it for the name and address.
                Customer = customer;
            }
            else
            {
                Utils.RestFailureCheck();
            }
        }

        void ListClicked (object sender, int row)
        {
            DismissTask(row);
        }

        void DismissTask(int row)
        {
            // Relies on tasks having been loaded, because the row is used directly as an index.
            var task = tasks[row];

            // Any type id other than 1, 2, 4, 5 or 6 falls through with no action.
            if (task.GlobalCustomerTaskTypeID == 6 || task.GlobalCustomerTaskTypeID == 5) // MP Text Msg or Facebook
            {
                DismissTask(task, row);
            }
            else if (task.GlobalCustomerTaskTypeID == 2 || task.GlobalCustomerTaskTypeID == 4) // incoming or outgoing email
            {
                CompleteEmailTask(task);
            }
            else if (task.GlobalCustomerTaskTypeID == 1) // phone
            {
                CompletePhoneTask(task);
            }
        }

        /// <summary>
        /// Only after the server confirms the dismissal are the message shown and the task removed
        /// from both the adapter and tasks. The header count is then refreshed.
        /// </summary>
        async void DismissTask(VinTask task, int row)
        {
            HUD.Show("Dismissing Task");
            var dismissed = await VinTask.Dismiss(task.GlobalCustomerTaskID);
            HUD.Dismiss();

            if (dismissed)
            {
                HUD.Dismiss();
                // The task itself, not its row at tap time, is read after the await.
                var message = task.TaskTypeName + " for customer " + Task.CustomerFullName + " dismissed at " + DateTime.Now;
                Utils.DisplayGlobalMessage(message);

                var adapter = (UserAlertTaskDetailAdapter) lst.Adapter;
                adapter.Remove(task);
                adapter.NotifyDataSetChanged();
                tasks.Remove(task);

                UpdateTaskCount();
            }
            else
            {
                Utils.RestFailureCheck();
            }
        }

        void CompleteEmailTask(VinTask task)
        {
            // Both email branches send to Customer.Email, so a missing address stops here with an
            // alert.
            if (string.IsNullOrEmpty(Customer.Email))
            {
                Utils.DisplayAlertDialog("No Email Address Defined", "You must edit the customer and set an email address.");
                return;
            }
            // Type 4 fills the compose screen with the customer's last reply; type 2 opens it with
            // no subject or body.
            if (task.GlobalCustomerTaskTypeID == 4) // outgoing
            {
                LoadEmail(task);
            }
            else // incoming
            {
                // A null DealerILMTemplateID is passed as 0.
                Utils.SendEmail(FragmentManager, task.GlobalCustomerID, task.AutoLeadID, task.GlobalCustomerTaskID, task.DealerILMTemplateID ?? 0, Customer.FirstName + " " + Customer.LastName, Customer.Email);
            }
        }

        async void LoadEmail(VinTask task)
        {
            HUD.Show("Loading Email...");
            var email = await Email.LoadLastCustomerReply(task.GlobalCustomerID);
            HUD.Dismiss();
            if (email != null)
            {
                // Strips literal escape text, not real line breaks. For example, the text
                // Thanks\r\nBob becomes ThanksBob. The pairs are removed before lone backslashes,
                // because stripping backslashes first would leave stray r and n letters.
                var body = Utils.CreateEmailReplyHeader(email.From, email.MessageTimeUTC) + email.Body.Replace("\\r\\n", string.Empty).Replace("\\r", string.Empty).Replace("\\n", string.Empty).Replace("\\", string.Empty);
                Utils.SendEmail(FragmentManager, task.GlobalCustomerID, task.AutoLeadID, task.GlobalCustomerTaskID, task.DealerILMTemplateID ?? 0, Customer.FirstName + " " + Customer.LastName, Customer.Email, email.Subject, body);
            }
            else
            {
                Utils.RestFailureCheck();
            }
        }

        void UpdateTaskCount()
        {
            // With 0 or 1 task the header reads " Task"; with 3 it reads " Tasks (3 total)".
            tvHeader.Text = " Task";
            if (tasks.Count > 1)
                tvHeader.Text += "s (" + tasks.Count + " total)";
        }

        void ShowNotification()
        {
        }
    }
}
