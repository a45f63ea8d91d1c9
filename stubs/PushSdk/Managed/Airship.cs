// Stand-in for the push SDK's binding library: UAirship, its config, PushManager, notification factories,
// PushMessage and BaseIntentReceiver. Push messages come from the launcher's `push` command (BaseIntentReceiver.Deliver, then Open).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Com.Elnonix.Location;
using Com.Elnonix.Push;
using Com.Elnonix.Push.Notifications;

namespace Com.Elnonix
{
    [Register("com/elnonix/AirshipConfigOptions", DoNotGenerateAcw = true)]
    public class AirshipConfigOptions : Java.Lang.Object
    {
        public string DevelopmentAppKey { get; set; }
        public string DevelopmentAppSecret { get; set; }
        public string ProductionAppKey { get; set; }
        public string ProductionAppSecret { get; set; }
        public bool InProduction { get; set; }
        public string GcmSender { get; set; }

        // Reads the app's airshipconfig.properties (key = value lines) from its assets, if present.
        public static AirshipConfigOptions LoadDefaultOptions(Context context)
        {
            // The context argument is never used here: the file is read from a path in the app
            // directory on disk, while the library reads airshipconfig.properties through the
            // context's assets.
            var options = new AirshipConfigOptions();
            var path = Path.Combine(Device.AppDir, "Assets", "airshipconfig.properties");
            if (!File.Exists(path)) return options;
            foreach (var line in File.ReadAllLines(path))
            {
                var kv = line.Split('=', 2);
                if (kv.Length < 2 || line.TrimStart().StartsWith("#")) continue;
                var value = kv[1].Trim();
                switch (kv[0].Trim())
                {
                    case "developmentAppKey": options.DevelopmentAppKey = value; break;
                    case "developmentAppSecret": options.DevelopmentAppSecret = value; break;
                    case "productionAppKey": options.ProductionAppKey = value; break;
                    case "productionAppSecret": options.ProductionAppSecret = value; break;
                    case "inProduction": options.InProduction = value.Equals("true", StringComparison.OrdinalIgnoreCase); break;
                    case "gcmSender": options.GcmSender = value; break;
                }
            }
            return options;
        }
    }

    [Register("com/elnonix/UAirship", DoNotGenerateAcw = true)]
    public class UAirship : Java.Lang.Object
    {
        static UAirship shared;
        UALocationManager locationManager;

        [Register("com/elnonix/UAirship$OnReadyCallback", "", "")]
        public interface IOnReadyCallback : IJavaObject
        {
            void OnAirshipReady(UAirship airship);
        }

        UAirship(Application application, AirshipConfigOptions options)
        {
            ApplicationContext = application ?? Application.Context;
            AirshipConfigOptions = options ?? new AirshipConfigOptions();
            Store = new com.elnonix.PreferenceDataStore(ApplicationContext);
            PushManager = new PushManager(this);
        }

        public Context ApplicationContext { get; }
        public AirshipConfigOptions AirshipConfigOptions { get; }
        public PushManager PushManager { get; }
        internal com.elnonix.PreferenceDataStore Store { get; }

        // The Java location manager, reached through the binding.
        public UALocationManager LocationManager
        {
            get
            {
                if (locationManager != null) return locationManager;
                var k = JNIEnv.FindClass("com/elnonix/location/UALocationManager");
                var ctor = JNIEnv.GetMethodID(k, "<init>", "(Landroid/content/Context;Lcom/elnonix/PreferenceDataStore;)V");
                var store = JavaSide.NewRef(Store);
                var h = JNIEnv.NewObject(k, ctor, new JValue((IJavaObject)ApplicationContext), new JValue(store));
                JNIEnv.DeleteLocalRef(store);
                return locationManager = Java.Lang.Object.GetObject<UALocationManager>(h, JniHandleOwnership.TransferLocalRef);
            }
        }

        public static bool IsFlying => shared != null;

        public static UAirship Shared() => shared ?? throw new InvalidOperationException("TakeOff must be called before Shared()");

        public static void TakeOff(Application application, AirshipConfigOptions options, IOnReadyCallback readyCallback)
        {
            if (shared != null) return;
            shared = new UAirship(application, options);
            readyCallback?.OnAirshipReady(shared);
            shared.PushManager.Register();
        }

