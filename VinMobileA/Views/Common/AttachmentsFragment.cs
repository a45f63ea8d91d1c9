/*
 * Lets the user photograph a document for a customer and upload it as an attachment. On first view
 * it starts the camera with a temp file in the external cache. That file's Uri is kept in saved
 * state across recreation, and the photo is previewed once it exists. Choosing any spinner entry
 * but the first enables saving. Saving creates the attachment record, then uploads the scaled
 * photo as its resource and pops the fragment on success.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using LorleTro.Common.Model.Attachments;

using VinMobileA.Util;

using Java.IO;

using Uri = Android.Net.Uri;

namespace VinMobileA.Views.Common
{
	public class AttachmentsFragment : Fragment
	{
		/// <summary>
		/// Passed as both width and height bounds to ReadFile, for the preview and for the upload.
		/// </summary>
		const int MaxImageSize = 800;

		const int ReqImageCapture = 1;

		const string KeyAttachment = "Attachment";
		const string KeyDealerId = "DealerId";
		public const string KeyCustomerId = "CustomerId";

		Spinner attachmentType;
		EditText description;
		Button saveButton;


		private long dealerId;
		private long customerId;
		/// <summary>
		/// File Uri the camera writes to. It is set before the camera starts and restored in
		/// OnCreate, so it survives recreation while the camera is open.
		/// </summary>
		private Uri attachment;


		public AttachmentsFragment ()
		{
		}

		/// <summary>
		/// The ids travel in Arguments, which survive fragment recreation; OnCreate reads them back
		/// from there.
		/// </summary>
		public static AttachmentsFragment NewInstance (long dealerId, long customerId)
		{
			var fragment = new AttachmentsFragment ();
			fragment.Arguments = new Bundle ();
			fragment.Arguments.PutLong (KeyDealerId, dealerId);
			fragment.Arguments.PutLong (KeyCustomerId, customerId);
			return fragment;
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			dealerId = Arguments.GetLong (KeyDealerId);
			customerId = Arguments.GetLong (KeyCustomerId);
			if (savedInstanceState != null && savedInstanceState.ContainsKey (KeyAttachment)) {
				attachment = Uri.Parse (savedInstanceState.GetString (KeyAttachment));
			}
		}

		public override void OnResume ()
		{
			base.OnResume ();
			Activity.ActionBar.Title = "Attachments";
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate (Resource.Layout.add_attachment_frag, container, false);
		}

		public async override void OnViewCreated (View view, Bundle savedInstanceState)
		{
			base.OnViewCreated (view, savedInstanceState);

			saveButton = view.FindViewById<Button> (Resource.Id.saveButton);
			saveButton.Enabled = false;
			saveButton.Click += OnSaveClick;

			attachmentType = view.FindViewById<Spinner> (Resource.Id.attachmentTypes);
			attachmentType.Adapter = new AttachmentTypeAdapter ();
			attachmentType.ItemSelected += OnTypeSelected;
			description = view.FindViewById<EditText> (Resource.Id.descriptionText);

			// Opens the camera only on first creation; after recreation the saved photo is just
			// shown again, once the camera has written it.
			if (attachment == null) {
				StartCamera ();
			}
			else if (System.IO.File.Exists (attachment.Path)) {
				await ApplyAttachment (view, attachment);
			}
		}

		public override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);
			if (attachment != null) {
				outState.PutString (KeyAttachment, attachment.ToString ());
			}
		}

		void OnTypeSelected (object sender, AdapterView.ItemSelectedEventArgs args)
		{
			// Position 0 counts as no selection, so saving stays disabled until a real type is
			// picked.
			saveButton.Enabled = args.Position != 0;
		}

		private LorleTro.Common.Model.Attachments.AttachmentType GetSelectedType ()
		{
			var selected = attachmentType.SelectedItemPosition;
			if (selected > 0) {
				// Enum.GetValues orders values by underlying value, so spinner position 1 maps to
				// the lowest AttachmentType. The adapter's rows after the first must follow that
				// order.
				return (AttachmentType)Enum.GetValues (typeof(AttachmentType)).GetValue (selected - 1);
			}
			return 0; // invalid
		}

		async void OnSaveClick (object sender, EventArgs args)
		{
			var progress = ProgressDialog.Show (Activity, null, "Saving...");

			var request = new CreateAttachmentRequest ();
			request.DealerId = dealerId;
			request.CustomerId = customerId;
			request.Type = GetSelectedType ();
			request.Description = description.Text;

			// This local shadows the Uri field, which is why the photo path below is read through
			// this.attachment.
			var attachment = await LorleTro.Common.Model.Attachments.Attachment.CreateAttachment (request);
			if (attachment == null) {
				progress.Dismiss ();
				Utils.RestFailureCheck ();
			}
			else {
				var type = AttachmentResourceType.Other;
				// TitleApp maps to TitleAppFront and the three document types map to Image. Any
				// other type stays Other.
				switch (request.Type) {
				case AttachmentType.TitleApp:
					type = AttachmentResourceType.TitleAppFront;
					break;
				case AttachmentType.DriversLicense:
				case AttachmentType.Evalution:
				case AttachmentType.CustomerDoc:
					type = AttachmentResourceType.Image;
					break;
				}
				var resource = new CreateResourceRequest ();
				resource.DealerId = dealerId;
				// A missing id is sent as -1 instead of failing here.
				resource.AttachmentId = attachment.AttachmentId ?? -1;
				resource.Type = type;
				resource.Content = (await this.attachment.Path.ReadFile (MaxImageSize, MaxImageSize)).ToBytes ();

				var result = await LorleTro.Common.Model.Attachments.AttachmentResource.CreateResource (resource);
				progress.Dismiss ();
				if (result == null) {
					Utils.RestFailureCheck ();
				}
				else {
					// The fragment may have been detached during the awaited uploads; without an
					// activity nothing further is touched.
					if (Activity != null) {
						var target = TargetFragment as CustomerDashboardFragment;
						if (target != null) {
							// Applies only when this fragment was given the dashboard as its
							// target fragment.
							target.AttachmentCount++;
						}
						Utils.PopFragment (this);
					}
				}
			}
		}

		async Task ApplyAttachment (View v, Uri attachment)
		{
			// Decoding runs on a pool thread. The await resumes on the UI context before the
			// bitmap is set on the view.
			var image = await Task.Run (() => attachment.Path.ReadFile (MaxImageSize, MaxImageSize));
			v.FindViewById<ImageView> (Resource.Id.imagePreview).SetImageBitmap (image);
		}

		void StartCamera ()
		{
			var intent = new Intent (MediaStore.ActionImageCapture);
			attachment = GetTempFileUri ();
			intent.PutExtra (MediaStore.ExtraOutput, attachment);
			StartActivityForResult (intent, ReqImageCapture);
		}

		Uri GetTempFileUri ()
		{
			// Named by the current UTC tick count, so each capture gets a new file.
			var filename = string.Format ("{0}.jpg", DateTime.UtcNow.Ticks);
			var path = new Java.IO.File (Activity.ExternalCacheDir, filename);
			return Uri.FromFile (path);
		}

		public async override void OnActivityResult (int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);

			if (requestCode == ReqImageCapture) {
				if (resultCode == Result.Ok) {
					// View is null if the result arrives before the view exists. In that case
					// OnViewCreated later shows the photo from the restored Uri.
					if (View != null) {
						await ApplyAttachment (View, attachment);
					}
				}
				else {
					// A cancelled or failed capture leaves nothing to attach, so the fragment
					// closes.
					Utils.PopFragment (this);
				}
			}
		}
	}
}
