// Stand-in for XHUD (the AndHUD progress and toast overlay): shown on the device screen through Android.App.Device.Shown until dismissed or timed out.
using System;
using Android.App;
using Android.OS;

namespace XHUD
{
    public enum MaskType
    {
        None = 1,
        Clear,
        Black
    }

    public static class HUD
    {
        static Overlay current;

        public static Activity MyActivity { get; set; }

        public static void Show(string message, int progress = -1, MaskType maskType = MaskType.Black)
        {
            Open(new Overlay("HUD", message, progress, maskType));
        }

        public static void ShowToast(string message, bool showToastCentered = true, double timeoutMs = 1000)
        {
            ShowToast(message, MaskType.None, showToastCentered, timeoutMs);
        }

        /// <summary>
        /// In this stub the mask type, the centring flag and timeoutMs are ignored and a short
        /// platform toast is shown, whereas XHUD draws its own toast with that mask and hides it
        /// after timeoutMs.
        /// </summary>
        public static void ShowToast(string message, MaskType maskType, bool showToastCentered = true, double timeoutMs = 1000)
        {
            // Shown as the device's own toast, which stays on the screen until it has been seen.
            Android.Widget.Toast.MakeText(Application.Context, message, Android.Widget.ToastLength.Short).Show();
        }

        public static void Dismiss()
        {
            Close(current);
        }

        static void Open(Overlay overlay)
        {
            lock (Device.Shown)
            {
                if (current != null) Device.Shown.Remove(current);
                current = overlay;
                Device.Shown.Add(overlay);
            }
        }

        static void Close(Overlay overlay)
        {
            lock (Device.Shown)
            {
                if (overlay == null) return;
                Device.Shown.Remove(overlay);
                if (current == overlay) current = null;
            }
        }

        sealed class Overlay
        {
            readonly string kind, message;
            readonly int progress;
            readonly MaskType mask;

            public Overlay(string kind, string message, int progress, MaskType mask)
            {
                this.kind = kind; this.message = message; this.progress = progress; this.mask = mask;
            }

            public override string ToString()
            {
                return kind + ": " + message + (progress >= 0 ? " (" + progress + "%)" : string.Empty);
            }
        }
    }
}