        // Lands the SDK so that the next TakeOff starts afresh.
        public static void Land() => shared = null;
    }
}

namespace Com.Elnonix.Push
{
    [Register("com/elnonix/push/PushManager", DoNotGenerateAcw = true)]
    public class PushManager : Java.Lang.Object
    {
        const string ChannelKey = "com.elnonix.push.CHANNEL_ID";
        readonly UAirship airship;

        internal PushManager(UAirship airship) { this.airship = airship; }

        // Null until the channel is registered (after TakeOff on the first run; kept afterwards).
        public string ChannelId => airship.Store.getString(ChannelKey, null);
        public bool PushEnabled { get; set; }
        public bool UserNotificationsEnabled { get; set; }
        public NotificationFactory NotificationFactory { get; set; }

        internal void Register()
        {
            Device.Post(() =>
            {
                // The channel id is a random GUID made and stored on the device, and no server is
                // contacted, so registration in this stub never fails and receivers only ever get
                // OnChannelRegistrationSucceeded; in the library the channel id comes from the
                // push backend and registration can fail.
                if (ChannelId == null) airship.Store.put(ChannelKey, Guid.NewGuid().ToString());
                var intent = new Intent(BaseIntentReceiver.ActionChannelUpdated).PutExtra(BaseIntentReceiver.ExtraChannelId, ChannelId);
                BaseIntentReceiver.Send(airship.ApplicationContext, intent);
            });
        }
    }

    [Register("com/elnonix/push/PushMessage", DoNotGenerateAcw = true)]
    public class PushMessage : Java.Lang.Object
    {
        public const string ExtraAlert = "com.elnonix.push.ALERT";
        public const string ExtraTitle = "com.elnonix.push.TITLE";

        public PushMessage(Bundle pushBundle) { PushBundle = pushBundle ?? new Bundle(); }
        public Bundle PushBundle { get; }
        public string Alert => PushBundle.GetString(ExtraAlert);
        public string Title => PushBundle.GetString(ExtraTitle);
    }

    // The app's receiver of push events; the SDK sends it intents and it calls the matching On* method.
    [Register("com/elnonix/push/BaseIntentReceiver", DoNotGenerateAcw = true)]
    public abstract class BaseIntentReceiver : BroadcastReceiver
    {
        public const string ActionPushReceived = "com.elnonix.push.RECEIVED";
        public const string ActionNotificationOpened = "com.elnonix.push.OPENED";
        public const string ActionChannelUpdated = "com.elnonix.CHANNEL_UPDATED";
        public const string ExtraPushMessage = "com.elnonix.push.EXTRA_PUSH_MESSAGE";
        public const string ExtraNotificationId = "com.elnonix.push.NOTIFICATION_ID";
        public const string ExtraChannelId = "com.elnonix.push.EXTRA_CHANNEL_ID";
        static int lastNotificationId = 1000;
        static readonly Dictionary<int, Java.Lang.Object> posted = new Dictionary<int, Java.Lang.Object>();

        protected BaseIntentReceiver() { }

        public override void OnReceive(Context context, Intent intent)
        {
            var message = new PushMessage(intent.GetBundleExtra(ExtraPushMessage));
            var id = intent.GetIntExtra(ExtraNotificationId, -1);
            // Only these three actions are handled, so this stub never calls
            // OnNotificationActionOpened, which the library calls when a notification's action
            // button is tapped; the bool returned by OnNotificationOpened is also ignored here.
            switch (intent.Action)
            {
                case ActionChannelUpdated:
                    var channel = intent.GetStringExtra(ExtraChannelId);
                    if (channel != null) OnChannelRegistrationSucceeded(context, channel);
                    else OnChannelRegistrationFailed(context);
                    break;
                case ActionPushReceived:
                    if (id < 0) OnBackgroundPushReceived(context, message);
                    else OnPushReceived(context, message, id);
                    break;
                case ActionNotificationOpened:
                    OnNotificationOpened(context, message, id);
                    break;
            }
        }

