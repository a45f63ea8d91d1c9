/*
 * Launcher activity that shows the splash theme and opens MainActivity at once; NoHistory keeps it
 * out of the back stack.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Content;

namespace VinMobileA
{
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Activity
    {
        public SplashActivity()
        {

        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            StartActivity(typeof(MainActivity));
        }
    }
}
