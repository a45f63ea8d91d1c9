// Stand-in for the Android SDK (Mono.Android): Android.Views.ViewGroup and its layout parameters.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public class ViewGroup : View, IViewParent, IViewManager
    {
        readonly List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public int IndexOfChild(View child) => children.IndexOf(child);

        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, int index)
        {
            // A child that already has a parent is moved here, where Android throws
            // IllegalStateException instead.
            if (child.Parent is ViewGroup old) old.children.Remove(child);
            if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
            child.Parent = this;
        }
        public virtual void AddView(View child, int index, LayoutParams lp) { child.LayoutParameters = lp; AddView(child, index); }
        public virtual void RemoveView(View child) { if (children.Remove(child)) child.Parent = null; }
        public virtual void RemoveViewAt(int index) => RemoveView(children[index]);
        public virtual void RemoveViews(int start, int count) { for (int i = start + count - 1; i >= start; i--) RemoveViewAt(i); }
        public virtual void RemoveAllViews() { foreach (var c in children) c.Parent = null; children.Clear(); }

        internal override View FindViewTraversal(int id)
        {
            if (id == Id) return this;
            foreach (var c in children.ToArray()) { var v = c.FindViewTraversal(id); if (v != null) return v; }
            return null;
        }

        internal override View FindViewTraversal(Func<View, bool> match)
        {
            if (match(this)) return this;
            foreach (var c in children.ToArray()) { var v = c.FindViewTraversal(match); if (v != null) return v; }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
        }
    }
}
