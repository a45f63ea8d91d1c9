/*
 * Turns a horizontal fling into back navigation for the fragment manager it is given. A fling that
 * stays within the allowed vertical drift and moves rightward far and fast enough pops the back
 * stack. The other gesture callbacks only report whether the event was handled.
 */
using System;
using Android.App;
using Android.Views;

namespace VinMobileA
{
	public class BackGestureListener : Java.Lang.Object, GestureDetector.IOnGestureListener
	{
		public FragmentManager FragmentManager;

		public BackGestureListener(FragmentManager mgr)
		{
			this.FragmentManager = mgr;
		}

		public bool OnDown(MotionEvent e)
		{
			return true;
		}

		public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
		{
			// Vertical drift above the limit means the gesture is not a horizontal swipe. OnFling
			// returns false on every path, so the fling is never reported as consumed.
			if (Math.Abs(e1.GetY() - e2.GetY()) > App.SWIPE_MAX_OFF_PATH)
			{
				return false;
			}

			if (e1.GetX() - e2.GetX() > App.SWIPE_MIN_DISTANCE && Math.Abs(velocityX) > App.SWIPE_THRESHOLD_VELOCITY)
			{
			}
			else if (e2.GetX() - e1.GetX() > App.SWIPE_MIN_DISTANCE && Math.Abs(velocityX) > App.SWIPE_THRESHOLD_VELOCITY)
			{
				FragmentTransaction transaction = this.FragmentManager.BeginTransaction();
				this.FragmentManager.PopBackStack();
				transaction.Commit();
			}

			return false;
		}

		public void OnLongPress(MotionEvent e)
		{

		}

		public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
		{
			return true;
		}

		public void OnShowPress(MotionEvent e)
		{

		}

		public bool OnSingleTapUp(MotionEvent e)
		{
			return false;
		}
	}
}
