/*
 * Sets up the Android application object at process start. It logs unobserved task exceptions,
 * starts the push SDK with default options and itself as the ready callback, hooks the Android
 * unhandled-exception event, and initializes the scanner and Insights. When the push SDK is ready,
 * OnAirshipReady stores the channel id as the device token, enables notifications and installs a
 * custom-layout factory.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Com.Elnonix;
using Com.Elnonix.Push.Notifications;
using System;
using System.Threading.Tasks;

namespace VinMobileA
{
    [Application]
    public class MainApp : Application, UAirship.IOnReadyCallback
    {
        /// <summary>
        /// The Xamarin runtime calls this JNI-handle constructor when it creates the managed peer
        /// for the Java application object.
        /// </summary>
        public MainApp(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();

            TaskScheduler.UnobservedTaskException += (sender, args) =>
            {
                Log.Error("VinMobile", "Unobserved exception", args.Exception);
            };

            var options = AirshipConfigOptions.LoadDefaultOptions(this);
            // Passing this as the callback makes the SDK call OnAirshipReady once it is ready.
            UAirship.TakeOff(this, options, this);

            AndroidEnvironment.UnhandledExceptionRaiser += MainApp_UnhandledExceptionHandler;

            VinScanner.Scanner.Initialize(this);
            Xamarin.Insights.Initialize("YOUR_INSIGHTS_API_KEY", this, false);
        }

        #region UAirship.IOnReadyCallback

        public void OnAirshipReady(UAirship airship)
        {
            // A null channel id is stored as an empty string, so the global token is never null.
            LorleTro.Common.Global.DeviceToken = airship.PushManager.ChannelId ?? string.Empty;

            airship.PushManager.PushEnabled = true;
            airship.PushManager.UserNotificationsEnabled = true;

            // The subject, message and icon ids must be views inside NotificationWithIconLayout.
            CustomLayoutNotificationFactory notificationFactory = new CustomLayoutNotificationFactory(this);
            notificationFactory.Layout = Resource.Layout.NotificationWithIconLayout;
            notificationFactory.LayoutIconDrawableId = Resource.Drawable.icon;
            notificationFactory.LayoutIconId = Resource.Id.notificationIcon;
            notificationFactory.LayoutSubjectId = Resource.Id.notificationTitle;
            notificationFactory.LayoutMessageId = Resource.Id.notificationText;
            airship.PushManager.NotificationFactory = notificationFactory;
        }

        #endregion UAirship.IOnReadyCallback

        #region Unhandled exception handling

        private void MainApp_UnhandledExceptionHandler(object sender, RaiseThrowableEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Removes the handler added in OnCreate.
            AndroidEnvironment.UnhandledExceptionRaiser -= MainApp_UnhandledExceptionHandler;

            base.Dispose(disposing);
        }

        #endregion Unhandled exception handling
    }
}
