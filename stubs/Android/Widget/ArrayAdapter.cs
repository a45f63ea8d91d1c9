// Stand-in for the Android SDK (Mono.Android): ArrayAdapter, drawing each item's text into a layout's TextView.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class ArrayAdapter : BaseAdapter
    {
        protected readonly List<object> items;
        int resource, dropDownResource, fieldId;
        bool notifyOnChange = true;

        public ArrayAdapter(Context context, int textViewResourceId) : this(context, textViewResourceId, 0, new List<object>()) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, System.Collections.IEnumerable objects)
        {
            Context = context; this.resource = dropDownResource = resource; fieldId = textViewResourceId;
            // Items are copied, so later changes to the caller's list don't reach the adapter,
            // unlike Android, which keeps the list it was given.
            items = objects?.Cast<object>().ToList() ?? new List<object>();
        }

        public Context Context { get; private set; }
        public override int Count => items.Count;
        public override Java.Lang.Object GetItem(int position) => ManagedItem.Wrap(items[position]);
        public override long GetItemId(int position) => position;
        public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId) =>
            new ArrayAdapter(context, textViewResId, 0, context.Resources.GetStringArray(textArrayResId));
        public void SetDropDownViewResource(int resource) { dropDownResource = resource; }

        protected void Changed() { if (notifyOnChange) NotifyDataSetChanged(); }

        public override View GetView(int position, View convertView, ViewGroup parent) => CreateView(position, convertView, parent, resource);
        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => CreateView(position, convertView, parent, dropDownResource);

        View CreateView(int position, View convertView, ViewGroup parent, int res)
        {
            var view = convertView ?? LayoutInflater.From(Context).Inflate(res, parent, false);
            // With no field id, a layout that is not itself a TextView falls back to its text1
            // child here; Android throws instead.
            var text = fieldId != 0 ? view.FindViewById<TextView>(fieldId) : view as TextView ?? view.FindViewById<TextView>(Android.Views.ResourceNames.Resolve("@android:id/text1"));
            if (text == null) throw new InvalidOperationException("ArrayAdapter requires the resource ID to be a TextView");
            text.Text = items[position]?.ToString();
            return view;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId) : base(context, textViewResourceId) { }
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, 0, objects) { }
        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, textViewResourceId, 0, objects) { }
        public void Remove(T item) { items.Remove(item); Changed(); }
    }
}
