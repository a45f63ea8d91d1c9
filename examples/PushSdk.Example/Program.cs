// Example: the push SDK binding (ElnoNixBindings) used from C#, through the stand-in's JNI layer.
using System;
using System.IO;
using Android.App;
using Android.Locations;
using Android.Runtime;
using Com.Elnonix;
using Com.Elnonix.Push.Iam.View;
using Com.Elnonix.Push.Notifications;

/// <summary>
/// Sets the device's data directory and location, starts the push SDK, then exercises its location
/// manager and an in-app banner, with Clicks and Located printing what the SDK calls back.
/// </summary>
class Clicks : Java.Lang.Object, IBannerOnActionClickListener
{
    public void OnActionClick(NotificationActionButton p0) => Console.WriteLine("banner action clicked: " + p0.Id + " (" + p0.Label + ")");
}

class Located : Java.Lang.Object, IPendingResultResultCallback
{
    public void OnResult(Java.Lang.Object p0) { var l = (Location)p0; Console.WriteLine($"single location: {l.Latitude}, {l.Longitude}"); }
}

static class Program
{
    static void Main()
    {
        Device.DataDir = Path.Combine(Path.GetTempPath(), "pushsdk-example");
        Device.Location = new Location(LocationManager.NetworkProvider) { Latitude = 40.7128, Longitude = -74.006 };
        JNIEnv.Init();
        var app = new Application();
        UAirship.TakeOff(app, AirshipConfigOptions.LoadDefaultOptions(app), null);

        var locations = UAirship.Shared().LocationManager;
        locations.BackgroundLocationAllowed = true;
        Console.WriteLine("background location allowed: " + locations.BackgroundLocationAllowed);
        locations.RequestSingleLocation().OnResult(new Located());

        // The banner is created through raw JNI in two steps that use the same constructor
        // signature, and the returned local reference is handed to the wrapper, which takes
        // ownership of it.
        var h = JNIEnv.StartCreateInstance("com/elnonix/push/iam/view/BannerView", "(Landroid/content/Context;)V", new JValue(app));
        JNIEnv.FinishCreateInstance(h, "(Landroid/content/Context;)V", new JValue(app));
        var banner = Java.Lang.Object.GetObject<IBanner>(h, JniHandleOwnership.TransferLocalRef);
        var group = new NotificationActionButtonGroup();
        group.AddNotificationActionButton(new NotificationActionButton("open", "Open lead"));
        banner.SetNotificationActionButtonGroup(group);
        banner.SetText("New lead waiting");
        banner.SetOnActionClickListener(new Clicks());
        // The Java-side view behind the wrapper's handle is fetched to read the text set above and
        // to click the action whose id matches the button added earlier.
        var view = (com.elnonix.push.iam.view.BannerView)JavaSide.Target(banner.Handle);
        Console.WriteLine("banner shows: " + view.Text);
        view.ClickAction("open");
    }
}
