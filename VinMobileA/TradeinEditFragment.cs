/*
 * Edits one trade-in vehicle record, held in TradeIn, through a form of tappable lookup fields
 * plus VIN and mileage boxes. OnCreateView wires the action bar Done and Cancel buttons, the
 * decode and scan buttons, and a lookup per field, then BindData copies TradeIn into the views. A
 * lookup tap pushes a TradeinLookupFragment, and RowSelected writes the picked value into the
 * field named by selectedLookup, clearing fields that depend on it. A VIN decode, typed or
 * scanned, fills many fields at once. DoSave copies the VIN and mileage boxes into TradeIn, saves
 * it and pops the fragment.
 */
using System;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Widget;
using Android.Views;
using LorleTro.Models;
using LorleTro.Enums;
using VinMobileA.Views.Tradeins;
using Android.Media;
using System.Threading.Tasks;
using XHUD;
using Android.Nfc.Tech;

namespace VinMobileA
{
    public partial class TradeinEditFragment : Fragment
    {
        /// <summary>
        /// Request code that ties the scanner activity's result back to OnActivityResult.
        /// </summary>
        private const int ReqCaptureVin = 0;
        public bool DidSave;
        /// <summary>
        /// Set only by DeleteTrade, after the server reports a successful delete.
        /// </summary>
        public bool DidDelete;
        /// <summary>
        /// Year handed to every lookup fragment. It starts from TradeIn.YearName, or the current
        /// calendar year when that is unset, and is updated by year picks and decodes.
        /// </summary>
        private int year;
        /// <summary>
        /// Must be assigned before the view is created, because OnCreateView, BindData and every
        /// handler dereference it without a null check.
        /// </summary>
        public AutoLeadTradeIn TradeIn;
        private View actionBarButtons;
        private EditText txtVIN;
        private TextView lblYear;
        private TextView lblMake;
        private TextView lblModel;
        private TextView lblTrim;
        private EditText txtMileage;
        private TextView lblColor;
        private TextView lblInterior;
        private TextView lblEngine;
        private TextView lblTransmission;
        private TextView lblDriveType;
        private TextView lblBodyStyle;
        private TextView lblDoors;
        private MediaPlayer mediaPlayer;
        /// <summary>
        /// Records which lookup was opened, because RowSelected receives only the chosen value and
        /// needs this to know which field to set.
        /// </summary>
        private LOOKUP_TYPE selectedLookup;

        public TradeinEditFragment()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Edit mode needs a positive ID. A null TradeIn, a null ID or an ID of 0 gives a new
            // trade-in with the delete button hidden, while an ID of 42 gives edit mode.
            var isEdit = TradeIn == null || !TradeIn.AutoLeadTradeID.HasValue || TradeIn.AutoLeadTradeID.Value <= 0 ? false : true;

            // Inflate the layout for this fragment
            View view = inflater.Inflate(Resource.Layout.TradeEdit, container, false);

            Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;
            ((MainActivity)App.RootActivity).ShowHideSearchMenu(false);
            // Replaces the action bar content with a custom Done/Cancel view, which OnDestroyView
            // and the Cancel and save paths undo.
            actionBarButtons = Utils.SetupActionBarCancelDone(inflater, container);
            actionBarButtons.FindViewById(Resource.Id.doneContainer).Click += delegate
            {
                // DoSave handles its own navigation and error display, so the returned bool is not
                // used here.
                DoSave();

            };
            actionBarButtons.FindViewById(Resource.Id.cancelContainer).Click += delegate
            {
                // Cancel closes without calling Save, but lookup picks already written into
                // TradeIn stay in that object.
                Utils.HideKeyboard();
                Utils.RemoveCustomActionBarView();
                Utils.PopFragment(this);
            };

