// Stand-in for the VIN scanner SDK's binding (com.norravo.vinscanner): Scanner and CaptureActivity.
// The camera's decode is the launcher's `scan TEXT` (CaptureActivity.Deliver).
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace VinScanner
{
    [Register("com/norravo/vinscanner/Scanner", DoNotGenerateAcw = true)]
    public class Scanner : Java.Lang.Object
    {
        public static Context Context { get; private set; }

        public static void Initialize(Context context) { Context = context?.ApplicationContext ?? context; }
    }

    // Lets CaptureActivity offer a public OnCreate while the host still calls Activity's protected one.
    public abstract class CaptureActivityHost : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState) => ((CaptureActivity)this).OnCreate(savedInstanceState);
        protected void ActivityOnCreate(Bundle savedInstanceState) => base.OnCreate(savedInstanceState);
    }

    // Shows the camera view; a decoded VIN is returned to the caller as the activity result.
    [Register("com/norravo/vinscanner/scanner/CaptureActivity", DoNotGenerateAcw = true)]
    public class CaptureActivity : CaptureActivityHost
    {
        public const string ExtraVin = "com.vautoo.scanner.CAPTURE_ACTIVITY_VIN";

        public new virtual void OnCreate(Bundle savedInstanceState)
        {
            ActivityOnCreate(savedInstanceState);
            SetContentView(Resource.Layout.vin_capture);
        }

        // A barcode read by the camera: a valid VIN (an 18-character Code 39 read may lead with 'I') ends the scan.
        public virtual bool OnDecoded(string text)
        {
            var vin = (text ?? "").Trim().ToUpperInvariant();
            if (vin.Length == 18 && vin[0] == 'I') vin = vin.Substring(1);
            if (vin.Length != 17 || vin.Any(c => !char.IsLetterOrDigit(c) || c == 'I' || c == 'O' || c == 'Q')) return false;
            SetResult(Result.Ok, new Intent().PutExtra(ExtraVin, vin));
            Finish();
            return true;
        }

        // The camera's decode for the capture activity on screen; false when none is shown or the text is no VIN.
        public static bool Deliver(string text) => Device.Current is CaptureActivity capture && capture.OnDecoded(text);
    }

    // The scanner's own resources; ids are taken from the app's at start (ResourceIdManager).
    public class Resource
    {
        static Resource() { ResourceIdManager.UpdateIdValues(); }

        public class Id
        {
            static Id() { ResourceIdManager.UpdateIdValues(); }
        }

        public class Layout
        {
            public static int vin_capture = 2130903154;
            static Layout() { ResourceIdManager.UpdateIdValues(); }
        }
    }
}
