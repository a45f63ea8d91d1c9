/*
 * Shows an array of strings in a list. Each string is drawn into the key text view of this
 * adapter's own item layout, not the view resource passed to the base constructor, and cells
 * handed back are reused.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace VinMobileA
{
	/// <summary>
	/// Dead simple adapter class for lists.
	/// </summary>
	public class SimpleListAdapter : ArrayAdapter<string>
	{
		string[] items;

		public SimpleListAdapter(Context context, int textViewResourceId, string[] _items) : base(context, textViewResourceId, _items)
		{
			items = _items;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView;

			if(view == null){
				var inflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
				view = inflater.Inflate(Resource.Layout.KeyValueSelectorFragmentListItemView, null);
			}
			TextView text = view.FindViewById<TextView>(Resource.Id.key);
			text.Text = items[position];
			return view;
		}
	}
}
