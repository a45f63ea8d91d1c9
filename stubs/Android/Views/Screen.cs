// Stand-in for the Android SDK (Mono.Android): the device's touch screen; lists a view tree and acts on views as a finger would (used by the launcher).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views.InputMethods;
using Android.Widget;

namespace Android.Views
{
    public static class Screen
    {
        // The shown children of a view: a group's children, a list's rows (through its adapter), a pager's current page, an open drawer.
        public static IEnumerable<View> ChildrenOf(View v)
        {
            if (v is AdapterView av) return av.GetRows().Where(r => r != null);
            if (v is ViewPager vp) return vp.CurrentPage is View p ? new[] { p } : Enumerable.Empty<View>();
            if (v is ViewGroup g)
            {
                var kids = Enumerable.Range(0, g.ChildCount).Select(g.GetChildAt);
                if (g is DrawerLayout d) kids = kids.Where(k => !d.Drawers.Contains(k) || d.IsDrawerOpen(k));
                if (g is SlidingDrawer s && !s.IsOpened) kids = kids.Take(1);
                return kids;
            }
            return Enumerable.Empty<View>();
        }

        // Every shown view under root (Gone views and their children left out), root first.
        public static IEnumerable<View> Walk(View root)
        {
            if (root == null || root.Visibility == ViewStates.Gone) yield break;
            yield return root;
            foreach (var c in ChildrenOf(root).ToList()) foreach (var v in Walk(c)) yield return v;
        }

        // The first shown view with this id name (the app's Resource.Id name).
        public static View Find(View root, string idName) => Walk(root).FirstOrDefault(v => ResourceNames.IdName(v.Id) == idName);

        public static string IdName(View v) => ResourceNames.IdName(v.Id);

        // One line per shown view, indented by depth: type, #id, then its text and state.
        public static string Describe(View root)
        {
            var sb = new StringBuilder();
            Describe(root, 0, sb, null);
            return sb.ToString();
        }

        static void Describe(View v, int depth, StringBuilder sb, string prefix)
        {
            if (v == null || v.Visibility == ViewStates.Gone) return;
            var state = State(v);
            var name = IdName(v);
            bool plain = name == null && state.Length == 0 && v.GetType().Namespace?.StartsWith("Android") == true && v is ViewGroup && !(v is AdapterView) && prefix == null;
            if (!plain)
            {
                sb.Append(' ', depth * 2).Append(prefix).Append(v.GetType().Name);
                if (name != null) sb.Append(" #").Append(name);
                sb.Append(state).Append('\n');
                depth++;
            }
            if (v is AdapterView av)
            {
                var rows = av.GetRows();
                for (int i = 0; i < rows.Count; i++) Describe(rows[i], depth, sb, "[" + i + "] ");
                if (rows.Count == 0 && av.EmptyView != null && av.EmptyView.Visibility != ViewStates.Gone) sb.Append(' ', depth * 2).Append("(empty)\n");
                return;
            }
            foreach (var c in ChildrenOf(v)) Describe(c, depth, sb, null);
        }

        static string Q(string s) => "\"" + (s ?? "").Replace("\n", "\\n") + "\"";

