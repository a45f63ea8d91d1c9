/*
 * Shows a managed array of TItem in an Android list or spinner. Count and positions come from
 * Items, and each row's text comes from Labels at the same position when there is one, otherwise
 * from the formatted item. The two constructor resource ids choose the closed and drop-down row
 * layouts. Both public view methods go through one private helper.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace VinMobileA.Code.Adapters
{
    public class ManagedArrayAdapter<TItem> : BaseAdapter
    {
        private int itemResId;
        private int dropDownItemResId;

        public ManagedArrayAdapter(int itemResId, int dropDownItemResId)
        {
            this.itemResId = itemResId;
            this.dropDownItemResId = dropDownItemResId;
        }

        public TItem[] Items { get; set; }

        public string[] Labels { get; set; }

        /// <summary>
        /// Reuses the recycled convertView and inflates only when it is null. attachToRoot is false
        /// because the adapter view adds the row itself. The layout must hold a TextView with id
        /// Text1.
        /// </summary>
        View GetView(int position, View convertView, ViewGroup parent, int resid)
        {
            var view = convertView;
            if (view == null)
                view = LayoutInflater.From(parent.Context)
                    .Inflate(resid, parent, false);
            var tv = view.FindViewById<TextView>(Android.Resource.Id.Text1);
            tv.Text = GetItemLabel(position);
            return view;
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return GetView(position, convertView, parent, this.dropDownItemResId);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return GetView(position, convertView, parent, this.itemResId);
        }

        /// <summary>
        /// Items are managed objects rather than Java objects, so this returns null; GetManagedItem
        /// gives the typed item.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public TItem GetManagedItem(int position)
        {
            return (Items != null && position < Items.Length) ? Items[position] : default(TItem);
        }

        /// <summary>
        /// Labels win per position: with 2 labels and 3 items, positions 0 and 1 show labels,
        /// position 2 shows Items[2] through string.Format, and past both arrays the result is
        /// null.
        /// </summary>
        public string GetItemLabel(int position)
        {
            if (Labels != null && position < Labels.Length)
                return Labels[position];
            if (Items != null && position < Items.Length)
                return string.Format("{0}", Items[position]);
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get
            {
                return (Items != null) ? Items.Length : 0;
            }
        }
    }
}
