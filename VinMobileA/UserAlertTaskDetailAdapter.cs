/*
 * List adapter that renders VinTask items in one of two row layouts. CustomerTasks chooses the
 * layout and the view ids it uses. Each row shows a date, the creator, a type icon, HTML notes in
 * a WebView and, for customer tasks, the assignee and an optional status. Disabled tasks are drawn
 * in grey with a faded icon. Touches on the notes WebView are passed to the Clicked event together
 * with the row position.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using LorleTro.Models;
using System.Collections.Generic;
using Android.Webkit;
using Android.Views.Animations;
using Android.Text;
using Android.Graphics;

namespace VinMobileA
{
	public class UserAlertTaskDetailAdapter : ArrayAdapter<VinTask>
	{
		/// <summary>
		/// asDismissed controls whether customer-task rows show a status label; it has no effect on
		/// alert rows.
		/// </summary>
		public UserAlertTaskDetailAdapter(Context context, int textViewResourceId, List<VinTask> _items, bool asDismissed = false)
			: base(context, textViewResourceId, _items)
		{
			Owner = (Activity)context;
			Tasks = _items;
			this.showStatus = asDismissed;
		}

		public event EventHandler<int> Clicked;

		//Owner object to get UI based devatils
		public Activity Owner { get; set; }

		//The array to hold the collection of items
		public List<VinTask> Tasks;
		/// <summary>
		/// Must be set before the first GetView call. Recycled rows are inflated from one layout,
		/// and switching this flag later would look up ids the reused rows do not have.
		/// </summary>
		public bool CustomerTasks;
		private bool showStatus = false;

		public override View GetView(int position, View convertView, ViewGroup parent)
		{

			var view = convertView; //re-use an existing view, if one is available

			if (view == null) //otherwise create a new one
			{
				var vi = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
				view = vi.Inflate(CustomerTasks ? Resource.Layout.CustomerDashboardTaskItem : Resource.Layout.AlertTaskDetailItem, null);
			}

			// Past the end of Tasks, the row is returned without being filled, so it may still
			// show a recycled task.
			if (position >= Tasks.Count)
				return view;

			//Get the current item from the Items
			var item = Tasks[position];

			//resourceIds
			int resDate = CustomerTasks ? Resource.Id.customerDetailsTaskTime : Resource.Id.alertTaskDetailTaskTime;
			int resCreateBy = CustomerTasks ? Resource.Id.customerDashTaskCreatedBy : Resource.Id.alertTaskDetailTaskCreatedBy;
			int resImg = CustomerTasks ? Resource.Id.customerDetailsTaskImg : Resource.Id.alertTaskDetailTaskImg;
			int resNotes = CustomerTasks ? Resource.Id.customerDashTaskNote : Resource.Id.alertTaskDetailTaskNotes;

			//Populate all sub items with a value
			TextView tDate = view.FindViewById<TextView>(resDate);
			// The date is formatted from TaskDateUTC as it is, with no time-zone conversion.
			tDate.Text = item.TaskDateUTC.ToShortDateString() + " " + item.TaskDateUTC.ToShortTimeString();
			if (item.Disabled)
				tDate.SetTextColor(Color.Rgb(200, 200, 200));
			else
				tDate.SetTextColor(Color.Rgb(0, 0, 0));

			TextView tUser = view.FindViewById<TextView>(resCreateBy);
			tUser.Text = "Created By: " + item.CreatedByUserFullName;
			if (item.Disabled)
				tUser.SetTextColor(Color.Rgb(200, 200, 200));
			else
				tUser.SetTextColor(Color.Rgb(3, 139, 217));

			ImageView i = view.FindViewById<ImageView>(resImg);
			// A type name not listed here leaves whatever image the row already had.
			switch (item.TaskTypeName)
			{
				case "Phone":
					i.SetImageResource(item.Important ? Resource.Drawable.activity_phone_critical : Resource.Drawable.activity_phone);
					break;
				case "Email":
					i.SetImageResource(item.Important ? Resource.Drawable.activity_email_critical : Resource.Drawable.activity_email);
					break;
				case "Mail Letter":
					i.SetImageResource(item.Important ? Resource.Drawable.activity_mail_critical : Resource.Drawable.activity_mail);
					break;
				case "Email Reply":
					i.SetImageResource(item.Important ? Resource.Drawable.activity_email_reply_critical : Resource.Drawable.activity_email_reply);
					break;
				case "Alert":
					i.SetImageResource(item.Important ? Resource.Drawable.activity_alert_critical : Resource.Drawable.activity_alert);
					break;
				case "Generic Task":
					i.SetImageResource(item.Important ? Resource.Drawable.activity_generic_critical : Resource.Drawable.activity_generic);
					break;
			}
			i.Focusable = false;
			// Mutate gives this icon its own drawable state, so fading a disabled task (alpha 70
			// of 255) does not fade other rows that share the same resource.
			i.Drawable.Mutate().SetAlpha(item.Disabled ? 70 : 255);
			i.Invalidate();


			WebView notes = view.FindViewById<WebView>(resNotes);

			//html needed to support notes with embedded emails in them that were getting cut off
			if (!string.IsNullOrEmpty(item.Note))
				item.Note = item.Note.Replace("\\r\\n", "<BR>");
			else
				item.Note = string.Empty;


			notes.LoadDataWithBaseURL(null, item.Note, "text/html", "UTF-8", null);

			notes.SetLayerType(LayerType.Software, null);
			notes.Settings.CacheMode = CacheModes.NoCache;
			notes.Settings.SetRenderPriority(WebSettings.RenderPriority.High);

			notes.Focusable = false;
			notes.Clickable = false;
			// A new listener is attached each time, so a recycled row reports its current position
			// rather than the one it was built for.
			notes.SetOnTouchListener(new MyOnTouchListener(this, position));

			if (CustomerTasks)
			{
				TextView tsp = view.FindViewById<TextView>(Resource.Id.customerDetailsTaskSalesRep);
				tsp.Text = "Assigned To: " + item.SalesPersonFullName;
				if (item.Disabled)
					tsp.SetTextColor(Color.Rgb(200, 200, 200));
				else
					tsp.SetTextColor(Color.Rgb(3, 139, 217));
				
				TextView tStatus = view.FindViewById<TextView>(Resource.Id.customerDashTaskStatus);
				if (showStatus)
				{
					// Codes A, I, M, D and C set both the text and the colour. Any other code
					// leaves the label as the recycled row had it.
					if (item.Status == "A")
					{
						tStatus.Text = "Active";
                        tStatus.SetTextColor(Color.Rgb(0, 128, 212));
					}
					else if (item.Status == "I" //missed
							 || item.Status == "M" //merged
							 || item.Status == "D") //dismissed
					{
						if (item.Status == "I")
							tStatus.Text = "Missed";
						if (item.Status == "M")
							tStatus.Text = "Merged";
						if (item.Status == "D")
							tStatus.Text = "Dismissed";

                        tStatus.SetTextColor(Color.Rgb(212, 0,  0));
					}
					else if (item.Status == "C")
					{
						tStatus.Text = "Completed";
                        tStatus.SetTextColor(Color.Rgb(113, 209, 0));
					}
				}
				else
				{
					tStatus.Text = string.Empty;
				}
			}

			return view;
		}

		/// <summary>
		/// Converts a finger-up on the notes WebView into the adapter's Clicked event.
		/// </summary>
		internal class MyOnTouchListener : Java.Lang.Object, View.IOnTouchListener
		{
			UserAlertTaskDetailAdapter controller;
			int position;

			public MyOnTouchListener(UserAlertTaskDetailAdapter c, int pos)
			{
				controller = c;
				position = pos;
			}

			public bool OnTouch(View v, MotionEvent e)
			{
				if (e.Action == MotionEventActions.Up)
				{
					// Raised with a null sender, so handlers must rely on the position argument
					// alone.
					if (controller.Clicked != null)
						controller.Clicked(null, position);
				}

				// Returns false, so the WebView still receives and handles the touch.
				return false;
			}

			#region Not Used
			public bool OnDown(Android.Views.MotionEvent e)
			{
				return true;
			}

			public void OnLongPress(Android.Views.MotionEvent e)
			{
			}

			public bool OnScroll(Android.Views.MotionEvent e1, Android.Views.MotionEvent e2, float distanceX, float distanceY)
			{
				return true;
			}

			public void OnShowPress(Android.Views.MotionEvent e)
			{
			}

			public bool OnSingleTapUp(Android.Views.MotionEvent e)
			{
				return false;
			}
			#endregion
		}


	}
}
