/*
 * Binds lead notes and history entries to list rows, each showing a title, time, author, a type
 * icon and an HTML description in a WebView. GetView reuses the ViewHolder cached in a recycled
 * view's Tag, or inflates and wires a new row and caches its holder there. The holder also keeps
 * the note the row currently shows, so the WebView's touch handler raises Clicked with that note.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using LorleTro.Models;
using Uri = Android.Net.Uri;

namespace VinMobileA
{
	public class NotesAndHistoryAdapter : ArrayAdapter<AutoLeadNotesAndHistory>
	{

		/// <summary>
		/// Raised with a null sender and the tapped row's note, only when that note has a non-empty
		/// description.
		/// </summary>
		public event EventHandler<AutoLeadNotesAndHistory> Clicked;
		/// <summary>
		/// Set from the constructor's context, so constructing with a context that is not an
		/// Activity throws an InvalidCastException.
		/// </summary>
		public Activity Owner { get; set; }
		private List<AutoLeadNotesAndHistory> items;

		/// <summary>
		/// Indexed by MessageType minus one: type 1 picks the first entry and type 20 the last.
		/// </summary>
		int[] images = new[] {
			                   Resource.Drawable.history_email_received,
			                   Resource.Drawable.history_bounced_email,
			                   Resource.Drawable.history_call_no_answer,
			                   Resource.Drawable.history_beback,
			                   Resource.Drawable.history_call_received,
			                   Resource.Drawable.history_call_made,
			                   Resource.Drawable.history_appointment,
			                   Resource.Drawable.history_appointment_confirmed,
			                   Resource.Drawable.history_autoresponder,
			                   Resource.Drawable.history_text_received,
			                   Resource.Drawable.history_appointment_missed,
			                   Resource.Drawable.history_text_sent,
			                   Resource.Drawable.history_call_missed,
			                   Resource.Drawable.history_note,
			                   Resource.Drawable.history_email_sent,
			                   Resource.Drawable.history_bounced_email,
			                   Resource.Drawable.history_beback,
			                   Resource.Drawable.history_appraisal,
			                   Resource.Drawable.history_appraisal,
			                   Resource.Drawable.history_attachment
		                   }; 

		public NotesAndHistoryAdapter (Context context, int textViewResourceId, List<AutoLeadNotesAndHistory> _items) : base(context, textViewResourceId, _items)
		{
			Owner = (Activity)context;
			items = _items;
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			var view = convertView;
			ViewHolder holder = null; 
			// A recycled view without a ViewHolder tag gets a fresh row instead of being reused.
			if (view != null)
			{
				holder = view.Tag as ViewHolder;
			}

			if (holder == null)
			{
				holder = new ViewHolder ();
				view = App.RootActivity.LayoutInflater.Inflate(Resource.Layout.lkv_notes_and_history, null);
				holder.Title = view.FindViewById<TextView>(Resource.Id.lblTitle);
				holder.Time = view.FindViewById<TextView>(Resource.Id.lblTime);
				holder.By = view.FindViewById<TextView>(Resource.Id.lblBy);
				holder.Image = view.FindViewById<ImageView>(Resource.Id.imgHist);
				holder.WebView = view.FindViewById<WebView>(Resource.Id.webDescr);
				holder.WebView.SetLayerType(LayerType.Software, null);
				holder.WebView.Settings.JavaScriptEnabled = false;
				holder.WebView.Focusable = holder.WebView.FocusableInTouchMode = false;
				// The WebView can't take focus but stays clickable, so taps reach the Touch
				// handler below.
				holder.WebView.Clickable = true;
				// One handler per row view; it reports the note the row shows when tapped, if that
				// note has a description.
				var rowHolder = holder;
				holder.WebView.Touch += (sender, e) =>
				{
					// Only the Up action counts, so one tap raises Clicked once and not once per
					// motion event.
					if (e.Event.Action == MotionEventActions.Up && Clicked != null && !string.IsNullOrEmpty(rowHolder.Note.Description))
						Clicked(null, rowHolder.Note);
				};
				view.Tag = holder;
		    }

		    // The same list given to the base adapter, so position indexes the note the list
		    // expects here.
		    var note = items [position];                
			holder.Note = note;

      
			holder.Title.Text = note.Title;
			// Shows only the time, formatted from the stored UTC value with no conversion to local
			// time.
			holder.Time.Text = note.MessageDateTimeUTC.ToShortTimeString();
			// A null or empty user name is shown as "System".
			holder.By.Text = "By: " + (string.IsNullOrEmpty(note.AssociatedUserFullName) ? "System" : note.AssociatedUserFullName);

			// Types 21 and 22 are checked first and show the failed icon. Any other type from 1 to
			// the array length uses images; for example, type 3 shows images[2].
			if (note.MessageType == 21 || note.MessageType == 22)
			{
				holder.Image.SetImageResource(Resource.Drawable.failed);
			}
			else if (note.MessageType <= images.Length && note.MessageType > 0)
			{
				holder.Image.SetImageResource(images[note.MessageType-1]);
			}
			// Types 2 and 21 draw the title in red.
			if (note.MessageType == 2 || note.MessageType == 21)
			{
				holder.Title.SetTextColor(Color.Rgb(204, 5, 5));
			}
			if (!string.IsNullOrEmpty(note.Description))
			{

				// Descriptions are loaded as HTML with JavaScript disabled; an empty description
				// clears the recycled row's previous content.
				holder.WebView.LoadDataWithBaseURL(null, note.Description, "text/html", "UTF-8", null);
			}
			else
			{
				holder.WebView.LoadDataWithBaseURL(null, string.Empty, "text/html", "UTF-8", null);
			}
			return view;
		}

		internal class ViewHolder : Java.Lang.Object
		{
			public TextView Title { get; set; }
			public TextView Time { get; set; }
			public TextView By { get; set; }
			public ImageView Image { get; set; }
			public WebView WebView { get; set; }
			public AutoLeadNotesAndHistory Note { get; set; }
		}
	}
}
