/*
 * Reads app settings from Android's default shared preferences; the wifi-only photo flag defaults
 * to false when it was never saved.
 */
using Android.Preferences;
using Android.Content;
using Android.App;
namespace LorleTro.Common.Util
{
    public class SettingsProvider : ISettingsProvider
    {
        private ISharedPreferences Preferences
        {
            get
            {
                // Preferences are fetched on each access, so a changed setting is seen on the next
                // read.
                return PreferenceManager.GetDefaultSharedPreferences(Application.Context);
            }
        }

        public bool IsWifiOnly
        {
            get
            {
                return this.Preferences.GetBoolean("Photos_WifiOnly", false);
            }
        }
    }
}
