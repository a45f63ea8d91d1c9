/*
 * Lets a subclass fill a ListView with label/value pairs and records which pair the user taps.
 * OnCreateView inflates the layout, wires the click handler and then calls the subclass's
 * LoadItems. SetDataSource binds the pairs in one of two ways: as a flat list of labels, or, when
 * DisplaySections is set, as sorted sections with fast scroll. SelectItem reads the tapped entry
 * back from the adapter into SelectedText and SelectedValue.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.App;

namespace VinMobileA
{
    /// <summary>
    /// Base selector fragment class with implementations for standard list selection.
    /// </summary>
    public abstract class BaseKeyValueSelectorFragment<T> : Fragment
	{
		protected string Title { get; set; }
		protected List<KeyValuePair<string, T>> Items { get; private set; }
		protected bool SkipFirstItemOnBind { get; set; }
		protected bool DisplaySections { get; set; }
		protected string SelectedText { get; private set; }
		protected T SelectedValue { get; private set; }
		public Fragment ParentFragment { protected get; set; }
		
		protected ListView lstItems;

		public BaseKeyValueSelectorFragment ()
		{
			Items = new List<KeyValuePair<string, T>> ();
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			Activity.ActionBar.Title = Title;
			var view = inflater.Inflate (Resource.Layout.KeyValueSelectorFragmentView, container, false);

			lstItems = view.FindViewById<ListView> (Resource.Id.lstVehicleInformation);
			lstItems.FastScrollAlwaysVisible = DisplaySections;
			lstItems.FastScrollEnabled = DisplaySections;
			lstItems.ItemClick += SelectItem;
			
			// Runs after lstItems is assigned, because SetDataSource writes lstItems.Adapter and
			// needs the list to exist.
			LoadItems ();
			
			return view;
		}
		
		protected virtual void SetDataSource (List<KeyValuePair<string, T>> items)
		{
			Items = items;
			if (DisplaySections) {
				var listData = new ListItemCollection<ListItemValue<T>> ();
				// With SkipFirstItemOnBind, items[0] is kept out of the sorted sections and added
				// back below under an empty-string key, so the list then needs at least one item.
				for (int i=(SkipFirstItemOnBind?1:0); i<items.Count; i++) {
					listData.Add (new ListItemValue<T> (items [i].Key, items [i].Value));
				}
				
				var sortedData = listData.GetSortedData ();
				// CreateAdapter orders sections by key, and an empty key sorts before any
				// non-empty one. The skipped item therefore ends up alone in the top section: for
				// items Any, Audi and BMW, Any is shown first, above the sorted rest.
				if (SkipFirstItemOnBind) {
					sortedData.Add (string.Empty, new List<ListItemValue<T>> () {
						new ListItemValue<T> (items [0].Key, items [0].Value)	
					});
				}
				
				lstItems.Adapter = CreateAdapter<ListItemValue<T>> (sortedData);
			} else {
				
				var data = Items.Select (i => i.Key).ToList ();
				lstItems.Adapter = new ArrayAdapter<string> (Activity, Android.Resource.Layout.SimpleListItem1, data);
			}
		}
		
		SeparatedListIndexerAdapter CreateAdapter<K> (Dictionary<string, List<K>> sortedObjects)  where K : IHasLabel, IComparable<K>
		{
			var adapter = new SeparatedListIndexerAdapter (Activity);
			foreach (var de in sortedObjects.OrderBy(de => de.Key)) {
				var key = de.Key;
				List<K> value = de.Value;
				adapter.AddSection (key, new ArrayAdapter<K> (Activity, Resource.Layout.ActionCenterActionItemView, value));
			}
			return adapter;
		}
		
		protected abstract void LoadItems ();

		protected virtual void SelectItem (object sender, AdapterView.ItemClickEventArgs e)
		{
			if (DisplaySections) {
				ListItemValue<T> data = (ListItemValue<T>)(object)lstItems.Adapter.GetItem (e.Position);
				SelectedText = data.Text;
				SelectedValue = data.Value;
			} else {
				SelectedText = lstItems.Adapter.GetItem (e.Position).ToString ();
			}
		}
}
}
