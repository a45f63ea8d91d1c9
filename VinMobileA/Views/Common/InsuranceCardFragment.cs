/*
 * Shows one customer's insurance card image and lets the user replace it with a camera photo that
 * is then uploaded. The customer id arrives in the fragment arguments, and the last shown bitmap
 * is kept in cardImage and carried across recreation through the saved instance state, so the
 * image store is asked only when no bitmap was restored. The camera button launches the capture
 * intent with a fixed temp file. OnActivityResult hands that file to OnImageCapture, which shows
 * it, uploads it, refreshes the stored copy on success and deletes the file. GetFileId gives the
 * same key to the image store and to the temp file name.
 */
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Text;
using Java.Util;
using LorleTro.Common;
using LorleTro.Models;
using VinMobileA.Util;
using XHUD;
using Environment = Android.OS.Environment;
using Net = Android.Net;

namespace VinMobileA.Views.Common
{
    public class InsuranceCardFragment : Fragment, IImageUpdated
    {
        /// <summary>
        /// Request code checked in OnActivityResult; the camera intent is the only request this
        /// fragment starts.
        /// </summary>
        private const int ReqImageCapture = 0;

        /// <summary>
        /// Bundle keys: the customer id lives in Arguments, while the bitmap lives in the saved
        /// instance state.
        /// </summary>
        private const string KeyCustomerId = "GlobalCustomerId";
        private const string KeyCardImage = "CardImage";

        private int globalCustomerId;

        /// <summary>
        /// Last shown card bitmap, set from the store's drawable or after a successful upload,
        /// saved in OnSaveInstanceState and disposed in OnDestroy.
        /// </summary>
        private Bitmap cardImage;

        private ImageView insuranceCard;
        private Button cameraButton;

        /// <summary>
        /// Android recreates fragments through a public parameterless constructor, so state must
        /// travel in Arguments, as NewInstance does.
        /// </summary>
        public InsuranceCardFragment() {}

        public static InsuranceCardFragment NewInstance(int globalCustomerId)
        {
            var fragment = new InsuranceCardFragment { Arguments = new Bundle() };
            fragment.Arguments.PutInt(KeyCustomerId, globalCustomerId);
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (savedInstanceState != null)
            {
                cardImage = (Bitmap) savedInstanceState.GetParcelable(KeyCardImage);
            }

            // Read on every creation, because Arguments survive recreation while the field does
            // not.
            globalCustomerId = Arguments.GetInt(KeyCustomerId);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.InsuranceCard, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            insuranceCard = view.FindViewById<ImageView>(Resource.Id.image_id_card);
            cameraButton = view.FindViewById<Button>(Resource.Id.button_id_camera);

            cameraButton.Click += OnCameraClick;

            // A restored bitmap skips the network request.
            if (cardImage != null)
            {
                insuranceCard.SetImageBitmap(cardImage);
            }
            else
            {
                string url = string.Format("{0}Customers/Identification/InsuranceCard/?id={1}",
                    Global.BaseCRMUrl,
                    globalCustomerId);

                // The fragment is passed as the IImageUpdated callback, and any drawable returned
                // at once goes through the same UpdatedImage; a null drawable leaves the view as
                // it is.
                UpdatedImage(null, null, UrlImageStore.DefaultRequestImage(GetFileId(), url, true, this));
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutParcelable(KeyCardImage, cardImage);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            if (cardImage != null)
            {
                cardImage.Dispose();
            }
        }

        public void UpdatedImage(string id, string url, Drawable drawable)
        {
            if (drawable != null)
            {
                // The drawable is cast to BitmapDrawable so that its bitmap can be kept for saving
                // with the instance state.
                cardImage = ((BitmapDrawable) drawable).Bitmap;
                insuranceCard.SetImageDrawable(drawable);
            }
        }

        private string GetFileId()
        {
            // Example: id 42 gives "InsuranceCard-42", encoded as "SW5zdXJhbmNlQ2FyZC00Mg==",
            // which serves as the store key and, with ".jpg" added, as the temp file name.
            string plainText = string.Format("InsuranceCard-{0}", globalCustomerId);
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(plainText);

            return System.Convert.ToBase64String(bytes);
        }

        private Net.Uri GetTempFileUri()
        {
            string fileName = string.Format("{0}.jpg", GetFileId());
            // The same customer always gets the same name, so OnActivityResult can rebuild the URI
            // the camera wrote to.
            var temp = new Java.IO.File(Activity.ExternalCacheDir, fileName);

            return Net.Uri.FromFile(temp);
        }

        private void OnCameraClick(object sender, System.EventArgs e)
        {
            var intent = new Intent(MediaStore.ActionImageCapture);
            var uri = GetTempFileUri();
            intent.PutExtra(MediaStore.ExtraOutput, uri);
            StartActivityForResult(intent, ReqImageCapture);
        }

        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok)
            {
                switch (requestCode)
                {
                    case ReqImageCapture:
                        // The capture intent returns no data when an output URI is given, so the
                        // file is read from the known temp path.
                        // A failed read or upload closes the HUD and is reported on the UI thread.
                        OnImageCapture(GetTempFileUri()).ContinueWith(t =>
                        {
                            HUD.Dismiss();
                            Utils.DisplayAlertDialog("Error", t.Exception.InnerException.Message);
                        }, System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());
                        break;
                }
            }
        }

        private async Task OnImageCapture(Net.Uri uri)
        {
            HUD.Show("Saving Insurance Card");

            // Decoded from the temp file the camera wrote; the bitmap is shown before the upload
            // and cleared again if the upload fails.
            var image = await BitmapExtensions.ReadFile(uri.Path, 800, 800);

            insuranceCard.SetImageBitmap(image);

            byte[] imageBytes = BitmapUtil.ToBytes(image);
            var success = await Customer.SaveInsuranceCard(globalCustomerId, imageBytes);

            if (!success)
            {
                insuranceCard.SetImageBitmap(null);
                Utils.RestFailureCheck();
            }
            else
            {
                cardImage = image;
                // The uploaded bytes replace the store's copy under the same key, so a later
                // request returns the new card.
                UrlImageStore.DefaultUpdateImage(GetFileId(), imageBytes);
            }

            // Deletion runs on a worker task after either outcome; an exception from the read or
            // the upload skips this and the HUD dismissal, and the continuation in
            // OnActivityResult then closes the HUD.
            await Task.Factory.StartNew(() => File.Delete(uri.Path));

            HUD.Dismiss();
        }
    }
}
