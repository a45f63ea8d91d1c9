/*
 * Lets the user add a note to a lead by picking a note type from a popup list and typing text,
 * then tapping Done to save it. Done stays inactive until a type is chosen and the text is
 * non-empty. EnableSave rechecks this after each text change and each popup selection, and updates
 * the action bar only when the result flips. DoSave awaits Note.Save with the lead id, the chosen
 * index and the text. On success it sets the dashboard's reload flag to true, and Cancel sets it
 * to false; both then show a toast, hide the keyboard, remove the custom action bar and pop the
 * fragment.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Text;

using LorleTro.Models;
using LorleTro.Common;

namespace VinMobileA
{
	public class AddNoteFragment : Fragment
	{
		private PopupWindow popupWindow;
		private ImageView imgButton;
		private View popupView;
		private TextView tvPopupHeader;
		private ListView lst;

		private View view;
		private View actionBarButtons;

		private TextView tvNoteType;
		private TextView tvNote;
		private bool currentSaveState;
		/// <summary>
		/// -1 means no note type has been chosen yet; EnableSave and DoSave both treat any negative
		/// value as missing.
		/// </summary>
		private int noteTypeIndex = -1;
		/// <summary>
		/// The position in this array is what Note.Save receives as the type, so picking "Meeting"
		/// sends 1.
		/// </summary>
		private string[] items = { "General", "Meeting", "Test Drive" };

		public int AutoLeadID;
		public CustomerDashboardFragment CustomerDashboard;

		public AddNoteFragment()
		{
		}
		
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			view = inflater.Inflate(Resource.Layout.AddNoteFragment, container, false);
			
			var main = (MainActivity) App.RootActivity;
			main.ShowHideSearchMenu (false);
			
			actionBarButtons = Utils.SetupActionBarCancelDone(inflater, container, null, null);
			
			var btnDone = actionBarButtons.FindViewById(Resource.Id.linkDone);
			btnDone.Click += DoSave;
			
			// Records the last state pushed to the Done button; it starts false to match the
			// MakeActionBarDoneActive(false) call below.
			currentSaveState = false;
			actionBarButtons.FindViewById(Resource.Id.linkCancel).Click += (sender, e) => {
				// When a dashboard is set, Cancel clears its reload flag because no note was
				// stored.
				if (CustomerDashboard != null)
					CustomerDashboard.NeedToReload = false;
				
				Utils.DisplayGlobalMessage("Note not added", ToastLength.Short);
				Utils.HideKeyboard();
				Utils.RemoveCustomActionBarView();
				Utils.PopFragment(this);
			};
			
			Utils.MakeActionBarDoneActive(actionBarButtons, false);
			
			var rowLayout1 = view.FindViewById<LinearLayout>(Resource.Id.rowLayout1);
			var layout = inflater.Inflate (Resource.Layout.OfferSetupRow, null);
			
			// The row is the screen width less 20dp wide and 46dp high; for example, a 1080px
			// screen at density 3 gives 1020 by 138 pixels.
			layout.LayoutParameters = new ViewGroup.LayoutParams (Resources.DisplayMetrics.WidthPixels - (int)(20 * Resources.DisplayMetrics.Density), (int)(46 * Resources.DisplayMetrics.Density));
			
			layout.FindViewById<ImageView>(Resource.Id.imgButton1).SetImageResource(Resource.Drawable.ArrowDownActive);
			layout.FindViewById<TextView>(Resource.Id.tvType1).Text = "note type";
			tvNoteType = layout.FindViewById<TextView>(Resource.Id.tvConditionValue1);
			tvNoteType.Text = " Select Note Type";
			
			tvNote = view.FindViewById<EditText>(Resource.Id.edNote);
			tvNote.AfterTextChanged += (sender, e) => {
				EnableSave();
			};
			
			rowLayout1.AddView(layout);
			
			imgButton = layout.FindViewById<ImageView>(Resource.Id.imgButton1);
			imgButton.Touch += (sender, e) => {
				Utils.HandleTouch(imgButton, e, tag => {
					DisplayNoteType();
				});
			};
			
			var viewGroup = Activity.FindViewById<LinearLayout>(Resource.Id.confirmationPlaceholder);
			
			// The popup view is inflated once here and reused each time DisplayNoteType opens the
			// popup.
			popupView = inflater.Inflate(Resource.Layout.SalesPersonPopupTemplate, viewGroup);
			tvPopupHeader = popupView.FindViewById<TextView>(Resource.Id.tvHeader);
			
			lst = popupView.FindViewById<ListView>(Resource.Id.list);
			lst.Adapter = new ArrayAdapter<string> (Activity, Android.Resource.Layout.SimpleListItem1, items);
			
			// Picking an item closes the popup, stores its position as the type index, shows its
			// name and rechecks whether Done can be enabled.
			lst.ItemClick += (sender2, ee) => {
				popupWindow.Dismiss();
				noteTypeIndex = ee.Position;
				tvNoteType.Text = items[noteTypeIndex];
				EnableSave();
			};
			
			return view;
		}

		private void DisplayNoteType ()
		{
			// The returned window is kept so the list's ItemClick handler can dismiss it.
			popupWindow = Utils.DisplayPopup(imgButton, tvPopupHeader, popupView, view, "Note Type", items, false, lst);
		}
		

		private void EnableSave ()
		{
			// For example, with "Meeting" chosen (index 1) but an empty note, this is false and
			// Done stays inactive.
			var requiredFields = (noteTypeIndex >= 0 && !String.IsNullOrEmpty (tvNote.Text));
			if (currentSaveState == requiredFields)
				return;

			currentSaveState = requiredFields;
			Utils.MakeActionBarDoneActive (actionBarButtons, requiredFields);
		}
		

		private async void DoSave (object sender, EventArgs e)
		{
			// Repeats the required-field rule so a Done tap with missing input saves nothing.
			if (noteTypeIndex < 0 || tvNote.Text == string.Empty)
				return;

			XHUD.HUD.Show("Saving Note", -1, XHUD.MaskType.Clear);
			var saved = await Note.Save (AutoLeadID, noteTypeIndex, tvNote.Text);
			XHUD.HUD.Dismiss ();
			
			if (saved) 
			{
				if (CustomerDashboard != null)
					CustomerDashboard.NeedToReload = true;
				
				Utils.DisplayGlobalMessage ("Note added", ToastLength.Short);
				Utils.HideKeyboard();
				Utils.RemoveCustomActionBarView();
				Utils.PopFragment(this);
			}
			else
			{
				// On failure the fragment stays open with its input intact.
				Utils.RestFailureCheck ();
			}
		}
	}
}
