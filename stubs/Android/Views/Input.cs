// Stand-in for the Android SDK (Mono.Android): touch and key input (MotionEvent, KeyEvent, gesture detectors) and view enums.
using System;
using Android.Content;

namespace Android.Views
{
    [Flags] public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Mask = 255}

    public class MotionEvent : Java.Lang.Object
    {
        float x, y;
        public MotionEventActions Action { get; private set; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }
        /// <summary>
        /// Fixed at 1, so no multi-touch event can be built.
        /// </summary>
        public int PointerCount => 1;
        public float GetX() => x;
        public float GetY() => y;
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
            new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y };
    }

    public enum Keycode { Back = 4}
    public enum KeyEventActions { Up = 1}

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; private set; }
        public Keycode KeyCode { get; private set; }
    }

    public enum StatusBarVisibility { Visible = 0, Hidden = 1 }
    public enum LayerType { Software = 1}
    [Flags] public enum SoftInput { StateVisible = 4, AdjustResize = 16, AdjustPan = 32}

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0, Right = 5, Top = 48, Bottom = 80, CenterVertical = 16, CenterHorizontal = 1,
        HorizontalGravityMask = 7, VerticalGravityMask = 112,
        // parsed by name from the layouts' layout_gravity
        Start = 8388611
    }

    public class ViewConfiguration : Java.Lang.Object
    {
        public static ViewConfiguration Get(Context context) => new ViewConfiguration();
        /// <summary>
        /// Fixed at 8 pixels here; Android scales its touch slop by the screen density.
        /// </summary>
        public int ScaledTouchSlop => 8;
    }

    public class GestureDetector : Java.Lang.Object
    {
        readonly IOnGestureListener listener;
        MotionEvent down;
        public GestureDetector(IOnGestureListener listener) { this.listener = listener; }
        public GestureDetector(Context context, IOnGestureListener listener, Android.OS.Handler handler, bool unused) : this(listener) { }

        // A down followed by an up: a single tap (and confirmed tap); down and up apart: a fling.
        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down: down = e; return listener.OnDown(e);
                case MotionEventActions.Up:
                    var d = down; down = null;
                    if (d == null) return false;
                    float dx = e.GetX() - d.GetX(), dy = e.GetY() - d.GetY();
                    if (Math.Abs(dx) < 8 && Math.Abs(dy) < 8)
                    {
                        var r = listener.OnSingleTapUp(e);
                        // Confirmed at once on the up, where Android waits out the double-tap
                        // timeout; double taps, long presses and show presses are never reported.
                        if (listener is IOnDoubleTapListener dt) dt.OnSingleTapConfirmed(e);
                        return r;
                    }
                    var ms = Math.Max(1, e.EventTime - d.EventTime);
                    // Any move of 8 pixels or more is a fling here, without Android's minimum
                    // fling velocity.
                    return listener.OnFling(d, e, dx * 1000f / ms, dy * 1000f / ms);
                case MotionEventActions.Move:
                    // The distance is measured from the down event, where Android passes the
                    // distance since the previous scroll callback.
                    return down != null && listener.OnScroll(down, e, down.GetX() - e.GetX(), down.GetY() - e.GetY());
            }
            return false;
        }

        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }

        public interface IOnDoubleTapListener
        {
            bool OnDoubleTap(MotionEvent e);
            bool OnDoubleTapEvent(MotionEvent e);
            bool OnSingleTapConfirmed(MotionEvent e);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
        {
            public virtual bool OnDown(MotionEvent e) => false;
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
            public virtual void OnLongPress(MotionEvent e) { }
            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;
            public virtual void OnShowPress(MotionEvent e) { }
            public virtual bool OnSingleTapUp(MotionEvent e) => false;
            public virtual bool OnDoubleTap(MotionEvent e) => false;
            public virtual bool OnDoubleTapEvent(MotionEvent e) => false;
            public virtual bool OnSingleTapConfirmed(MotionEvent e) => false;
        }
    }

    public class ScaleGestureDetector : Java.Lang.Object
    {
        readonly IOnScaleGestureListener listener;
        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener) { this.listener = listener; }
        public float ScaleFactor { get; private set; } = 1f;
        public float CurrentSpan { get; private set; }
        public float PreviousSpan { get; private set; }
        public float FocusX { get; private set; }
        public float FocusY { get; private set; }
        public bool IsInProgress { get; private set; }
        /// <summary>
        /// Never detects a pinch: it returns false, calls no listener and leaves ScaleFactor at 1.
        /// </summary>
        public bool OnTouchEvent(MotionEvent e) => false;

        public interface IOnScaleGestureListener
        {
            bool OnScale(ScaleGestureDetector detector);
            bool OnScaleBegin(ScaleGestureDetector detector);
            void OnScaleEnd(ScaleGestureDetector detector);
        }

        public class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
        {
            public virtual bool OnScale(ScaleGestureDetector detector) => false;
            public virtual bool OnScaleBegin(ScaleGestureDetector detector) => true;
            public virtual void OnScaleEnd(ScaleGestureDetector detector) { }
        }
    }

    public interface IMenuItemOnActionExpandListener
    {
        bool OnMenuItemActionCollapse(IMenuItem item);
        bool OnMenuItemActionExpand(IMenuItem item);
    }
}
