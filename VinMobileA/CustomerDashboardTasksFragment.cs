/*
 * Shows a customer's tasks in two lists: the active ones (status "A") and the full set returned by
 * VinTask.Load as history. LoadData fills both adapters; the active list holds Clone() copies of
 * the status "A" items. A tap on an active row, through either the list's ItemClick or the
 * adapter's Clicked event, reaches DismissTask, which dispatches by task type. Appointment and
 * other tasks are dismissed on the server, email tasks open an email composer, and phone tasks go
 * to CompletePhoneTask. After a dismissal the row is removed and a new adapter is built and
 * subscribed; OnDestroyView unsubscribes ListClicked from the current adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;


using VinMobileA.Views.Common;
using LorleTro.Common;
using LorleTro.Models;

namespace VinMobileA
{
	public class CustomerDashboardTasksFragment : TaskListBaseFragment
	{
		public int GlobalCustomerId;
		/// <summary>
		/// Indexes in this list match row positions in lstTasks, so it must change in step with the
		/// adapter.
		/// </summary>
		private List<VinTask> tasks = new List<VinTask>();
		private List<VinTask> taskHistory;

		private ListView lstTasks;
		private ListView lstTaskHistory;
		
		public CustomerDashboardTasksFragment()
		{
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Returns no view while the app is clearing its back stack.
			if (App.BackStackClearInProgress) return null;

			var view = Init(inflater, container, Resource.Layout.CustomerDashboardTaskListingsFragment,
		                   	"Active Tasks - " + Customer.FirstName + " " + Customer.LastName,
		                   	ActionBarNavigationMode.Standard, true);

			lstTasks = view.FindViewById<ListView> (Resource.Id.lstTasks);
			lstTaskHistory = view.FindViewById<ListView> (Resource.Id.lstTaskHistory);

			lstTasks.ItemClick += (sender, e) => { DismissTask(e.Position); };

			LoadData ();

			return view;
		}

		public override void OnResume ()
		{
			var main = (MainActivity) App.RootActivity;
			main.ShowHideSearchMenu (true);

			Activity.ActionBar.Title = "Active Tasks - " + Customer.FirstName + " " + Customer.LastName;

			base.OnResume ();
		}

		private async void LoadData ()
		{
			// The HUD dismissal that follows runs on both success and failure.
			var response = await VinTask.Load (GlobalCustomerId, true);

			XHUD.HUD.Dismiss ();

			if (response != null) 
			{
				// History gets every returned task, active ones included, and its adapter is built
				// with asDismissed: true.
				taskHistory = response;
		
				tasks = response
					.Where (t => t.Status == "A" )
						.Select (t => (VinTask) t.Clone() ).ToList ();
			
				// disable any tasks that this user isn't allowed to dismiss
				if (!Global.IsManagerOrAdmin) 
				{
					// For example, with current user 12, a task whose AssignedUserID is 7 gets
					// Disabled = true, and DismissTask then ignores it; managers and admins keep
					// every task enabled.
					foreach (var task in tasks) 
					{
						task.Disabled = task.AssignedUserID != Global.CurrentUserId;
					}
				}

				// Only the active list subscribes to Clicked, so history rows get no click
				// handling here.
				lstTasks.Adapter = new UserAlertTaskDetailAdapter(Activity, Resource.Layout.ListRowUserAlertTaskDetailTemplateRecyclerStyle, tasks);
				(lstTasks.Adapter as UserAlertTaskDetailAdapter).CustomerTasks = true;
				(lstTasks.Adapter as UserAlertTaskDetailAdapter).Clicked += ListClicked;

				lstTaskHistory.Adapter = new UserAlertTaskDetailAdapter(Activity, Resource.Layout.ListRowUserAlertTaskDetailTemplateRecyclerStyle, taskHistory, asDismissed: true);
				(lstTaskHistory.Adapter as UserAlertTaskDetailAdapter).CustomerTasks = true;
			} 
			else 
			{
				Utils.RestFailureCheck ();
			}
		}


		public override void OnDestroyView ()
		{
			base.OnDestroyView ();

			// The null checks cover a view whose data never loaded, so no adapter was ever set.
			if (lstTasks != null && lstTasks.Adapter != null) 
			{
				(lstTasks.Adapter as UserAlertTaskDetailAdapter).Clicked -= ListClicked;
			}
		}


		void ListClicked (object sender, int row)
		{
			DismissTask (row);
		}

		void DismissTask (int row)
		{
			// Disabled rows return early, and task types other than the five checked below do
			// nothing.
			var task = tasks[row];
			if (task.Disabled)
				return;

			if (task.GlobalCustomerTaskTypeID == (int) VinNotificationTaskType.Appointment ||
			    task.GlobalCustomerTaskTypeID == (int) VinNotificationTaskType.Other) 
			{
				DismissTask (task, row);
			} 
			else if (task.GlobalCustomerTaskTypeID == (int) VinNotificationTaskType.Email ||
			         task.GlobalCustomerTaskTypeID == (int) VinNotificationTaskType.SummaryEmail) 
			{
				CompleteEmailTask (task);
			}
			else if (task.GlobalCustomerTaskTypeID == (int) VinNotificationTaskType.Phone)
			{
				CompletePhoneTask(task);
			}
		}

		
		/// <summary>
		/// Takes the row as well as the task so the toast text and the removal refer to the tapped
		/// entry.
		/// </summary>
		private async void DismissTask (VinTask task, int row)
		{
			XHUD.HUD.Show ("Dismissing Task", -1, XHUD.MaskType.Clear);
			bool response = await VinTask.Dismiss (task.GlobalCustomerTaskID);
			XHUD.HUD.Dismiss ();
			
			if (response) 
			{
				XHUD.HUD.Dismiss ();
				var messageText = tasks[row].TaskTypeName + " for customer " + Customer.FirstName + " " + Customer.LastName + " dismissed at " + DateTime.Now.ToString();
				Utils.DisplayGlobalMessage (messageText, ToastLength.Short);
				// The task is removed from the list before the fresh adapter is built, so row
				// positions stay aligned with what is shown.
				tasks.RemoveAt (row);
				lstTasks.Adapter = new UserAlertTaskDetailAdapter(Activity, Resource.Layout.ListRowUserAlertTaskDetailTemplateRecyclerStyle, tasks);
				(lstTasks.Adapter as UserAlertTaskDetailAdapter).CustomerTasks = true;
				(lstTasks.Adapter as UserAlertTaskDetailAdapter).Clicked += ListClicked;
				lstTasks.InvalidateViews ();
			}
			else
			{
				Utils.RestFailureCheck ();
			}
		}
		
		private void CompleteEmailTask (VinTask task)
		{
			// Both email kinds need a customer address; without one an alert is shown and nothing
			// is sent.
			if (String.IsNullOrEmpty (Customer.Email))
			{
				Utils.DisplayAlertDialog("No Email Address Defined", "You must edit the customer and set an email address.");
				return;
			}

			// A summary email replies to the customer's last message; other email tasks open with
			// an empty subject and body, and with template id 0 when none is set.
			if (task.GlobalCustomerTaskTypeID == (int) VinNotificationTaskType.SummaryEmail) 
			{
				LoadEmail(task);
			}
			else
			{
				Utils.SendEmail(FragmentManager, task.GlobalCustomerID, task.AutoLeadID, task.GlobalCustomerTaskID, task.DealerILMTemplateID ?? 0,
				                Customer.FirstName + " " + Customer.LastName, Customer.Email, string.Empty, string.Empty);
			}
		}

		private async void LoadEmail(VinTask task)
		{
			XHUD.HUD.Show("Loading Email...", -1, XHUD.MaskType.Clear);
			var response = await Email.LoadLastCustomerReply(task.GlobalCustomerID);

			XHUD.HUD.Dismiss();

			if (response != null) 
			{
				// The reply header comes first, followed by the body with literal backslash
				// sequences stripped. The two-character pairs go first, then single ones, then any
				// stray backslash, so a literal "Hi\r\nThanks" becomes "HiThanks".
				string body = Utils.CreateEmailReplyHeader(response.From, response.MessageTimeUTC) + response.Body.Replace("\\r\\n", String.Empty).Replace("\\r", String.Empty).Replace("\\n", String.Empty).Replace("\\", String.Empty);

				Utils.SendEmail(FragmentManager, task.GlobalCustomerID, task.AutoLeadID, task.GlobalCustomerTaskID, task.DealerILMTemplateID ?? 0,
				                Customer.FirstName + " " + Customer.LastName, Customer.Email, response.Subject, body);
			} 
			else 
			{
				Utils.RestFailureCheck ();
			}
		}
	}
}