        protected abstract void OnChannelRegistrationSucceeded(Context context, string channelId);
        protected abstract void OnChannelRegistrationFailed(Context context);
        protected abstract void OnPushReceived(Context context, PushMessage message, int notificationId);
        protected abstract void OnBackgroundPushReceived(Context context, PushMessage message);
        protected abstract bool OnNotificationOpened(Context context, PushMessage message, int notificationId);
        protected abstract bool OnNotificationActionOpened(Context context, PushMessage message, int notificationId, string buttonId, bool isForeground);

        // A push arrives: with user notifications on it is posted (shown through the NotificationFactory) and the
        // app's receiver hears of it. Returns the notification id (-1: not posted).
        public static int Deliver(Context context, PushMessage message)
        {
            context ??= Application.Context;
            var push = UAirship.IsFlying ? UAirship.Shared().PushManager : null;
            var shown = push != null && push.PushEnabled && push.UserNotificationsEnabled;
            var id = shown ? ++lastNotificationId : -1;
            var notification = shown ? push.NotificationFactory?.CreateNotification(message, id) : null;
            // The factory's result is only added to Device.Shown; it is not posted through
            // Android's NotificationManager, which is how the library shows a notification.
            if (notification != null) { Device.Shown.Add(notification); posted[id] = notification; }
            Send(context, new Intent(ActionPushReceived).PutExtra(ExtraPushMessage, message.PushBundle).PutExtra(ExtraNotificationId, id));
            return id;
        }

        // The user opens a posted notification: it goes and the app's receiver is told.
        public static void Open(Context context, PushMessage message, int notificationId)
        {
            context ??= Application.Context;
            if (posted.Remove(notificationId, out var notification)) Device.Shown.Remove(notification);
            Send(context, new Intent(ActionNotificationOpened).PutExtra(ExtraPushMessage, message.PushBundle).PutExtra(ExtraNotificationId, notificationId));
        }

        // Sends the intent to the app's declared receivers ([BroadcastReceiver] subclasses of this class) on the UI thread.
        internal static void Send(Context context, Intent intent)
        {
            // This is not an Android broadcast: every non-abstract subclass marked
            // [BroadcastReceiver] in a loaded assembly gets a new instance, and no manifest entry
            // or intent filter is checked, while a real broadcast reaches only receivers whose
            // filters match the action.
            foreach (var t in Receivers())
            {
                var receiver = (BaseIntentReceiver)Activator.CreateInstance(t);
                Device.Post(() => receiver.OnReceive(context, intent));
            }
        }

        static IEnumerable<Type> Receivers() =>
            AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
            {
                try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
            }).Where(t => !t.IsAbstract && typeof(BaseIntentReceiver).IsAssignableFrom(t) && t.IsDefined(typeof(BroadcastReceiverAttribute), false));
    }
}

namespace Com.Elnonix.Push.Notifications
{
    [Register("com/elnonix/push/notifications/NotificationFactory", DoNotGenerateAcw = true)]
    public abstract class NotificationFactory : Java.Lang.Object
    {
        protected NotificationFactory(Context context) { Context = context; }
        public Context Context { get; }
        public abstract Java.Lang.Object CreateNotification(PushMessage message, int notificationId);
    }

    // Builds the notification's view from the app's layout: icon, subject (title) and message (alert).
    [Register("com/elnonix/push/notifications/CustomLayoutNotificationFactory", DoNotGenerateAcw = true)]
    public class CustomLayoutNotificationFactory : NotificationFactory
    {
        public CustomLayoutNotificationFactory(Context context) : base(context) { }
        public int Layout { get; set; }
        public int LayoutIconDrawableId { get; set; }
        public int LayoutIconId { get; set; }
        public int LayoutSubjectId { get; set; }
        public int LayoutMessageId { get; set; }

        public override Java.Lang.Object CreateNotification(PushMessage message, int notificationId)
        {
            // Returns the inflated View itself, not the android.app.Notification built with
            // RemoteViews that the library's factory returns.
            if (Layout == 0 || message.Alert == null) return null;
            var view = LayoutInflater.From(Context).Inflate(Layout, null);
            (view.FindViewById(LayoutIconId) as ImageView)?.SetImageResource(LayoutIconDrawableId);
            if (view.FindViewById(LayoutSubjectId) is TextView subject) subject.Text = message.Title ?? "";
            if (view.FindViewById(LayoutMessageId) is TextView text) text.Text = message.Alert;
            return view;
        }
    }
}