        static string State(View v)
        {
            var sb = new StringBuilder();
            switch (v)
            {
                case EditText e:
                    sb.Append(' ').Append(Q(e.Text));
                    if (e.Text.Length == 0 && e.Hint != null) sb.Append(" hint=").Append(Q(e.Hint));
                    if (e.Error != null) sb.Append(" error=").Append(Q(e.Error));
                    break;
                case CompoundButton b: sb.Append(b.Checked ? " [x] " : " [ ] ").Append(Q(b.Text)); break;
                case CheckedTextView ct: sb.Append(ct.Checked ? " [x] " : " [ ] ").Append(Q(ct.Text)); break;
                case TextView t: if (t.Text.Length > 0) sb.Append(' ').Append(Q(t.Text)); break;
                case ImageView i: if (i.ImageResource != 0) sb.Append(" image=").Append(ResourceNames.NameOf("Drawable", i.ImageResource) ?? i.ImageResource.ToString()); else if (i.Drawable is Android.Graphics.Drawables.BitmapDrawable) sb.Append(" image=bitmap"); break;
                case Android.Webkit.WebView w: if (w.Html != null) sb.Append(' ').Append(Q(w.PlainText)); break;
                case Spinner s: sb.Append(" selected=").Append(s.SelectedItemPosition); break;
                case ViewPager p: sb.Append(" page=").Append(p.CurrentItem).Append('/').Append(p.Adapter?.Count ?? 0); break;
                case SwipeRefreshLayout r: if (r.Refreshing) sb.Append(" refreshing"); break;
                case ProgressBar pb: if (!pb.Indeterminate) sb.Append(" progress=").Append(pb.Progress); break;
            }
            if (v is AbsListView l && l.ChoiceMode != ChoiceMode.None) sb.Append(" checked=").Append(string.Join(",", Enumerable.Range(0, l.GetRows().Count).Where(l.IsItemChecked)));
            if (!v.Enabled) sb.Append(" disabled");
            if (v.Visibility == ViewStates.Invisible) sb.Append(" invisible");
            if (v.Selected) sb.Append(" selected");
            return sb.ToString();
        }

        static MotionEvent Touch(MotionEventActions a) => MotionEvent.Obtain(Environment.TickCount64, Environment.TickCount64, a, 1, 1, 0);

        // A tap: touch handlers get down and up; otherwise the nearest clickable view (or list row) up the tree takes the click.
        public static bool Tap(View v)
        {
            if (!v.Enabled) return false;
            if (v.HasTouchHandlers)
            {
                var handled = v.DispatchTouchEvent(Touch(MotionEventActions.Down));
                handled |= v.DispatchTouchEvent(Touch(MotionEventActions.Up));
                if (handled) return true;
            }
            for (var x = v; x != null; x = x.Parent as View)
            {
                if (x is CompoundButton || x is ICheckable && !(x.Parent is AdapterView) || x.HasOnClickListeners) return x.PerformClick();
                if (x.Parent is AdapterView av) return av.PerformItemClick(av.GetPositionForView(x));
            }
            return false;
        }

        // Typing into a field: it takes focus and its text becomes the given text (TextChanged and AfterTextChanged raised).
        public static void Type(View v, string text)
        {
            var t = v as TextView ?? throw new ArgumentException("not a text field: " + v.GetType().Name);
            t.RequestFocus();
            t.Text = text;
        }

        // Picking an entry: a list's row, a spinner's choice, a pager's page or a radio group's button.
        public static bool Pick(View v, int position)
        {
            switch (v)
            {
                case Spinner s: s.SetSelection(position); return true;
                case AdapterView av: return av.PerformItemClick(position);
                case ViewPager p: p.CurrentItem = position; return true;
                case RadioGroup g:
                    var rb = Walk(g).OfType<RadioButton>().ElementAtOrDefault(position);
                    return rb != null && rb.PerformClick();
            }
            throw new ArgumentException("nothing to pick in " + v.GetType().Name);
        }

        public static bool LongPick(View v, int position) => ((AdapterView)v).PerformItemLongClick(position);

        // Checking a box (or toggling a checkable row).
        public static bool Check(View v)
        {
            if (v is CompoundButton b) return b.PerformClick();
            if (v is ICheckable c) { c.Toggle(); return true; }
            return Tap(v);
        }

        // Pulling down to refresh: the view or the nearest SwipeRefreshLayout around it.
        public static bool Refresh(View v)
        {
            for (var x = v; x != null; x = x.Parent as View) if (x is SwipeRefreshLayout r) return r.PerformRefresh();
            foreach (var r in Walk(v).OfType<SwipeRefreshLayout>()) return r.PerformRefresh();
            return false;
        }
    }
}
