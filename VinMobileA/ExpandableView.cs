/*
 * Toggles a LinearLayout between Collapsed and Expanded on each click, storing the state and
 * reporting every change to a single listener.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace VinMobileA
{
	public enum ExpandableViewState
	{
		Collapsed,
		PartialExpanding,
		Expanded,
		PartialCollapsing
	}

	/// <summary>
	/// Panel that opens and closes when tapped, telling its listener each state it enters.
	/// </summary>
	public class ExpandableView : LinearLayout
	{
		public interface IExpandableViewStateListener
		{
			void OnStateChanged(ExpandableViewState? newState);
		}

		private IExpandableViewStateListener stateListener;

		public ExpandableViewState? State { get; private set; }

		public ExpandableView(Context context) : this(context, null)
		{
		}

		public ExpandableView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			State = ExpandableViewState.Collapsed;
			// Any state other than Expanded, the partial ones included, toggles to Expanded; the
			// partial states are only ever reached through SetState.
			Click += (sender, e) => SetState(State == ExpandableViewState.Expanded ? ExpandableViewState.Collapsed : ExpandableViewState.Expanded);
		}

		public void SetStateChangedListener(IExpandableViewStateListener listener)
		{
			stateListener = listener;
		}

		/// <summary>
		/// Notifies even when the state is unchanged or null; a later SetStateChangedListener call
		/// replaces the listener rather than adding one.
		/// </summary>
		public void SetState(ExpandableViewState? newState)
		{
			State = newState;
			if (stateListener != null)
				stateListener.OnStateChanged(newState);
		}
	}
}
