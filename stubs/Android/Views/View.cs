// Stand-in for the Android SDK (Mono.Android): Android.Views.View, the base of every widget, with its state and events.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public enum MeasureSpecMode { Unspecified = 0, Exactly = 1073741824, AtMost = int.MinValue }
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public interface IViewParent { IViewParent Parent { get; } }
    public enum LayoutDirection { Ltr = 0, Rtl = 1, Inherit = 2, Locale = 3 }
    public interface IViewManager { }

    public partial class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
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
        public event EventHandler<LongClickEventArgs> LongClick;

        public virtual bool PerformClick()
        {
            if (!Enabled) return false;
            if (Click != null) { Click(this, EventArgs.Empty); return true; }
            if (clickListener != null) { clickListener.OnClick(this); return true; }
            return false;
        }

        public virtual bool PerformLongClick()
        {
            if (!Enabled) return false;
            var e = new LongClickEventArgs(true);
            if (LongClick != null) { LongClick(this, e); return e.Handled; }
            if (longClickListener != null) return longClickListener.OnLongClick(this);
            return false;
        }

        public bool HasOnClickListeners => Click != null || clickListener != null;
        internal bool HasTouchHandlers => Touch != null || touchListener != null;
        internal bool HasLongClickHandlers => LongClick != null || longClickListener != null;
        IOnClickListener clickListener;
        IOnLongClickListener longClickListener;
        public void SetOnClickListener(IOnClickListener l) { clickListener = l; }
        public void SetOnLongClickListener(IOnLongClickListener l) { longClickListener = l; }

        public virtual View FindViewById(int id) => FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;
        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

        public bool Post(Action action) { Android.App.Device.Post(action); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Android.App.Device.PostDelayed(action, delayMillis, this); return true; }

        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<KeyEventArgs> KeyPress;
        IOnTouchListener touchListener;
        public void SetOnTouchListener(IOnTouchListener l) { touchListener = l; }

        // A touch reaching the view: the Touch handlers or listener first, then OnTouchEvent; an up without a move is a click.
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Touch != null) { var a = new TouchEventArgs(true, e); Touch(this, a); if (a.Handled) return true; }
            else if (touchListener != null && touchListener.OnTouch(this, e)) return true;
            return OnTouchEvent(e);
        }
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (e.ActionMasked == MotionEventActions.Up && (Click != null || clickListener != null)) return PerformClick();
            return false;
        }

        public bool IsFocused { get; private set; }
        public virtual bool HasFocus => IsFocused;
        public bool Focusable { get; set; } = true;
        public bool FocusableInTouchMode { get; set; }
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool RequestFocus() { SetFocus(true); return true; }
        public void ClearFocus() => SetFocus(false);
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

        public bool DispatchKeyEvent(KeyEvent e)
        {
            if (KeyPress == null) return false;
            var a = new KeyEventArgs(true, e.KeyCode, e); KeyPress(this, a); return a.Handled;
        }

        public StatusBarVisibility SystemUiVisibility { get; set; }
        public float Alpha { get; set; } = 1f;
        public float TranslationX { get; set; }
        public float GetX() => Left + TranslationX;
        public float GetY() => Top + TranslationY;
        public void SetX(float x) { TranslationX = x - Left; }
        public void SetY(float y) { TranslationY = y - Top; }
        public LayoutDirection LayoutDirection { get; set; } = LayoutDirection.Ltr;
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
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
        public float Rotation { get; set; }
        public bool Activated { get; set; }
        public bool Pressed { get; set; }
        public string ContentDescription { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int MeasuredWidth => Width;
        public int MeasuredHeight => Height;
        public int Left { get; set; }
        public int Top { get; set; }
        public int Right => Left + Width;
        public int Bottom => Top + Height;
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        public int ScrollX { get; private set; }
        public int ScrollY { get; private set; }
        public virtual void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }
        public void ScrollBy(int x, int y) => ScrollTo(ScrollX + x, ScrollY + y);
        public Android.OS.IBinder WindowToken => null;
        public View RootView { get { View v = this; while (v.Parent is View p) v = p; return v; } }
        public Android.OS.Handler Handler => new Android.OS.Handler();
        public void GetLocationOnScreen(int[] location) { location[0] = Left; location[1] = Top; }
        public void GetLocationInWindow(int[] location) => GetLocationOnScreen(location);

        public Android.Graphics.Drawables.Drawable Background { get; set; }
        public int BackgroundResource { get; private set; }
        public void SetBackgroundColor(Android.Graphics.Color color) { Background = new Android.Graphics.Drawables.ColorDrawable(color); }
        public void SetBackgroundResource(int resid) { BackgroundResource = resid; Background = new Android.Graphics.Drawables.Drawable(); }
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) { Background = d; }
        public void SetLayerType(LayerType layerType, Android.Graphics.Paint paint) { }

        public Android.Views.Animations.Animation Animation { get; private set; }
        public void StartAnimation(Android.Views.Animations.Animation animation) { Animation = animation; animation.Run(this); }
        public void ClearAnimation() { Animation = null; }

        public virtual void Invalidate() { }
        public void PostInvalidate() { }
        public virtual void RequestLayout() { }
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) { }
        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { Width = measuredWidth; Height = measuredHeight; }
        public void Layout(int l, int t, int r, int b)
        {
            bool changed = l != Left || t != Top || r - l != Width || b - t != Height;
            int ow = Width, oh = Height;
            Left = l; Top = t; Width = r - l; Height = b - t;
            if (Width != ow || Height != oh) OnSizeChanged(Width, Height, ow, oh);
            OnLayout(changed, l, t, r, b);
        }
        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
        protected virtual void OnDraw(Android.Graphics.Canvas canvas) { }
        public virtual void Draw(Android.Graphics.Canvas canvas) => OnDraw(canvas);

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
        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
            public bool Handled { get; set; }
            public Keycode KeyCode { get; private set; }
            public KeyEvent Event { get; private set; }
        }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3fffffff) | (int)mode;
            public static int GetSize(int measureSpec) => measureSpec & 0x3fffffff;
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xc0000000));
        }

        public interface IOnClickListener { void OnClick(View v); }
        public interface IOnLongClickListener { bool OnLongClick(View v); }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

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
