// Stand-in for the Android SDK (Mono.Android): Toast and PopupWindow, listed in Device.Shown while on screen; SlidingDrawer.
using System;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    // A shown toast stays in Device.Shown until the launcher clears it (after the screen is printed).
    public class Toast : Java.Lang.Object
    {
        public Toast(Context context) { Context = context; }
        public Context Context { get; private set; }
        public string Text { get; private set; }
        public ToastLength Duration { get; set; }
        public GravityFlags Gravity { get; private set; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { Text = text, Duration = duration };
        /// <summary>
        /// The x and y offsets are dropped; Android keeps them for placing the toast.
        /// </summary>
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { Gravity = gravity; }
        public void Show() { lock (Device.Shown) if (!Device.Shown.Contains(this)) Device.Shown.Add(this); }
        public override string ToString() => Text;
    }

    public class PopupWindow : Java.Lang.Object
    {
        public PopupWindow() { }
        public PopupWindow(Context context) { }
        public PopupWindow(View contentView, int width, int height, bool focusable) { ContentView = contentView; Width = width; Height = height; Focusable = focusable; }

        public View ContentView { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Focusable { get; set; }
        public Drawable Background { get; private set; }
        public void SetBackgroundDrawable(Drawable background) { Background = background; }
        public bool IsShowing { get; private set; }
        public View Anchor { get; private set; }

        public event EventHandler DismissEvent;
        IOnDismissListener dismissListener;
        /// <summary>
        /// Gravity, x and y are ignored, and it shows even with no content view or while already
        /// showing, just moving the anchor; Android returns early in both cases.
        /// </summary>
        public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y) => Open(parent);

        void Open(View anchor)
        {
            Anchor = anchor;
            IsShowing = true;
            lock (Device.Shown) if (!Device.Shown.Contains(this)) Device.Shown.Add(this);
        }

        // Closing it, from code or by a tap outside or back (only when focusable or outside-touchable with a background, as Android does).
        public void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            lock (Device.Shown) Device.Shown.Remove(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
            dismissListener?.OnDismiss();
        }

        public interface IOnDismissListener { void OnDismiss(); }
    }

    public class SlidingDrawer : ViewGroup
    {
        public SlidingDrawer(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool IsOpened { get; private set; }
        public event EventHandler DrawerOpen;
        public event EventHandler DrawerClose;
        public void Open() { if (IsOpened) return; IsOpened = true; DrawerOpen?.Invoke(this, EventArgs.Empty); }
        public void Close() { if (!IsOpened) return; IsOpened = false; DrawerClose?.Invoke(this, EventArgs.Empty); }
        /// <summary>
        /// Opens at once, with no animation.
        /// </summary>
        public void AnimateOpen() => Open();
        public void Toggle() { if (IsOpened) Close(); else Open(); }
        public void AnimateToggle() => Toggle();
        // With a handle and a content child, a tap on the handle opens or closes the drawer.
        public override void AddView(View child, int index)
        {
            base.AddView(child, index);
            // The first child is taken as the handle; Android finds the handle and content by the
            // ids given in attributes.
            if (ChildCount == 2) GetChildAt(0).Click += (s, e) => AnimateToggle();
        }
    }
}

namespace Android.Views
{
    // A placeholder that inflates its layout in its place when asked.
    public sealed class ViewStub : View
    {
        public ViewStub(Context context) : base(context) { }
        public ViewStub(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int LayoutResource { get; set; }
        public int InflatedId { get; set; } = -1;

        public View Inflate()
        {
            var parent = Parent as ViewGroup ?? throw new InvalidOperationException("ViewStub must have a non-null ViewGroup viewParent");
            // A LayoutResource of 0 is passed to the inflater as it is; Android throws for it.
            var view = LayoutInflater.From(Context).Inflate(LayoutResource, parent, false);
            if (InflatedId != -1) view.Id = InflatedId;
            int index = parent.IndexOfChild(this);
            parent.RemoveView(this);
            parent.AddView(view, index, LayoutParameters ?? view.LayoutParameters);
            return view;
        }

        internal protected override void ApplyAttributes(XmlAttributeSet a, LayoutInflater inflater)
        {
            base.ApplyAttributes(a, inflater);
            if (a["layout"] != null) LayoutResource = ResourceNames.Resolve(a["layout"]);
            if (a["inflatedId"] != null) InflatedId = ResourceNames.Resolve(a["inflatedId"]);
            Visibility = ViewStates.Gone;
        }
    }
}

namespace Android.Widget.Extensions
{
    // The namespace the app imports; it calls nothing from it.
    public static class WidgetExtensions { }
}