            view.FindViewById<LinearLayout>(Resource.Id.btnDecode).Click += (object sender, EventArgs e) =>
            {
                // Decodes whatever is currently typed in the VIN box.
                DoDecode(txtVIN.Text);
            };
            view.FindViewById<LinearLayout>(Resource.Id.btnScan).Click += (a, b) =>
            {
                // open vin scanner activity
                var captureIntent = new Intent(Activity,  typeof(VinMobileCaptureActivity));
                captureIntent.PutExtra("com.vautoo.scanner.CAPTURE_ACTIVITY_SERVER", "scan.example");

                // The scanned VIN comes back through OnActivityResult under ReqCaptureVin.
                this.StartActivityForResult(captureIntent, ReqCaptureVin);
            };
            // Each field has two tappable areas, label and value, wired to the same lookup. The
            // current value is passed as text, and an unset nullable year or door count becomes an
            // empty string.
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupYear).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.YEAR,  TradeIn.YearName.HasValue ? TradeIn.YearName.ToString() : string.Empty);
            };
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupYearValue).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.YEAR, TradeIn.YearName.HasValue ? TradeIn.YearName.ToString() : string.Empty);
            };
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupMake).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.MAKE, TradeIn.Make);
            };
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupMakeValue).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.MAKE, TradeIn.Make);
            };
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupModel).Click += (a, b) =>
            {
                DoLookup(LOOKUP_TYPE.MODEL, TradeIn.Model);
            };
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupModelValue).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.MODEL, TradeIn.Model);
            };
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupTrim).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.MODEL_TRIM, TradeIn.ModelTrim);
            };
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupTrimValue).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.MODEL_TRIM, TradeIn.ModelTrim);
            };
            // These views are found after the handlers are attached, which works because handlers
            // only read them when clicked. All of them must be set before BindData runs below.
            txtVIN = view.FindViewById<EditText>(Resource.Id.txtVin);
            lblYear = view.FindViewById<TextView>(Resource.Id.lblYear);
            lblMake = view.FindViewById<TextView>(Resource.Id.lblMake);
            lblModel = view.FindViewById<TextView>(Resource.Id.lblModel);
            lblTrim = view.FindViewById<TextView>(Resource.Id.lblTrim);
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupColor).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.COLOR, TradeIn.Color);
            };
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupColorValue).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.COLOR, TradeIn.Color);
            };
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupInterior).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.INTERIOR, TradeIn.InteriorColorName);
            };
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupInteriorValue).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.INTERIOR, TradeIn.InteriorColorName);
            };
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupEngine).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.ENGINE, TradeIn.EngineName);
            };
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupEngineValue).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.ENGINE, TradeIn.EngineName);
            };
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupTransmission).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.TRANSMISSION, TradeIn.TransmissionName);
            };
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupTransmissionValue).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.TRANSMISSION, TradeIn.TransmissionName);
            };
            txtMileage = view.FindViewById<EditText>(Resource.Id.txtMileage);
            lblColor = view.FindViewById<TextView>(Resource.Id.lblColor);
            lblInterior = view.FindViewById<TextView>(Resource.Id.lblInterior);
            lblEngine = view.FindViewById<TextView>(Resource.Id.lblEngine);
            lblTransmission = view.FindViewById<TextView>(Resource.Id.lblTransmission);
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupDriveType).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.DRIVETYPE, TradeIn.DriveType);
            };
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupDriveTypeValue).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.DRIVETYPE, TradeIn.DriveType);
            };
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupBodyStyleValue).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.BODYSTYLE, TradeIn.BodyStyle);
            };
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupBodyStyle).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.BODYSTYLE, TradeIn.BodyStyle);
            };
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupDoorsValue).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.DOORS,
                    TradeIn.Doors.HasValue ? TradeIn.Doors.ToString() : string.Empty);
            };
            view.FindViewById<LinearLayout>(Resource.Id.btnLookupDoors).Click += (object sender, EventArgs e) =>
            {
                DoLookup(LOOKUP_TYPE.DOORS,
                    TradeIn.Doors.HasValue ? TradeIn.Doors.ToString() : string.Empty);
            };
            lblDriveType = view.FindViewById<TextView>(Resource.Id.lblDriveType);
            lblBodyStyle = view.FindViewById<TextView>(Resource.Id.lblBodyStyle);
            lblDoors = view.FindViewById<TextView>(Resource.Id.lblDoors);
            // Delete is wired only in edit mode, because DeleteTrade reads AutoLeadTradeID.Value.
            if (isEdit)
            {
                view.FindViewById<Button>(Resource.Id.btnDeleteTrade).Click += delegate
                {
                    DeleteTradein();
                };
            }
            else
            {
                view.FindViewById<Button>(Resource.Id.btnDeleteTrade).Visibility = ViewStates.Gone;
            }
            BindData();
            // Falls back to the current year so the year picker has a starting point for a new
            // trade-in.
            year = TradeIn.YearName.HasValue ? TradeIn.YearName.Value : DateTime.Now.Year;
            InitBeepSound();
            return view;
        }

        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // A cancelled scan or another request code is ignored.
            if (requestCode == ReqCaptureVin && resultCode == Result.Ok)
            {
                var scanResult = data.GetStringExtra("com.vautoo.scanner.CAPTURE_ACTIVITY_VIN");
                HandleScanResult(scanResult);
            }
        }

        /// <summary>
        /// Returns false on bad mileage before the HUD is shown. Otherwise it awaits the save,
        /// dismisses the HUD, and then either closes the screen or runs RestFailureCheck.
        /// </summary>
        private async Task<bool> DoSave()
        {
            int mileage;
            // Non-numeric or out-of-range mileage is refused before anything is saved.
            if (!string.IsNullOrEmpty(txtMileage.Text) && !int.TryParse(txtMileage.Text, out mileage))
            {
                Utils.DisplayAlertDialog("Error", "Please enter a valid mileage");
                return false;
            }
            XHUD.HUD.Show("Saving Trade-in", -1, MaskType.None);
            // Only VIN and mileage are copied here, because the lookup fields were written into
            // TradeIn as each value was picked.
            TradeIn.VIN = txtVIN.Text;
            // An empty box stores null mileage.
            TradeIn.Mileage = string.IsNullOrEmpty(txtMileage.Text) ? null : (int?)int.Parse(txtMileage.Text);

            var result = await AutoLeadTradeIn.Save(TradeIn);
            XHUD.HUD.Dismiss();
            if (result)
            {
                Utils.HideKeyboard();
                Utils.RemoveCustomActionBarView();
                Utils.PopFragment(this);
            }
            else
            {
                Utils.RestFailureCheck();
            }
            return result;
        }

        /// <summary>
        /// Enforces the chain year, then make, then model, then everything else, and returns
        /// silently when a prerequisite is missing. For example, tapping make with no year set does
        /// nothing. YEAR has no case, so its picker always opens.
        /// </summary>
        private void DoLookup(LOOKUP_TYPE lt, string currentValue)
        {
            // make sure rest of fields filled in at each level
            switch (lt)
            {
                case LOOKUP_TYPE.MAKE:
                    if (!TradeIn.YearName.HasValue) return;
                    break;
                case LOOKUP_TYPE.MODEL:
                    if (string.IsNullOrEmpty(TradeIn.Make)) return;
                    break;
                case LOOKUP_TYPE.MODEL_TRIM:
                case LOOKUP_TYPE.COLOR:
                case LOOKUP_TYPE.INTERIOR:
                case LOOKUP_TYPE.ENGINE:
                case LOOKUP_TYPE.TRANSMISSION:
                case LOOKUP_TYPE.DRIVETYPE:
                case LOOKUP_TYPE.BODYSTYLE:
				case LOOKUP_TYPE.DOORS:
                    if (string.IsNullOrEmpty(TradeIn.Model)) return;
                    break;
            }

            selectedLookup = lt;
            // For make and later lookups, year equals TradeIn.YearName, because those lookups
            // require a year already picked or decoded.
            var frag = new TradeinLookupFragment(lt, year, TradeIn.Make, TradeIn.Model, TradeIn.ModelTrim);
            // A new fragment is built for each tap, so only this one subscription exists on it.
            frag.RowSelectedHandler += RowSelected;
            frag.SelectedValue = currentValue;

            Utils.PushFragment(FragmentManager, frag);
        }

        /// <summary>
        /// Picking a higher level clears everything below it. A year pick clears make, model, trim
        /// and the detail fields, a make pick clears model, trim and the details, and a model pick
        /// clears trim and the details. Trim and detail picks clear nothing.
        /// </summary>
        private void RowSelected(object sender, LookupEventArgs e)
        {
            switch (selectedLookup)
            {
                case LOOKUP_TYPE.YEAR:
                    // e.Value must be numeric text, because int.Parse throws otherwise. The cast
                    // to short stores the same year in TradeIn.
                    year = int.Parse(e.Value);
                    TradeIn.YearName = (short)year;
                    // haved to reset these
                    TradeIn.Make = TradeIn.Model = TradeIn.ModelTrim = string.Empty;
                    BlankLookups();
                    break;
                case LOOKUP_TYPE.MAKE:
                    TradeIn.Make = e.Value;
                    TradeIn.Model = TradeIn.ModelTrim = string.Empty;
                    BlankLookups();
                    break;
                case LOOKUP_TYPE.MODEL:
                    TradeIn.Model = e.Value;
                    TradeIn.ModelTrim = string.Empty;
                    BlankLookups();
                    break;
                case LOOKUP_TYPE.MODEL_TRIM:
                    TradeIn.ModelTrim = e.Value;
                    break;
                case LOOKUP_TYPE.COLOR:
                    TradeIn.Color = e.Value;
                    break;
                case LOOKUP_TYPE.INTERIOR:
                    TradeIn.InteriorColorName = e.Value;
                    break;
                case LOOKUP_TYPE.ENGINE:
                    TradeIn.EngineName = e.Value;
                    break;
                case LOOKUP_TYPE.TRANSMISSION:
                    TradeIn.TransmissionName = e.Value;
                    break;
                case LOOKUP_TYPE.DRIVETYPE:
                    TradeIn.DriveType = e.Value;
                    break;
                case LOOKUP_TYPE.BODYSTYLE:
                    TradeIn.BodyStyle = e.Value;
                    break;
                case LOOKUP_TYPE.DOORS:
                    // Same numeric rule as the year: short.Parse throws on a non-numeric value.
                    TradeIn.Doors = short.Parse(e.Value);
                    break;
            }
            // Redraws the form so cleared fields show the SELECT placeholder.
            BindData();
        }

        /// <summary>
        /// Clears the detail fields that depend on the chosen model. Doors becomes null rather than
        /// zero, so BindData shows SELECT for it.
        /// </summary>
        private void BlankLookups()
        {
            TradeIn.Color = string.Empty;
            TradeIn.InteriorColorName = string.Empty;
            TradeIn.EngineName = string.Empty;
            TradeIn.TransmissionName = string.Empty;
            TradeIn.DriveType = string.Empty;
            TradeIn.BodyStyle = string.Empty;
            TradeIn.Doors = null;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Restores the action bar display flags that the custom Done/Cancel view replaced.
            Activity.ActionBar.SetDisplayShowCustomEnabled(false);
            Activity.ActionBar.SetDisplayShowHomeEnabled(true);
            Activity.ActionBar.SetDisplayShowTitleEnabled(true);
        }

        /// <summary>
        /// A null result or an empty SquishVIN counts as failure, shown as a long toast, and leaves
        /// TradeIn untouched.
        /// </summary>
        private async Task<bool> DoDecode(string vin)
        {
            XHUD.HUD.Show("Decoding VIN", -1, MaskType.None);
            var decode = await Decode.Load(vin);
            HUD.Dismiss();
            if (decode == null || string.IsNullOrEmpty(decode.SquishVIN))
            {
                Utils.DisplayGlobalMessage("Unable to decode VIN. Please check VIN & try again.", ToastLength.Long);
                return false;
            }
            if (decode == null && Utils.RestFailureCheck()) return false;
            // On success, every field is overwritten. Values not read from the decode are blanked
            // and mileage is cleared, so nothing from a previous vehicle remains.
            TradeIn.VIN = vin;
            // The year field is updated together with TradeIn so lookups query the decoded year.
            year = decode.Year;
            TradeIn.YearName = (short)decode.Year;
            TradeIn.Make = decode.Make;
            TradeIn.Model = decode.Model;
            TradeIn.ModelTrim = decode.Trim;
            TradeIn.Mileage = null;
            TradeIn.Color = string.Empty;
            TradeIn.InteriorColorName = string.Empty;
            TradeIn.EngineName = decode.Engine_Description;
            TradeIn.TransmissionName = string.Empty;
            TradeIn.DriveType = string.Empty;
            TradeIn.BodyStyle = decode.BodyStyle;
            // Doors is cast to short to match TradeIn.Doors.
            TradeIn.Doors = (short)decode.Doors;
            BindData();
            return true;
        }

        /// <summary>
        /// Every field shows SELECT when empty. Mileage uses Nullable ToString, which gives an
        /// empty box for null.
        /// </summary>
        private void BindData()
        {
            txtVIN.Text = TradeIn.VIN;
            lblYear.Text = TradeIn.YearName.HasValue ? TradeIn.YearName.ToString() : "SELECT";
            lblMake.Text = string.IsNullOrEmpty(TradeIn.Make) ? "SELECT" : TradeIn.Make;
            lblModel.Text = string.IsNullOrEmpty(TradeIn.Model) ? "SELECT" : TradeIn.Model;
            lblTrim.Text = string.IsNullOrEmpty(TradeIn.ModelTrim) ? "SELECT" : TradeIn.ModelTrim;
            txtMileage.Text = TradeIn.Mileage.ToString();
            lblColor.Text = string.IsNullOrEmpty(TradeIn.Color) ? "SELECT" : TradeIn.Color;
            lblInterior.Text = string.IsNullOrEmpty(TradeIn.InteriorColorName) ? "SELECT" : TradeIn.InteriorColorName;
            lblEngine.Text = string.IsNullOrEmpty(TradeIn.EngineName) ? "SELECT" : TradeIn.EngineName;
            lblTransmission.Text = string.IsNullOrEmpty(TradeIn.TransmissionName) ? "SELECT" : TradeIn.TransmissionName;
            lblDriveType.Text = string.IsNullOrEmpty(TradeIn.DriveType) ? "SELECT" : TradeIn.DriveType;
            lblBodyStyle.Text = string.IsNullOrEmpty(TradeIn.BodyStyle) ? "SELECT" : TradeIn.BodyStyle;
            lblDoors.Text = TradeIn.Doors.HasValue ? TradeIn.Doors.ToString() : "SELECT";
        }

        /// <summary>
        /// Only the OK button reaches DeleteTrade, and Cancel just closes the dialog.
        /// </summary>
        private void DeleteTradein()
        {
            // confirm first
            var dlgAlert = (new AlertDialog.Builder(Activity)).SetMessage(
                "Delete this trade-in?")
                .SetPositiveButton("Ok", delegate(object sender, DialogClickEventArgs args)
                {
                    DeleteTrade();
                })
                .SetNegativeButton("Cancel", delegate(object sender, DialogClickEventArgs args)
                {
                    return;
                })
                .SetTitle("Delete Trade").Create();
            dlgAlert.Show();
        }

        private async Task<bool> DeleteTrade()
        {
            XHUD.HUD.ShowToast("Deleting Trade-in", true, 1000);
            // Awaits the server delete using the ID that edit mode guarantees is present.
            var deleted = await AutoLeadTradeIn.Delete(TradeIn.AutoLeadTradeID.Value);
            // A failed delete shows the error and keeps the screen open.
            if (!deleted)
            {
                Utils.RestFailureCheck();
                return false;
            }
            // DidDelete is set before the pop, so it is already true when the fragment leaves the
            // stack.
            DidDelete = true;
            Utils.PopFragment(this);
            return true;
        }

        private void HandleScanResult(string vin)
        {
            // An empty scan result is dropped before any beep or decode.
            if (string.IsNullOrEmpty(vin)) return;
            // The beep plays only if InitBeepSound prepared the player.
            if (mediaPlayer != null) mediaPlayer.Start();
            // The VIN box is filled before decoding, so the scanned text stays visible even if the
            // decode fails.
            txtVIN.Text = vin;
            DoDecode(vin);
        }

        private void InitBeepSound()
        {
            // The player is created once per fragment instance, however many times the view is
            // rebuilt.
            if (mediaPlayer == null)
            {
                mediaPlayer = new MediaPlayer();
                mediaPlayer.SetAudioStreamType(Stream.Music);
                mediaPlayer.Completion += (object sender, EventArgs e) =>
                {
                    // Rewinds after each play so the next Start replays the beep from the
                    // beginning.
                    mediaPlayer.SeekTo(0);
                };

                var afd = this.Resources.OpenRawResourceFd(Resource.Raw.beep);
                try
                {
                    // The descriptor is closed once the data source is set. Any failure here
                    // leaves mediaPlayer null, which makes HandleScanResult skip the beep.
                    mediaPlayer.SetDataSource(afd.FileDescriptor, afd.StartOffset, afd.Length);
                    afd.Close();
                    mediaPlayer.SetVolume(0.1f, 0.1f);
                    mediaPlayer.Prepare();
                }
                catch
                {
                    mediaPlayer = null;
                }
            }
        }
    }
}
