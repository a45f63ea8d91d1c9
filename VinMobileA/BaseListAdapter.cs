using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Widget;

namespace VinMobileA
{
    /// <summary>
    /// List adapter over a shared item list; subclasses draw the rows and append items.
    /// </summary>
    public abstract class BaseListAdapter<T> : BaseAdapter<T>
    {
        protected List<T> items;
        protected int resourceId;

        public BaseListAdapter(Context context, int textViewResourceId, List<T> _items)
        {
            // The context must be an Activity, or this cast throws.
            this.Owner = (Activity)context;
            this.items = _items ?? new List<T>();
            this.resourceId = textViewResourceId;
        }

        public Activity Owner { get; set; }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override T this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items != null ? items.Count : 0; }
        }

        public abstract void AddItem(T item);

        public abstract void AddItems(List<T> newItems);
    }
}
