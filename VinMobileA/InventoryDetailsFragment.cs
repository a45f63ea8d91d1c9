/*
 * Shows one vehicle's inventory details and lets the user upload photos for it or add it to an
 * auto lead. OnActivityCreated either renders a fully loaded vehicle or first fetches it by
 * vehicle id or by auto-lead id, and LoadFullData fills the view. Separately, OnCreate binds to
 * the photo upload service. Once it connects, an image set controller raises updates that set an
 * upload status icon and the first image. Chosen or captured photos go to the service, the add
 * button attaches the vehicle to a lead and pops fragments, and a right swipe pops one fragment.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Android.Runtime;
using Android.Views;
using Android.Media;
using Android.Provider;

using Xamarin.Media;

using LorleTro.Common;
using LorleTro.Models;
using LorleTro.Common.Controller;
using VinMobileA.Code;
using VinMobileA.Code.Services;

namespace VinMobileA
{
    public class InventoryDetailsFragment : Fragment, View.IOnTouchListener, GestureDetector.IOnGestureListener, IServiceConnection
    {
        /// <summary>
        /// Request code for the image picker activity; OnActivityResult acts only on this code.
        /// </summary>
        const int ReqPickPhotos = 0;
        /// <summary>
        /// When Vehicle is null and this is above zero, the vehicle is fetched through the auto
        /// lead; it is also the lead that AddVehicle targets.
        /// </summary>
        public int AutoLeadId;
        /// <summary>
        /// Used only in the add confirmation message.
        /// </summary>
        public string CustomerFullName;
        /// <summary>
        /// GetVehicleData may replace this with the server result; if it is null and AutoLeadId is
        /// zero or less, nothing loads.
        /// </summary>
        public Vehicle Vehicle;
        /// <summary>
        /// Together with HasSkippedInventoryList, decides whether a successful add pops two or
        /// three back stack entries.
        /// </summary>
        public bool IsDualPane;

        /// <summary>
        /// AddById and AddByVin show the add button and choose which AutoLeads call is made; View
        /// hides it.
        /// </summary>
        public enum VehicleDetailsType
        {
            AddById,
            AddByVin,
            View
        }

        private MediaPicker mediaPicker;
        private GestureDetector gestureDetector;
        /// <summary>
        /// Set at the end of LoadFullData; afterwards GetVehicleData re-renders without a new
        /// request.
        /// </summary>
        private bool DetailsHaveBeenLoaded;
        /// <summary>
        /// Exists only while the service is connected and is null otherwise, which is why
        /// LoadFullData checks it.
        /// </summary>
        private ImageSetController imageSetController;
        private PhotoUploadService.LocalBinder service;

        public VehicleDetailsType VehicleViewType = VehicleDetailsType.View;
        public bool HasSkippedInventoryList { get; set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // AutoCreate starts the service if needed; OnServiceConnected arrives later, before or
            // after the view exists.
            Activity.BindService(new Intent(Activity, typeof(PhotoUploadService)), this, Bind.AutoCreate);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Pairs with the bind in OnCreate, so the service connection lives exactly as long as
            // the fragment.
            Activity.UnbindService(this);
        }

        public void OnServiceConnected(ComponentName name, IBinder binder)
        {
            service = (PhotoUploadService.LocalBinder)binder;

            // Wraps the service's own controller with a new queue persistor, so the fragment sees
            // the same upload queue as the service.
            imageSetController = new ImageSetController(new ImageQueuePersistor(), service.Service.Controller);

            imageSetController.ImageSetUpdate += OnImageSetUpdate;

            // The connection can arrive after the view is built, so the status icon is refreshed
            // here once instead of waiting for the next update event.
            if (View != null)
                OnImageSetUpdate(imageSetController, new EventArgs());
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            // Unsubscribes before clearing the fields, because OnImageSetUpdate dereferences
            // imageSetController.
            imageSetController.ImageSetUpdate -= OnImageSetUpdate;

            service = null;
            imageSetController = null;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // With no view returned, View stays null, so LoadFullData and OnImageSetUpdate do
            // nothing for this fragment.
            if (App.BackStackClearInProgress)
                return null;

            var view = inflater.Inflate(Resource.Layout.InventoryDetails, container, false);
            gestureDetector = new GestureDetector(this);
            view.SetOnTouchListener(this);
            // Without upload permission the button is removed from the layout and gets no touch
            // handler.
            view.FindViewById<ImageView>(Resource.Id.InventoryDetailsButtonUpload).Visibility = Global.CanUploadPhotos ? ViewStates.Visible : ViewStates.Gone;
            if (Global.CanUploadPhotos)
                Utils.HandleTouch(view, Resource.Id.InventoryDetailsButtonUpload, (id) => UploadPhoto());

            var addButton = view.FindViewById<ImageView>(Resource.Id.InventoryDetailsButtonAdd);
            // Invisible rather than Gone in View mode, so the button still takes its place in the
            // layout.
            addButton.Visibility = VehicleViewType != VehicleDetailsType.View ? ViewStates.Visible : ViewStates.Invisible;
            // Registered in every mode; the handler shows the button again and then asks for
            // confirmation.
            Utils.HandleTouch(view, Resource.Id.InventoryDetailsButtonAdd, (id) =>
            {
                var button = view.FindViewById<ImageView>(Resource.Id.InventoryDetailsButtonAdd);
                button.Visibility = ViewStates.Visible;
                AddVehicle();
            });
            Utils.HandleTouch(view, Resource.Id.InventoryDetailsImage, (id) =>
            {
                // The gallery opens only once full data is present; earlier taps do nothing.
                if (Vehicle.FullLoad)
                {
                    var fragment = new PhotoGalleryFragment();
                    fragment.Vehicle = Vehicle;
                    fragment.Title = Vehicle.Title;
                    Utils.PushFragment(FragmentManager, fragment, true);
                }
            });
            return view;
        }

        public override void OnActivityResult(int requestCode, Result result, Intent data)
        {
            // Cancelled or failed results are dropped before any intent data is read.
            if (result != Result.Ok)
                return;

            switch (requestCode)
            {
                case ReqPickPhotos:
                    // The picker activity returns the chosen file paths in the "results" extra.
                    UploadPhotos(data.GetStringArrayExtra("results"));
                    break;
            }
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Created here because it needs the host Activity.
            mediaPicker = new MediaPicker(Activity);
            // A fully loaded vehicle is rendered directly, a partial one is fetched by id, and
            // with no vehicle a positive lead id is used instead.
            if (Vehicle != null)
            {
                if (Vehicle.FullLoad)
                    LoadFullData();
                else
                    GetVehicleData(false);
            }
            else if (AutoLeadId > 0)
                GetVehicleData(true);
        }

        private async void OnImageSetUpdate(object sender, EventArgs args)
        {
            // Reached only after imageSetController is set, either from OnServiceConnected, the
            // controller's own event or LoadFullData's null check.
            if (Vehicle != null && Vehicle.FullLoad && View != null)
            {
                var photo = View.FindViewById<ImageView>(Resource.Id.InventoryDetailsImage);
                var uploadedPhoto = View.FindViewById<ImageView>(Resource.Id.HeaderViewButtonA);
                var imageSet = await imageSetController.ResolveImageSetAsync(Vehicle, false);

                // A completed image wins over waiting ones: statuses Completed and Queued show the
                // success icon; Queued alone shows waiting; with no images or none in those states
                // the icon is cleared.
                bool imagesReady = imageSet.Images.Any(i => i.Status == ImageQueueStatus.Completed);
                bool imagesWaiting = imageSet.Images.Any(i => i.Status == ImageQueueStatus.None || i.Status == ImageQueueStatus.Queued || i.Status == ImageQueueStatus.InProgress);

                if (imagesReady)
                    uploadedPhoto.SetImageResource(Resource.Drawable.ic_uploaded_success);
                else if (imagesWaiting)
                    uploadedPhoto.SetImageResource(Resource.Drawable.ic_uploaded_waiting);
                else
                    uploadedPhoto.SetImageDrawable(null);

                // The main image is filled only while empty, so repeated updates do not request it
                // again.
                if (photo.Drawable == null)
                {
                    var image = imageSet.Images.FirstOrDefault();
                    if (image != null)
                    {
                        var imageWrapper = new ImageWrapper(photo, 0);
                        // The first image is requested through the URL store, keyed by a hash of
                        // its URL, with the wrapper's index 0 matching the tag set below.
                        var drawable = UrlImageStore.DefaultRequestImage(Utils.GetHashForString(image.ImageUrl), image.ImageUrl, imageWrapper);
                        photo.SetBackgroundDrawable(null);
                        photo.SetImageDrawable(drawable);
                        photo.Tag = new Java.Lang.Integer(0);
                    }
                }
            }
        }

        private async void GetVehicleData(bool useAutoLead)
        {
            // After one full load, later calls skip the network and the loading HUD.
            if (DetailsHaveBeenLoaded)
            {
                LoadFullData();
                return;
            }

            // The HUD is dismissed in both branches right after the await, before the result is
            // checked.
            XHUD.HUD.Show("Loading Vehicle");
            if (useAutoLead)
            {
                Vehicle vehicle = await Vehicle.GetAutoLead(AutoLeadId);
                XHUD.HUD.Dismiss();
                if (vehicle != null)
                {
                    Vehicle = vehicle;
                    LoadFullData();
                }
                else
                {
                    // On failure Vehicle keeps its value and DetailsHaveBeenLoaded stays false, so
                    // a later call retries.
                    Utils.RestFailureCheck();
                }
            }
            else
            {
                // Fetches by the id of the partially loaded vehicle passed in.
                Vehicle vehicle = await Vehicle.GetVehicle(Vehicle.Id);
                XHUD.HUD.Dismiss();

                if (vehicle != null)
                {
                    // Carries the list's photo URL over to the fetched vehicle before replacing
                    // it.
                    vehicle.PhotoUrl = Vehicle.PhotoUrl;
                    Vehicle = vehicle;
                    LoadFullData();
                }
                else
                {
                    Utils.RestFailureCheck();
                }
            }
        }

        void LoadFullData()
        {
            // No view was built, or it is gone after the vehicle load.
            if (View == null)
                return;

            Activity.ActionBar.Title = Vehicle.Title;

            // Certified takes precedence: a certified pre-owned vehicle shows "Certified", and one
            // that is neither shows "New".
            var newUsed = Vehicle.Certified ? "Certified" : Vehicle.PreOwned ? "Used" : "New";
            View.FindViewById<TextView>(Resource.Id.InventoryDetailsNewUsed).Text = newUsed;
            View.FindViewById<TextView>(Resource.Id.InventoryDetailsVin).Text = Vehicle.VIN;
            View.FindViewById<TextView>(Resource.Id.InventoryDetailsStockNumber).Text = Vehicle.StockNumber;

            // A cost of zero or less hides the whole cost row instead of showing a price.
            if (Vehicle.Cost > 0)
                View.FindViewById<TextView>(Resource.Id.InventoryDetailsCost).Text = LorleTro.Common.Utils.FormatFloatAsPrice(Vehicle.Cost);
            else
                View.FindViewById<TableRow>(Resource.Id.InventoryDetailsCostRow).Visibility = ViewStates.Gone;
            View.FindViewById<TextView>(Resource.Id.InventoryDetailsInternetPrice).Text = LorleTro.Common.Utils.FormatFloatAsPrice(Vehicle.InternetPrice);
            View.FindViewById<TextView>(Resource.Id.InventoryDetailsLotPrice).Text = LorleTro.Common.Utils.FormatFloatAsPrice(Vehicle.LotPrice);
            View.FindViewById<TextView>(Resource.Id.InventoryDetailsAge).Text = LorleTro.Common.Utils.FormatInt(Vehicle.Age);
            View.FindViewById<TextView>(Resource.Id.InventoryDetailsBodyStyle).Text = Vehicle.BodyStyle;
            View.FindViewById<TextView>(Resource.Id.InventoryDetailsMileage).Text = LorleTro.Common.Utils.FormatInt(Vehicle.Mileage);
            View.FindViewById<TextView>(Resource.Id.InventoryDetailsEngine).Text = Vehicle.Engine;
            View.FindViewById<TextView>(Resource.Id.InventoryDetailsTransmission).Text = Vehicle.Transmission;
            View.FindViewById<TextView>(Resource.Id.InventoryDetailsColor).Text = Vehicle.Color;
            View.FindViewById<TextView>(Resource.Id.InventoryDetailsInterior).Text = Vehicle.Interior;

            // The retail price block is shown only for pre-owned vehicles.
            if (Vehicle.PreOwned)
            {
                View.FindViewById<LinearLayout>(Resource.Id.InventoryDetailsRetailsLayout).Visibility = ViewStates.Visible;
                View.FindViewById<TextView>(Resource.Id.InventoryDetailsNadaRetail).Text = LorleTro.Common.Utils.FormatFloatAsPrice(Vehicle.NADARetailPrice);
                View.FindViewById<TextView>(Resource.Id.InventoryDetailsKbbRetail).Text = LorleTro.Common.Utils.FormatFloatAsPrice(Vehicle.KBBRetailPrice);
                View.FindViewById<TextView>(Resource.Id.InventoryDetailsBlackBookRetail).Text = LorleTro.Common.Utils.FormatFloatAsPrice(Vehicle.BlackBookRetailPrice);
            }

            // Each option appends one row holding a trimmed, 12-point black text view; with no
            // options the section keeps its layout visibility.
            if (Vehicle.OptionsList.Count > 0)
            {
                View.FindViewById<LinearLayout>(Resource.Id.InventoryDetailsOptionsLayout).Visibility = ViewStates.Visible;
                var container = View.FindViewById<TableLayout>(Resource.Id.InventoryDetailsOptionsContainer);
                foreach (string strOption in Vehicle.OptionsList)
                {
                    var newOption = new TextView(Activity);
                    newOption.TextSize = 12;
                    newOption.SetTextColor(Color.Rgb(0, 0, 0));
                    newOption.SetText(strOption.Trim(), TextView.BufferType.Normal);
                    var newRow = new TableRow(Activity);
                    newRow.AddView(newOption);
                    container.AddView(newRow);
                }
            }

            // Without a connected service the image refresh is left to OnServiceConnected.
            if (imageSetController != null)
            {
                imageSetController.FlushCache();
                OnImageSetUpdate(imageSetController, new EventArgs());
            }

            // Set last, so a null view leaves it false.
            DetailsHaveBeenLoaded = true;
        }

        void UploadPhoto()
        {
            var ft = FragmentManager.BeginTransaction();
            var frag = new PhotoPickerFragment();
            frag.Title = "Upload Photo";
            frag.Show(ft, "photo_picker");
            // ValueChanged is subscribed after Show; HandlePhotoPicker receives the picker as
            // sender.
            frag.ValueChanged += (sender, e) => HandlePhotoPicker(sender as PhotoPickerFragment, e);
        }

        void HandlePhotoPicker(PhotoPickerFragment picker, PhotoPickerFragment.PhotoPicker option)
        {
            // The picker is dismissed before either choice is acted on.
            picker.Dismiss();
            switch (option)
            {
                case PhotoPickerFragment.PhotoPicker.New:
                    // The camera photo is stored under a fixed name in Photos; a cancelled or
                    // faulted capture skips the upload.
                    mediaPicker.TakePhotoAsync(new StoreCameraMediaOptions { Name = "test.jpg", Directory = "Photos" }).ContinueWith(t =>
                    {
                        if (t.IsCanceled || t.IsFaulted)
                            return;

                        UploadPhotos(new string[] { t.Result.Path });
                    });
                    break;
                case PhotoPickerFragment.PhotoPicker.Existing:
                    var intent = new Intent(Activity, typeof(VinMobileA.Code.Activities.ImagePickerActivity));
                    // The chosen paths come back through OnActivityResult with ReqPickPhotos.
                    StartActivityForResult(intent, ReqPickPhotos);
                    break;
            }
        }

        void UploadPhotos(string[] filePaths)
        {
            // Hands the host Activity, the current Vehicle and the paths to the upload service.
            PhotoUploadService.UploadPhotos(Activity, Vehicle, filePaths);
        }

        void AddVehicle()
        {
            var builder = new AlertDialog.Builder(Activity);
            // Cancel only closes the dialog; Ok performs the add.
            builder.SetMessage("Add vehicle to " + CustomerFullName + "?")
                .SetPositiveButton("Ok", async (sender, args) => 
                {
                    XHUD.HUD.Show("Adding Vehicle");
                    // AddById sends the vehicle id with the flag true; AddByVin sends the VIN
                    // instead.
                    bool success = VehicleViewType == VehicleDetailsType.AddById
                        ? await AutoLeads.AddVehicle(AutoLeadId, Vehicle.Id, true)
                        : await AutoLeads.AddVehicleByVin(AutoLeadId, Vehicle.VIN);
                    XHUD.HUD.Dismiss();

                    if (success)
                    {
                        // On success two entries are popped, and a third in single-pane mode when
                        // the inventory list was not skipped; for example single-pane, not skipped
                        // gives three pops, and ExecutePendingTransactions applies them at once.
                        var manager = FragmentManager;
                        manager.PopBackStack();
                        manager.PopBackStack();
                        if (!IsDualPane && !HasSkippedInventoryList)
                            manager.PopBackStack();
                        manager.ExecutePendingTransactions();
                    }
                    else
                    {
                        Utils.RestFailureCheck();
                    }
                })
                .SetNegativeButton("Cancel", (sender, args) => { })
                .SetTitle("Vehicle Info");

            var dialog = builder.Create();
            dialog.Show();
        }
        #region IOnTouchListener Members

        public bool OnTouch(View v, MotionEvent e)
        {
            // Every touch feeds the gesture detector; returning false leaves the event for other
            // handlers.
            gestureDetector.OnTouchEvent(e);
            return false;
        }

        #endregion

        #region IOnGestureListener Members

        public bool OnDown(MotionEvent e)
        {
            return true;
        }

        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            // Flings with a missing event or vertical drift beyond SWIPE_MAX_OFF_PATH are ignored.
            if (e1 == null || e2 == null || Math.Abs(e1.GetY() - e2.GetY()) > App.SWIPE_MAX_OFF_PATH)
                return false;
            // A left swipe does nothing; a right swipe longer than SWIPE_MIN_DISTANCE and faster
            // than SWIPE_THRESHOLD_VELOCITY pops one back stack entry.
            if (e1.GetX() - e2.GetX() > App.SWIPE_MIN_DISTANCE && Math.Abs(velocityX) > App.SWIPE_THRESHOLD_VELOCITY)
            {
            }
            else if (e2.GetX() - e1.GetX() > App.SWIPE_MIN_DISTANCE && Math.Abs(velocityX) > App.SWIPE_THRESHOLD_VELOCITY)
            {
                var manager = FragmentManager;
                var ft = manager.BeginTransaction();
                manager.PopBackStack();
                ft.Commit();
            }
            return false;
        }

        public void OnLongPress(MotionEvent e) { }

        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            return true;
        }

        public void OnShowPress(MotionEvent e) { }

        /// <summary>
        /// Taps are not consumed here, leaving them to the button handlers.
        /// </summary>
        public bool OnSingleTapUp(MotionEvent e)
        {
            return false;
        }

        #endregion
    }
}
