using Android.Support.V4.Widget;
using Android.Content;
using System.Linq;
using System.Collections.Generic;
using Android.Views;
using Android.Support.V4.View;
using Android.Util;

namespace VinMobileA
{
	/// <summary>
	/// Refresh is blocked while any nested view, not just the direct child, can still scroll up.
	/// </summary>
	public class ScrollChildSwipeRefreshLayout : SwipeRefreshLayout
	{
		public ScrollChildSwipeRefreshLayout(Context context) : base(context)
		{}

		public ScrollChildSwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{}

		public override bool CanChildScrollUp()
		{
			// Every child's subtree is searched, since the first child can be the layout's own
			// progress circle rather than the content.
			return GetChildrenRecursively(this).Any(v => ViewCompat.CanScrollVertically(v, -1));
		}

		/// <summary>
		/// Depth-first, parent before its children, lazily yielded so Any stops at the first
		/// scrollable view.
		/// </summary>
		public IEnumerable<View> GetChildrenRecursively(View v)
		{
			if (v == null)
				yield break;

			yield return v;


			var grp = v as ViewGroup;

			if (grp != null)
			{
				for(int i=0;i<grp.ChildCount;i++)
					foreach(var c in GetChildrenRecursively(grp.GetChildAt(i))) yield return c;
			}
		}
	}
}
