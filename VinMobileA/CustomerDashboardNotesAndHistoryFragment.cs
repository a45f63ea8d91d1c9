/*
 * Lists a customer's notes and message history, grouped into date sections, under pull-to-refresh.
 * The async LoadData fetches the raw entries for GlobalCustomerId. The parameterless LoadData then
 * groups them by long date string into the parallel Keys and History lists and builds one
 * sectioned adapter with a header per key. GetItem walks the same Keys order to turn a flat list
 * position back into an entry, skipping headers. RowSelected opens a note, email or text detail
 * fragment, depending on the entry's type and property.
 */
using System;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using XHUD;
using LorleTro.Models;
using LorleTro.Models.DashboardObjects;
using System.Collections.Generic;
using Java.Lang;
using Android.Support.V4.Widget;
using Android.Content;

namespace VinMobileA
{
	public class CustomerDashboardNotesAndHistoryFragment : Fragment
	{
		public int GlobalCustomerId;
		public Customer Customer;

		/// <summary>
		/// Keys and History are parallel: History[i] holds the entries whose date string is
		/// Keys[i], in the order they appear in RawHistory.
		/// </summary>
		List<AutoLeadNotesAndHistory> RawHistory = new List<AutoLeadNotesAndHistory>();
		List<List<AutoLeadNotesAndHistory>> History = new List<List<AutoLeadNotesAndHistory>>();
		List<string> Keys = new List<string>();

		private ListView lst;
		SwipeRefreshLayout refresh;

		public CustomerDashboardNotesAndHistoryFragment() : base()
		{

		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			if (App.BackStackClearInProgress)
				return null;

			Utils.SetupDefaultActionBar(this.Activity.ActionBar, "Notes & History", ActionBarNavigationMode.Standard);
			View view = inflater.Inflate(Resource.Layout.DashboardUserNotesAndHistory, container, false);
			this.refresh = view.FindViewById<SwipeRefreshLayout>(Resource.Id.ptr_layout);
			this.refresh.SetColorScheme(global::Android.Resource.Color.HoloBlueBright, global::Android.Resource.Color.HoloGreenLight, global::Android.Resource.Color.HoloOrangeLight, global::Android.Resource.Color.HoloRedLight);
			this.refresh.Refresh += ptr_view_RefreshActivated;

			this.lst = view.FindViewById<ListView>(Resource.Id.NotesAndHistoryList);
			this.lst.Clickable = true;
			this.lst.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) =>
			{
				AutoLeadNotesAndHistory note = this.GetItem(e.Position);

				if (note != null)
				{
					this.RowSelected(note);
				}
			};

			this.LoadData(false);

			return view;
		}

		private void RowSelected(AutoLeadNotesAndHistory note)
		{
			// Only entries that are notes by both type and property open the note view; an entry
			// matching none of the branches does nothing when tapped.
			if (note.MessageType == (int)OutboundMessage.MessageTypes.Note && note.MessageProperty == (int)AutoLead.MessagePropertyTypes.Note)
			{
				CustomerDashboardNotesAndHistoryDetailViewFragment fragment = new CustomerDashboardNotesAndHistoryDetailViewFragment();
				fragment.NotesAndHistory = note;
				Utils.PushFragment(this.FragmentManager, fragment, true);
			}
			else if (note.MessageProperty == (int)AutoLead.MessagePropertyTypes.OutboundEmail)
			{
				EmailDetailFragment fragment = new EmailDetailFragment();
				fragment.Title = note.Title;
				fragment.AutoLeadMessageID = note.AutoLeadMessageID;
				fragment.NotesAndHistory = note;
				// The caller must set Customer before email or text rows are tapped, because both
				// branches read it.
				fragment.CustomerName = this.Customer.FirstName + " " + this.Customer.LastName;
				fragment.CustomerEmail = this.Customer.Email;
				// Replying requires that the customer is not flagged DoNotEmail and that the
				// entry's type is Email or InboundEmail.
				fragment.CanReply = !this.Customer.DoNotEmail && ((int)OutboundMessage.MessageTypes.Email == note.MessageType || (int)OutboundMessage.MessageTypes.InboundEmail == note.MessageType);
				Utils.PushFragment(this.FragmentManager, fragment, true);
			}
			else if (note.MessageProperty == (int)AutoLead.MessagePropertyTypes.OutboundText)
			{
				TextDetailFragment fragment = new TextDetailFragment();
				fragment.Message = note.Description;
				fragment.MessageDateTime = note.MessageDateTimeUTC;
				fragment.Title = note.Title;
				fragment.Customer = this.Customer;
				Utils.PushFragment(this.FragmentManager, fragment, true);
			}
		}

