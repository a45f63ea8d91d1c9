// Stand-in for the driver's-licence scanner SDK (namespace Acuant): the controller, its events and card types. Its licence key validation always refuses, so no capture or processing runs.
using System;
using Android.App;
using Android.Graphics;
using Android.OS;

namespace Acuant
{
    public enum TaskState
    {
        None,
        Running,
        Finished,
        Failed
    }

    public class Card : Java.Lang.Object
    {
    }

    public class DriversLicenseCard : Card
    {
        public string NameFirst { get; set; }
        public string NameLast { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public Bitmap FaceImage { get; set; }
    }

    public class ProcessImageRequestOptions
    {
        public int AcuantCardType { get; set; }
        public int Region { get; set; }
        public bool FaceDetect { get; set; }
    }

    public class ValidateLicenseKeyCompletedEventArgs : EventArgs
    {
        public ValidateLicenseKeyCompletedEventArgs(bool p0) { P0 = p0; }
        public bool P0 { get; private set; }
    }

    public class AcuantErrorEventArgs : EventArgs
    {
        public AcuantErrorEventArgs(int p0, string p1) { P0 = p0; P1 = p1; }
        public int P0 { get; private set; }
        public string P1 { get; private set; }
    }

    public class CardCroppingFinish2EventArgs : EventArgs
    {
        public Bitmap P0 { get; private set; }
        public bool P1 { get; private set; }
    }

    public class PDF417FinishEventArgs : EventArgs
    {
        public string P0 { get; private set; }
    }

    public class ProcessImageServiceCompletedEventArgs : EventArgs
    {
        public Card P0 { get; private set; }
    }

    public class CancelCaptureEventArgs : EventArgs
    {
    }

    /// <summary>
    /// One controller per process. Results arrive as events on the main thread, after the call
    /// that asked for them has returned.
    /// </summary>
    public class AcuantAndroidMobileSDKController : Java.Lang.Object
    {
        public const int ErrorInvalidLicenseKey = 1;
        static AcuantAndroidMobileSDKController instance;
        readonly Handler handler = new Handler(Looper.MainLooper);

        public event EventHandler<ValidateLicenseKeyCompletedEventArgs> ValidateLicenseKeyCompleted;
        public event EventHandler<AcuantErrorEventArgs> AcuantError;
        public event EventHandler<CardCroppingFinish2EventArgs> CardCroppingFinish2;
        public event EventHandler<PDF417FinishEventArgs> PDF417Finish;
        public event EventHandler<ProcessImageServiceCompletedEventArgs> ProcessImageServiceCompleted;
        public event EventHandler<CancelCaptureEventArgs> CancelCapture;

        AcuantAndroidMobileSDKController() { }

        public static AcuantAndroidMobileSDKController GetInstance(Activity activity)
        {
            return instance ?? (instance = new AcuantAndroidMobileSDKController());
        }

        public TaskState ActivationState { get; private set; }
        public TaskState ValidationState { get; private set; }

        /// <summary>
        /// Submits the key for validation. No key is accepted: validation ends Failed and reports
        /// the key as invalid.
        /// </summary>
        public void SetLicensekey(string key)
        {
            ValidationState = TaskState.Running;
            handler.Post(() =>
            {
                ValidationState = TaskState.Failed;
                ValidateLicenseKeyCompleted?.Invoke(this, new ValidateLicenseKeyCompletedEventArgs(false));
            });
        }

        public void ShowManualCameraInterface(Activity activity, int cardType, int region, bool isBarcodeSide)
        {
            RefuseUnlicensed();
        }

        public void ShowCameraInterfacePDF417(Activity activity, int cardType, int region)
        {
            RefuseUnlicensed();
        }

        public void CallProcessImageServices(Bitmap frontImage, Bitmap backImage, string barcodeData, Activity activity, ProcessImageRequestOptions options)
        {
            RefuseUnlicensed();
        }

        /// <summary>
        /// Unlike the SDK, which opens its camera screen or sends the images for processing, the
        /// three capture and processing calls here show and send nothing. They only post an
        /// AcuantError with ErrorInvalidLicenseKey to the main thread, so CardCroppingFinish2,
        /// PDF417Finish and ProcessImageServiceCompleted are never raised.
        /// </summary>
        void RefuseUnlicensed()
        {
            handler.Post(() => AcuantError?.Invoke(this, new AcuantErrorEventArgs(ErrorInvalidLicenseKey, "The license key has not been validated.")));
        }
    }
}
