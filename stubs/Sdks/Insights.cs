// Stand-in for Xamarin.Insights (crash and usage reporting): records nothing and sends nothing.
using Android.Content;

namespace Xamarin
{
    public static class Insights
    {
        public static void Initialize(string apiKey, Context appContext, bool blockOnStartupCrashes = true)
        {
        }
    }
}
