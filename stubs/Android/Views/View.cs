// Stand-in for the Android SDK (Mono.Android): Android.Views.View, the base of every widget, with its state and events.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public interface IViewParent { IViewParent Parent { get; } }
    public enum LayoutDirection { Ltr = 0, Rtl = 1}
    public interface IViewManager { }

    public partial class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        /// <summary>
        /// The attribute set is ignored here, and XML attributes reach the view later through
        /// ApplyAttributes.
        /// </summary>
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyle) : this(context) { }
        protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { Context = Android.App.Application.Context; }

        public Context Context { get; private set; }
        public virtual int Id { get; set; } = -1;
        public virtual ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public virtual bool Selected { get; set; }
        public virtual Java.Lang.Object Tag { get; set; }
        public IViewParent Parent { get; internal set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        // The layout_gravity the layout XML gave (read by DrawerLayout).
        public GravityFlags LayoutGravity { get; set; }

        public event EventHandler Click;

        /// <summary>
        /// A disabled view gives false here with no call, unlike Android, whose performClick calls
        /// the listener even on a disabled view.
        /// </summary>
        public virtual bool PerformClick()
        {
            if (!Enabled) return false;
            if (Click != null) { Click(this, EventArgs.Empty); return true; }
            if (clickListener != null) { clickListener.OnClick(this); return true; }
            return false;
        }

        public bool HasOnClickListeners => Click != null || clickListener != null;
        internal bool HasTouchHandlers => Touch != null || touchListener != null;
        IOnClickListener clickListener;

        public virtual View FindViewById(int id) => FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;
        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

        public bool Post(Action action) { Android.App.Device.Post(action); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Android.App.Device.PostDelayed(action, delayMillis, this); return true; }

        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        IOnTouchListener touchListener;
        public void SetOnTouchListener(IOnTouchListener l) { touchListener = l; }

        // A touch reaching the view: the Touch handlers or listener first, then OnTouchEvent; an up without a move is a click.
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Touch != null) { var a = new TouchEventArgs(true, e); Touch(this, a); if (a.Handled) return true; }
            else if (touchListener != null && touchListener.OnTouch(this, e)) return true;
            return OnTouchEvent(e);
        }
        /// <summary>
        /// Only an Up with a click handler does anything here, while Android's onTouchEvent also
        /// consumes every event of a clickable view and tracks pressed and long-press state.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (e.ActionMasked == MotionEventActions.Up && (Click != null || clickListener != null)) return PerformClick();
            return false;
        }

        public bool IsFocused { get; private set; }
        public bool Focusable { get; set; } = true;
        public bool FocusableInTouchMode { get; set; }
        public bool Clickable { get; set; }
        /// <summary>
        /// Always true here, and Focusable is ignored, where Android returns false for a view that
        /// cannot take focus.
        /// </summary>
        public bool RequestFocus() { SetFocus(true); return true; }
        /// <summary>
        /// One static field is shared by all views, so a single view holds focus across the whole
        /// process rather than per window.
        /// </summary>
        static View focused;
        void SetFocus(bool f)
        {
            if (IsFocused == f) return;
            IsFocused = f;
            var previous = focused;
            if (f) focused = this; else if (focused == this) focused = null;
            if (f && previous != null && previous != this) previous.SetFocus(false);
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true, f));
            focusListener?.OnFocusChange(this, f);
        }
        IOnFocusChangeListener focusListener;
        public IOnFocusChangeListener OnFocusChangeListener { get => focusListener; set => focusListener = value; }

        public StatusBarVisibility SystemUiVisibility { get; set; }
        public float TranslationX { get; set; }
        public float GetX() => Left + TranslationX;
        public float GetY() => Top + TranslationY;
        public void SetX(float x) { TranslationX = x - Left; }
        public LayoutDirection LayoutDirection { get; set; } = LayoutDirection.Ltr;
        /// <summary>
        /// Always three entries, with 0 for a state that is off, where Android lists only the
        /// states that hold.
        /// </summary>
        public int[] GetDrawableState() => new[] { Enabled ? 16842910 : 0, Selected ? 16842913 : 0, Pressed ? 16842919 : 0 };
        public bool GetGlobalVisibleRect(Android.Graphics.Rect r)
        {
            int[] loc = new int[2];
            GetLocationOnScreen(loc);
            r.Set(loc[0], loc[1], loc[0] + Width, loc[1] + Height);
            return Visibility == ViewStates.Visible && Width > 0 && Height > 0;
        }
        public View FindViewWithTag(Java.Lang.Object tag) => FindViewTraversal(v => v.Tag != null && (v.Tag.Equals(tag) || v.Tag is Java.Lang.String && tag is Java.Lang.String && v.Tag.ToString() == tag.ToString()));
        internal virtual View FindViewTraversal(Func<View, bool> match) => match(this) ? this : null;
        public float TranslationY { get; set; }
        public bool Pressed { get; set; }
        public string ContentDescription { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int ScrollY { get; private set; }
        public Android.OS.IBinder WindowToken => null;
        /// <summary>
        /// Uses only this view's own Left and Top, where Android adds the offsets of every parent
        /// and of the window.
        /// </summary>
        public void GetLocationOnScreen(int[] location) { location[0] = Left; location[1] = Top; }
        public void GetLocationInWindow(int[] location) => GetLocationOnScreen(location);

        public Android.Graphics.Drawables.Drawable Background { get; set; }
        public void SetBackgroundColor(Android.Graphics.Color color) { Background = new Android.Graphics.Drawables.ColorDrawable(color); }
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) { Background = d; }
        public void SetLayerType(LayerType layerType, Android.Graphics.Paint paint) { }

        public virtual void Invalidate() { }
        protected virtual void OnDraw(Android.Graphics.Canvas canvas) { }

        public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }
        public interface IOnFocusChangeListener { void OnFocusChange(View v, bool hasFocus); }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; private set; }
        }
        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool handled, bool hasFocus) { Handled = handled; HasFocus = hasFocus; }
            public bool Handled { get; set; }
            public bool HasFocus { get; private set; }
        }

        public interface IOnClickListener { void OnClick(View v); }

        internal void FinishInflate() => OnFinishInflate();
        protected virtual void OnFinishInflate() { }

        // Called by LayoutInflater with the element's attributes once the view exists.
        internal protected virtual void ApplyAttributes(XmlAttributeSet a, LayoutInflater inflater)
        {
            var id = a["id"];
            if (id != null) Id = ResourceNames.Resolve(id);
            switch (a["visibility"]) { case "gone": Visibility = ViewStates.Gone; break; case "invisible": Visibility = ViewStates.Invisible; break; }
            if (a["enabled"] == "false") Enabled = false;
            var tag = a["tag"];
            if (tag != null) Tag = new Java.Lang.String(inflater.ResolveText(tag));
            if (a["clickable"] == "true") Clickable = true;
            if (a["layout_gravity"] != null) LayoutGravity = a["layout_gravity"].Split('|').Select(g => Enum.TryParse<GravityFlags>(g.Replace("_", ""), true, out var f) ? f : 0).Aggregate((GravityFlags)0, (x, y) => x | y);
            if (a["focusable"] == "false") Focusable = false;
            if (a["contentDescription"] != null) ContentDescription = inflater.ResolveText(a["contentDescription"]);
        }
    }
}
