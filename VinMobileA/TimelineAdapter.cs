using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using LorleTro.Models;

namespace VinMobileA
{
	/// <summary>
	/// Rows of a customer's timeline: title, date, author and a description. A note shows its text
	/// only when NoteVisible; an appointment shows its subject and status, and on the customer
	/// dashboard the customer's contact details as well.
	/// </summary>
	public class TimelineAdapter : BaseAdapter<TimelineItem>
	{
		private readonly Context context;
		private readonly int layoutResId;
		private readonly Customer customer;
		private readonly List<TimelineItem> items;

		public TimelineAdapter(Context context, int layoutResId, Customer customer, List<TimelineItem> items)
		{
			this.context = context;
			this.layoutResId = layoutResId;
			this.customer = customer;
			this.items = items ?? new List<TimelineItem>();
		}

		/// <summary>
		/// True when the list is shown on the customer's own dashboard.
		/// </summary>
		public bool CustomerDashboard { get; set; }

		public override TimelineItem this[int position]
		{
			get { return items[position]; }
		}

		public override int Count
		{
			get { return items.Count; }
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = convertView ?? LayoutInflater.From(context).Inflate(layoutResId, parent, false);
			var item = items[position];
			string description = item.Description;
			var note = item as NoteTimeline;
			if (note != null)
				description = note.NoteVisible ? note.Note : string.Empty;
			var appointment = item as AppointmentTimeline;
			if (appointment != null)
			{
				description = string.Format("{0} ({1})", appointment.Subject, appointment.Status);
				if (CustomerDashboard && appointment.IsCustomerDashboard)
					description += "\n" + string.Join("\n", new[] { appointment.CustomerName, appointment.CustomerPhone, appointment.CustomerEmail });
				else if (customer != null)
					description += "\n" + customer.FirstName + " " + customer.LastName;
			}
			view.FindViewById<TextView>(Resource.Id.lblTitle).Text = item.Title;
			view.FindViewById<TextView>(Resource.Id.lblDate).Text = item.ActivityDateUTC.ToString("g");
			view.FindViewById<TextView>(Resource.Id.lblBy).Text = item.UserFullName;
			view.FindViewById<TextView>(Resource.Id.textDescription).Text = description;
			return view;
		}
	}
}
