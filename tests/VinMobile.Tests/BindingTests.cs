/*
 * Drives the push SDK and scanner bindings through the JNI layer: Java objects are built by class
 * name and constructor signature, wrapped as managed objects, and then called from the Java side
 * to check that managed listeners, callbacks and overrides receive those calls. The static
 * constructor prepares one data directory, one Application and the JNI environment for every test
 * in the class. The location tests share Device.Location and the preference data behind each new
 * location manager, so each sets Device.Location before creating a manager, and a flag written
 * through one manager is read back through the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Locations;
using Android.Runtime;
using Android.Webkit;
using Com.Elnonix;
using Com.Elnonix.Actions;
using Com.Elnonix.Location;
using Com.Elnonix.Push.Iam.View;
using Com.Elnonix.Push.Notifications;
using Com.Elnonix.Widget;
using Java.Interop;
using Xunit;

namespace VinMobile.Tests
{
    // The bindings (ElnoNixBindings for the push SDK, VinScannerBindings registrations) driven through the JNI layer.
    public class BindingTests
    {
        static readonly Application App;

        static BindingTests()
        {
            // The ??= keeps a data directory that is already set; otherwise a new temporary one
            // named with a fresh Guid is used, so a run never starts with preference data left by
            // an earlier run.
            Device.DataDir ??= Path.Combine(Path.GetTempPath(), "vinmobile-bindings-" + Guid.NewGuid().ToString("N"));
            App = new Application();
            JNIEnv.Init();
        }

        /// <summary>
        /// Each call builds a new manager through the Java constructor taking (Context,
        /// PreferenceDataStore), with a new store over the same App, so whatever the store writes
        /// is seen by every later manager.
        /// </summary>
        static UALocationManager NewLocationManager()
        {
            var k = JNIEnv.FindClass("com/elnonix/location/UALocationManager");
            var ctor = JNIEnv.GetMethodID(k, "<init>", "(Landroid/content/Context;Lcom/elnonix/PreferenceDataStore;)V");
            var store = JavaSide.NewRef(new com.elnonix.PreferenceDataStore(App));
            // TransferLocalRef hands the local reference returned by NewObject to the managed
            // wrapper.
            return Java.Lang.Object.GetObject<UALocationManager>(JNIEnv.NewObject(k, ctor, new JValue(App), new JValue(store)), JniHandleOwnership.TransferLocalRef);
        }

        /// <summary>
        /// The latitude set here, 40.7128, is the one the location test expects to see delivered.
        /// </summary>
        static Location Here() => new Location(LocationManager.NetworkProvider) { Latitude = 40.7128, Longitude = -74.006 };

        class ActionClicks : Java.Lang.Object, IBannerOnActionClickListener
        {
            public readonly List<string> Labels = new List<string>();
            public void OnActionClick(NotificationActionButton p0) => Labels.Add(p0.Label);
        }

        class Dismissed : Java.Lang.Object, IBannerOnDismissClickListener
        {
            public int Count;
            public void OnDismissClick() => Count++;
        }

        class ResultCallback : Java.Lang.Object, Com.Elnonix.IPendingResultResultCallback
        {
            public Java.Lang.Object Result;
            public void OnResult(Java.Lang.Object p0) => Result = p0;
        }

        class Finished : Java.Lang.Object, IActionCompletionCallback
        {
            public readonly List<string> Values = new List<string>();
            /// <summary>
            /// Each entry is the argument value and the result status joined by a slash; the
            /// run-actions test expects "\"vip\"/0", with the value still in its JSON quotes.
            /// </summary>
            public void OnFinish(ActionArguments p0, ActionResult p1) => Values.Add(p0.Value + "/" + p1.Status);
        }

        class Client : UAWebViewClient
        {
            public WebView Closed;
            protected override void OnClose(WebView p0) => Closed = p0;
        }

        [Fact]
        public void Banner_StylesAndReportsClicksToListeners()
        {
            // Creation takes two steps with the same constructor signature, and only then is the
            // handle wrapped as an IBanner.
            var h = JNIEnv.StartCreateInstance("com/elnonix/push/iam/view/BannerView", "(Landroid/content/Context;)V", new JValue(App));
            JNIEnv.FinishCreateInstance(h, "(Landroid/content/Context;)V", new JValue(App));
            var banner = Java.Lang.Object.GetObject<IBanner>(h, JniHandleOwnership.TransferLocalRef);
            var group = new NotificationActionButtonGroup();
            group.AddNotificationActionButton(new NotificationActionButton("open", "Open lead"));
            banner.SetNotificationActionButtonGroup(group);
            banner.SetText("New lead");
            banner.SetPrimaryColor(0x336699);
            var clicks = new ActionClicks();
            var dismissed = new Dismissed();
            banner.SetOnActionClickListener(clicks);
            banner.SetOnDismissClickListener(dismissed);

            // JavaSide.Target gives the Java-side BannerView behind the handle; its ClickAction
            // and ClickDismiss must reach the managed listeners set above.
            var view = (com.elnonix.push.iam.view.BannerView)JavaSide.Target(banner.Handle);
            view.ClickAction("open");
            view.ClickDismiss();

            Assert.Equal("New lead", view.Text);
            Assert.Equal(0x336699, view.PrimaryColor);
            Assert.Equal(new[] { "Open lead" }, clicks.Labels);
            Assert.Equal(1, dismissed.Count);
        }

        [Fact]
        public void LocationManager_KeepsBackgroundFlagAndDeliversTheDeviceLocation()
        {
            Device.Location = Here();
            var manager = NewLocationManager();
            // Updates are switched off before the listener and flag are set, so that switching
            // them on below is a change, and exactly one location must reach the event.
            manager.LocationUpdatesEnabled = false;
            var seen = new List<Location>();
            manager.Location += (s, e) => seen.Add(e.P0);
            manager.BackgroundLocationAllowed = true;
            manager.LocationUpdatesEnabled = true;

            Assert.True(manager.BackgroundLocationAllowed);
            // A fresh manager reports the flag too, which shows it was kept in the shared
            // preference data and not only in the first manager.
            Assert.True(NewLocationManager().BackgroundLocationAllowed);
            Assert.Equal(40.7128, Assert.Single(seen).Latitude);
            var single = new ResultCallback();
            manager.RequestSingleLocation().OnResult(single);
            // Assert.Same requires the very Location object set on Device.Location, not a copy.
            Assert.Same(Device.Location, single.Result);
        }

        [Fact]
        public void WebViewClient_CloseCommandReachesTheManagedOverride()
        {
            var client = new Client();
            var view = new WebView(App);
            // The Java-side shouldOverrideUrlLoading gets the action scheme and the close command
            // as a URL; it must return true and hand the same WebView to the managed OnClose
            // override.
            var handled = (bool)JavaSide.Call(JavaSide.Target(client.Handle), "shouldOverrideUrlLoading", "(Landroid/webkit/WebView;Ljava/lang/String;)Z", view, UAWebViewClient.UaActionScheme + "://" + UAWebViewClient.CloseCommand);

            Assert.True(handled);
            Assert.Same(view, client.Closed);
        }

        [Fact]
        public void PendingResult_StaysPendingWithoutLocationAndCancels()
        {
            // With no device location the request cannot complete, so it stays pending until
            // Cancel marks it both canceled and done.
            Device.Location = null;
            var pending = NewLocationManager().RequestSingleLocation(NewLocationManager().LocationRequestOptions);
            Assert.False(pending.IsDone);
            pending.Cancel();
            Assert.True(pending.IsCanceled);
            Assert.True(pending.IsDone);
        }

        [Fact]
        public void RunActions_CallsTheCompletionCallback()
        {
            var client = new UAWebViewClient();
            var finished = new Finished();
            client.SetActionCompletionCallback(finished);
            // The web view is passed as null; the run-actions URL carries one action whose value
            // is vip, and the callback must be called exactly once.
            JavaSide.Call(JavaSide.Target(client.Handle), "shouldOverrideUrlLoading", "(Landroid/webkit/WebView;Ljava/lang/String;)Z", null, "uairship://run-actions?add_tags_action=vip");

            Assert.Equal(new[] { "\"vip\"/0" }, finished.Values);
        }

        [Fact]
        public void LocationListener_AddedIsCalledAndRemovedIsNot_OptionsSerialize()
        {
            Device.Location = Here();
            var manager = NewLocationManager();
            var listener = new Listener();
            // The listener is added while updates are off, so switching them on delivers one
            // location to it; after it is removed, setting the flag on again must not raise its
            // count above 1.
            manager.LocationUpdatesEnabled = false;
            manager.BackgroundLocationAllowed = true;
            manager.AddLocationListener(listener);
            manager.LocationUpdatesEnabled = true;
            manager.RemoveLocationListener(listener);
            manager.LocationUpdatesEnabled = true;

            Assert.Equal(1, listener.Count);
            // The default request options are checked only as JSON text holding a priority of 2.
            Assert.Contains("\"priority\":2", manager.LocationRequestOptions.ToJsonValue().ToString());
        }

        class Listener : Java.Lang.Object, ILocationListener
        {
            public int Count;
            public void OnLocationChanged(Location p0) => Count++;
        }

        [Fact]
        public void Registrations_ResolveJavaNamesToManagedTypes()
        {
            // Each Java class name, including a nested class written with $, must map to its
            // managed binding type, and the managed name need not match the Java one.
            Assert.Equal(typeof(Com.Elnonix.Analytics.XAnalytics), TypeManager.GetJavaToManagedType("com/elnonix/analytics/Analytics"));
            Assert.Equal(typeof(Com.Elnonix.Preference.UAPreferencePreferenceType), TypeManager.GetJavaToManagedType("com/elnonix/preference/UAPreference$PreferenceType"));
            Assert.Equal(typeof(VinScanner.Scanner), TypeManager.GetJavaToManagedType("com/norravo/vinscanner/Scanner"));
            Assert.Equal(typeof(VinScanner.CaptureActivity), TypeManager.GetJavaToManagedType("com/norravo/vinscanner/scanner/CaptureActivity"));
        }
    }
}