		private AutoLeadNotesAndHistory GetItem(int row)
		{
			foreach (string key in this.Keys)
			{
				List<AutoLeadNotesAndHistory> section = this.History[this.Keys.IndexOf(key)];
				// Each section takes its entries plus one header position. Example: for sections
				// of 2 and 3 entries, position 4 is past the first section's 3 positions, becomes
				// 1 in the second section, and returns that section's first entry. Positions 0 and
				// 3 are headers and return null.
				int sectionCount = section.Count + 1; // Add one for header
				if (row == 0)
				{
					// Header
					return null;
				}
				else if (row < sectionCount)
				{
					return section[row - 1];
				}
				else
				{
					row -= sectionCount;
				}
			}

			// Positions past the last section also return null.
			return null;
		}

		async void LoadData(bool fromPullToRefresh)
		{
			if (!fromPullToRefresh)
			{
				HUD.Show("Loading Notes & History", -1, MaskType.None);
			}

			List<AutoLeadNotesAndHistory> data = await AutoLeadNotesAndHistory.Load(this.GlobalCustomerId);
			if (!fromPullToRefresh)
			{
				HUD.Dismiss();
			}
			else
			{
				this.refresh.Refreshing = false;
			}

			// A failed fetch leaves RawHistory and the current adapter unchanged.
			if (data != null)
			{
				this.RawHistory = data;

				this.LoadData();
			}
			else
			{
				Utils.RestFailureCheck();
			}

		}

		private void LoadData()
		{
			// Both lists are replaced rather than appended to, so each successful load regroups
			// from scratch.
			this.History = new List<List<AutoLeadNotesAndHistory>>();
			this.Keys = new List<string>();
			foreach (AutoLeadNotesAndHistory note in this.RawHistory)
			{
				// Sections appear in the order their UTC dates first occur in RawHistory.
				string key = note.MessageDateTimeUTC.ToLongDateString();

				if (!this.Keys.Contains(key))
				{
					this.Keys.Add(key);
					List<AutoLeadNotesAndHistory> notes = new List<AutoLeadNotesAndHistory>();
					notes.Add(note);
					this.History.Add(notes);
				}
				else
				{
					List<AutoLeadNotesAndHistory> notes = this.History[this.Keys.IndexOf(key)];
					notes.Add(note);
				}
			}

			SeparatedListAdapter mSeparatedListAdapter = new SeparatedListAdapter(this.Activity);

			foreach (string key in this.Keys)
			{
				List<AutoLeadNotesAndHistory> section = this.History[this.Keys.IndexOf(key)];
				NotesAndHistoryAdapter tmpAdapter = new NotesAndHistoryAdapter(this.Activity, Resource.Layout.DashboardUserNotesAndHistoryRow, section);
				// Taps can arrive both through this Clicked event and through the list's
				// ItemClick; both paths go through RowSelected.
				tmpAdapter.Clicked += (object sender, AutoLeadNotesAndHistory note) =>
				{
					if (note != null)
					{
						this.RowSelected(note);
					}
				};
				mSeparatedListAdapter.AddSection(key, tmpAdapter);
			}

			this.lst.Adapter = mSeparatedListAdapter;
		}

		#region PullForRefresh
		private void ptr_view_RefreshActivated(object sender, EventArgs args)
		{
			this.LoadData(true);
		}

		public override void OnDestroyView()
		{
			if (this.refresh != null)
			{
				this.refresh.Refresh -= ptr_view_RefreshActivated;
			}
			base.OnDestroyView();
		}
		#endregion
	}

}
