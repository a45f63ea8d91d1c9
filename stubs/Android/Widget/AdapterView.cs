// Stand-in for the Android SDK (Mono.Android): adapters and the adapter views (ListView, GridView, Spinner) that draw their rows through GetView.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }
    public interface IListAdapter : IAdapter { }
    public interface ISpinnerAdapter : IAdapter { View GetDropDownView(int position, View convertView, ViewGroup parent); }
    public interface ISectionIndexer
    {
        int GetPositionForSection(int section);
        int GetSectionForPosition(int position);
        Java.Lang.Object[] GetSections();
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        internal event EventHandler Changed;
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public virtual bool IsEnabled(int position) => true;
        public virtual void NotifyDataSetChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => ManagedItem.Wrap(this[position]);
    }

    // A managed value handed out where Android gives a Java object (GetItem of a managed list).
    public class ManagedItem : Java.Lang.Object
    {
        public ManagedItem(object value) { Value = value; }
        public object Value { get; private set; }
        public override string ToString() => Value?.ToString();
        public static Java.Lang.Object Wrap(object value) => value == null ? null : value as Java.Lang.Object ?? new ManagedItem(value);
    }

    public enum StretchMode { StretchColumnWidth = 2}
    public enum ChoiceMode { None = 0, Single = 1, Multiple = 2, MultipleModal = 3 }
    public enum ScrollState { }

    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;
        public AdapterView(Context context) : base(context) { }
        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;
        public IOnItemClickListener OnItemClickListener { get; set; }
        public IOnItemLongClickListener OnItemLongClickListener { get; set; }
        public IOnItemSelectedListener OnItemSelectedListener { get; set; }
        public View EmptyView { get; set; }

        IAdapter adapter;
        protected IAdapter RawAdapter
        {
            get => adapter;
            set
            {
                if (adapter is BaseAdapter old) old.Changed -= OnChanged;
                adapter = value;
                if (adapter is BaseAdapter b) b.Changed += OnChanged;
                rows.Clear();
                OnAdapterSet();
                OnChanged(this, EventArgs.Empty);
            }
        }
        protected virtual void OnAdapterSet() { }

        // Rows are drawn again (through GetView) on the UI loop after the data changes, and on demand.
        bool dirty, redrawPosted;
        void OnChanged(object sender, EventArgs e)
        {
            dirty = true;
            if (redrawPosted) return;
            redrawPosted = true;
            Post(() => { redrawPosted = false; if (dirty) DrawRows(); });
        }

        readonly List<View> rows = new List<View>();
        public int Count => adapter?.Count ?? 0;
        public virtual int HeaderCount => 0;
        internal virtual IEnumerable<View> Headers => Enumerable.Empty<View>();
        internal virtual IEnumerable<View> Footers => Enumerable.Empty<View>();

        // The rows as shown: header views, one view per adapter position (GetView), footer views.
        public IReadOnlyList<View> GetRows()
        {
            if (dirty || rows.Count != Count) DrawRows();
            return Headers.Concat(rows).Concat(Footers).ToList();
        }

        /// <summary>
        /// Builds a view for every adapter position, not only the visible ones as Android does, and
        /// passes the old row at the same index as convertView.
        /// </summary>
        void DrawRows()
        {
            dirty = false;
            int n = Count;
            var old = rows.ToList();
            rows.Clear();
            for (int i = 0; i < n; i++)
            {
                var v = GetRowView(i, i < old.Count ? old[i] : null);
                if (v != null) { v.Parent = this; OnRowDrawn(i, v); }
                rows.Add(v);
            }
        }
        protected virtual View GetRowView(int position, View convertView) => adapter.GetView(position, convertView, this);
        internal virtual void OnRowDrawn(int position, View row) { }

        internal override View FindViewTraversal(int id)
        {
            var v = base.FindViewTraversal(id);
            if (v != null) return v;
            foreach (var r in Headers.Concat(rows).Concat(Footers))
                if (r != null && (v = r.FindViewTraversal(id)) != null) return v;
            return null;
        }

        internal override View FindViewTraversal(Func<View, bool> match)
        {
            var v = base.FindViewTraversal(match);
            if (v != null) return v;
            foreach (var r in Headers.Concat(rows).Concat(Footers))
                if (r != null && (v = r.FindViewTraversal(match)) != null) return v;
            return null;
        }

        // Draws every row again through the adapter.
        public void InvalidateViews() => DrawRows();

        public Java.Lang.Object GetItemAtPosition(int position)
        {
            int p = position - HeaderCount;
            return adapter == null || p < 0 || p >= adapter.Count ? null : adapter.GetItem(p);
        }
        public long GetItemIdAtPosition(int position)
        {
            int p = position - HeaderCount;
            return adapter == null || p < 0 || p >= adapter.Count ? -1 : adapter.GetItemId(p);
        }
        public int GetPositionForView(View view)
        {
            var all = GetRows();
            for (int i = 0; i < all.Count; i++)
                for (var v = view; v != null; v = v.Parent as View) if (v == all[i]) return i;
            return InvalidPosition;
        }

        View RowAt(int position) { var all = GetRows(); return position >= 0 && position < all.Count ? all[position] : null; }

        // A tap on row "position" (headers counted); a list delivers none on a row its adapter says is not enabled.
        public bool PerformItemClick(int position) => RowEnabled(position - HeaderCount) && PerformItemClick(RowAt(position), position, GetItemIdAtPosition(position));
        internal virtual bool RowEnabled(int position) => true;
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick != null) { ItemClick(this, new ItemClickEventArgs(this, view, position, id)); return true; }
            if (OnItemClickListener != null) { OnItemClickListener.OnItemClick(this, view, position, id); return true; }
            return false;
        }
        public bool PerformItemLongClick(int position)
        {
            var view = RowAt(position); var id = GetItemIdAtPosition(position);
            if (ItemLongClick != null) { var e = new ItemLongClickEventArgs(true, this, view, position, id); ItemLongClick(this, e); return e.Handled; }
            if (OnItemLongClickListener != null) return OnItemLongClickListener.OnItemLongClick(this, view, position, id);
            return false;
        }

        // Selection: a change is reported to ItemSelected on the UI loop, as Android does after layout.
        int selected = InvalidPosition, notified = InvalidPosition;
        bool selectionPosted;
        public int SelectedItemPosition => selected;
        public long SelectedItemId => GetItemIdAtPosition(selected);
        public virtual void SetSelection(int position)
        {
            selected = position >= 0 && position < Count ? position : (Count > 0 ? selected : InvalidPosition);
            if (selectionPosted) return;
            selectionPosted = true;
            Post(() => { selectionPosted = false; NotifySelection(); });
        }
        internal void NotifySelection()
        {
            if (selected >= Count) selected = Count > 0 ? 0 : InvalidPosition;
            if (selected == notified) return;
            notified = selected;
            if (selected == InvalidPosition)
            {
                NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
                OnItemSelectedListener?.OnNothingSelected(this);
                return;
            }
            var view = RowAt(selected);
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, selected, SelectedItemId));
            OnItemSelectedListener?.OnItemSelected(this, view, selected, SelectedItemId);
        }

        public interface IOnItemClickListener { void OnItemClick(AdapterView parent, View view, int position, long id); }
        public interface IOnItemLongClickListener { bool OnItemLongClick(AdapterView parent, View view, int position, long id); }
        public interface IOnItemSelectedListener { void OnItemSelected(AdapterView parent, View view, int position, long id); void OnNothingSelected(AdapterView parent); }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; private set; }
            public View View { get; private set; }
            public int Position { get; private set; }
            public long Id { get; private set; }
        }
        public class ItemLongClickEventArgs : ItemClickEventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { Handled = handled; }
            public bool Handled { get; set; }
        }
        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
        }
        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; }
            public AdapterView Parent { get; private set; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        public AdapterView(Context context) : base(context) { }
        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public virtual T Adapter { get => (T)RawAdapter; set => RawAdapter = value; }
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        public AbsListView(Context context) : base(context) { }
        public AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool FastScrollEnabled { get; set; }
        public bool FastScrollAlwaysVisible { get; set; }
        /// <summary>
        /// Always 0 here, and the scroll listener is never called, since nothing scrolls.
        /// </summary>
        public int FirstVisiblePosition => 0;
        IOnScrollListener scrollListener;
        public void SetOnScrollListener(IOnScrollListener l) { scrollListener = l; }

        // Choice mode: a tap checks the row.
        public ChoiceMode ChoiceMode { get; set; }
        readonly SortedSet<int> checkedPositions = new SortedSet<int>();
        /// <summary>
        /// Records the position even when ChoiceMode is None, where Android's setItemChecked
        /// ignores the call.
        /// </summary>
        public void SetItemChecked(int position, bool value)
        {
            if (value && ChoiceMode == ChoiceMode.Single) checkedPositions.Clear();
            if (value) checkedPositions.Add(position); else checkedPositions.Remove(position);
            foreach (var r in GetRows().Select((v, i) => (v, i))) if (r.v is ICheckable c) c.Checked = checkedPositions.Contains(r.i);
        }
        public bool IsItemChecked(int position) => checkedPositions.Contains(position);
        internal override void OnRowDrawn(int position, View row) { if (ChoiceMode != ChoiceMode.None && row is ICheckable c) c.Checked = checkedPositions.Contains(position + HeaderCount); }

        internal override bool RowEnabled(int position) => !(Adapter is BaseAdapter b) || position < 0 || position >= b.Count || b.IsEnabled(position);

        public override bool PerformItemClick(View view, int position, long id)
        {
            if (ChoiceMode == ChoiceMode.Single) SetItemChecked(position, true);
            else if (ChoiceMode == ChoiceMode.Multiple || ChoiceMode == ChoiceMode.MultipleModal) SetItemChecked(position, !IsItemChecked(position));
            return base.PerformItemClick(view, position, id);
        }

        public interface IOnScrollListener
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
        }
    }

    public interface ICheckable { bool Checked { get; set; } void Toggle(); }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        readonly List<View> headers = new List<View>(), footers = new List<View>();
        /// <summary>
        /// Adapter returns the adapter as it was set, where Android's ListView wraps it in a
        /// HeaderViewListAdapter once headers or footers exist.
        /// </summary>
        internal override IEnumerable<View> Headers => headers;
        internal override IEnumerable<View> Footers => footers;
        public override int HeaderCount => headers.Count;
        public int FooterViewsCount => footers.Count;
        public void AddHeaderView(View v) => AddHeaderView(v, null, true);
        /// <summary>
        /// data and isSelectable are ignored, so a header row always takes item clicks, unlike
        /// Android.
        /// </summary>
        public void AddHeaderView(View v, Java.Lang.Object data, bool isSelectable) { headers.Add(v); v.Parent = this; }
        public void AddFooterView(View v) => AddFooterView(v, null, true);
        public void AddFooterView(View v, Java.Lang.Object data, bool isSelectable) { footers.Add(v); v.Parent = this; }
        public bool RemoveFooterView(View v) => footers.Remove(v);
        public Android.Graphics.Drawables.Drawable Divider { get; set; }
        public int DividerHeight { get; set; }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context) { }
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public StretchMode StretchMode { get; set; } = StretchMode.StretchColumnWidth;
    }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        public AbsSpinner(Context context) : base(context) { }
        public AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected override void OnAdapterSet() => SetSelection(Count > 0 ? 0 : InvalidPosition);
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Selects the row and raises no item-click event, while Android's Spinner throws when an
        /// item-click listener is set on it.
        /// </summary>
        public override bool PerformItemClick(View view, int position, long id) { SetSelection(position); return true; }
    }
}
