// Stand-in for the Android SDK (Mono.Android): Android.Views.Animations; an animation applies at once.
using System;
using Android.Content;

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
        public long StartOffset { get; set; }
        public bool FillAfter { get; set; }
        public int RepeatCount { get; set; }
        public IInterpolator Interpolator { get; set; }
        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;
        public event EventHandler<AnimationRepeatEventArgs> AnimationRepeat;
        public void SetAnimationListener(IAnimationListener listener) { this.listener = listener; }
        IAnimationListener listener;
        public void Cancel() { }
        public void Reset() { }

        // Runs the animation to its end at once.
        internal void Run(View view)
        {
            AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
            listener?.OnAnimationStart(this);
            AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
            listener?.OnAnimationEnd(this);
        }

        public interface IAnimationListener
        {
            void OnAnimationEnd(Animation animation);
            void OnAnimationRepeat(Animation animation);
            void OnAnimationStart(Animation animation);
        }
        public class AnimationStartEventArgs : EventArgs { public AnimationStartEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
        public class AnimationEndEventArgs : EventArgs { public AnimationEndEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
        public class AnimationRepeatEventArgs : EventArgs { public AnimationRepeatEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
    }

    public class AlphaAnimation : Animation { public AlphaAnimation(float fromAlpha, float toAlpha) { } }
    public class TranslateAnimation : Animation { public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta) { } }
    public class ScaleAnimation : Animation { public ScaleAnimation(float fromX, float toX, float fromY, float toY) { } }
    public class RotateAnimation : Animation { public RotateAnimation(float fromDegrees, float toDegrees) { } }
    public class AnimationSet : Animation
    {
        public AnimationSet(bool shareInterpolator) { }
        public void AddAnimation(Animation a) { }
    }

    public interface IInterpolator { }
    public class LinearInterpolator : Java.Lang.Object, IInterpolator { }
    public class AccelerateInterpolator : Java.Lang.Object, IInterpolator { }
    public class DecelerateInterpolator : Java.Lang.Object, IInterpolator { }
    public class AccelerateDecelerateInterpolator : Java.Lang.Object, IInterpolator { }

    public static class AnimationUtils
    {
        public static Animation LoadAnimation(Context context, int id) => new Animation();
    }
}
