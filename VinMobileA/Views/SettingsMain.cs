/*
 * Shows the settings screen from a preference resource, fills it with notification settings loaded
 * remotely, and saves those settings back on every pause. It binds to PhotoUploadService while it
 * exists to reach its image queue controller, which is restarted on pause. Preferences are moved
 * between the settings object and the default shared preferences by PreferencesSerializer.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Preferences;
using Android.Widget;
using VinMobileA.Code.Services;
using VinMobileA.Util;
using LorleTro.Models;
using LorleTro.Common.Controller;

using Android.Content;
using Android.Content.PM;

namespace VinMobileA.Views
{
    public class SettingsMain : PreferenceFragment, IServiceConnection
    {
        private PhotoUploadService.LocalBinder photoUploadService;
        private ImageQueueController imageQueueController;


        public SettingsMain()
        {

        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Bind service
            Activity.BindService(new Intent(Activity, typeof(PhotoUploadService)), this, Bind.AutoCreate);

            LoadNotificationSettings();
            UpdatePreferences();
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            Utils.SetupDefaultActionBar(Activity.ActionBar, "Settings");

            return view;
        }

        public override async void OnPause()
        {
            base.OnPause();

            // The controller is null until the service connects or after it disconnects, so a
            // pause before connection skips the restart.
            if (imageQueueController != null)
                imageQueueController.Restart();
            
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Activity);

            // Rebuilds the settings from the preference values the user may have edited, then
            // saves them remotely each time the screen pauses.
            NotificationSettings settings = PreferencesSerializer.Deserialize<NotificationSettings>(prefs);
            
            bool saveSucesss = await NotificationSettings.Save(settings);
    
            if (!saveSucesss)
                Utils.RestFailureCheck();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

        // Pairs with the bind in OnCreate so the service connection ends with the fragment.
        Activity.UnbindService(this);
        }

        public void OnServiceConnected(ComponentName name, IBinder binder)
        {
            photoUploadService = (PhotoUploadService.LocalBinder)binder;
            imageQueueController = photoUploadService.Service.Controller;
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            photoUploadService = null;
            imageQueueController = null;
        }

        private void UpdatePreferences()
        {
            // Clearing the screen first means a reload replaces the preferences rather than adding
            // a second copy.
            PreferenceScreen = null;
            AddPreferencesFromResource(Resource.Layout.Preference);

            FindPreference("Version").Summary = Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0).VersionName;
        }

        private async void LoadNotificationSettings()
        {
            ProgressDialog dialog = ProgressDialog.Show(Activity, null, "Loading Settings");

            NotificationSettings notificationSettings = await NotificationSettings.Load();
            dialog.Dismiss();

            // Activity can be null if the fragment was detached while the load was awaited.
            if (notificationSettings != null && Activity != null)
            {
                ISharedPreferences sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(Activity);
                // Writes the loaded values into the default shared preferences, then rebuilds the
                // screen so its widgets show them.
                PreferencesSerializer.Serialize<NotificationSettings>(sharedPreferences, notificationSettings);
    
                UpdatePreferences();
            }
            else
            {
                Utils.RestFailureCheck();
            }
        }
    }
}
