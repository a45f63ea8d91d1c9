using Android.Views;
using Android.Widget;
using LorleTro.Models;

namespace VinMobileA.Views.Common
{
	/// <summary>
	/// Base of the screens listing a customer's activity timeline. The list is the first ListView
	/// of the fragment's view.
	/// </summary>
	public class TimelineListBaseFragment : BaseFragment
	{
		public Customer Customer;

		protected ListView lstTimelineItems
		{
			get { return FindList(View); }
		}

		private static ListView FindList(View view)
		{
			var list = view as ListView;
			var group = view as ViewGroup;
			for (int i = 0; list == null && group != null && i < group.ChildCount; i++)
				list = FindList(group.GetChildAt(i));
			return list;
		}

		/// <summary>
		/// Called when a filter spinner's selection changes.
		/// </summary>
		public virtual void OnSpinnerItemClick(object sender, AdapterView.ItemSelectedEventArgs e)
		{
		}
	}
}
