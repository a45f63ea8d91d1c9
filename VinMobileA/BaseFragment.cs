/*
 * Base for fragments that inflate a layout, set the action bar title and mode, and can show a
 * progress overlay, all through Init. Init also sends the inflated view's touches into a gesture
 * detector that calls back into this same class. As a result, a rightward fling anywhere on the
 * view pops the fragment back stack. Subclasses must build their view through Init before touches
 * arrive, because OnTouch uses the detector that Init creates.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using XHUD;

namespace VinMobileA
{
	public class BaseFragment : Fragment, View.IOnTouchListener, GestureDetector.IOnGestureListener
	{
		#region Members
		GestureDetector gestureDetector;
		#endregion

		#region Ctor
		public BaseFragment() : base()
		{

		}
		#endregion

		#region Fragment Management

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		protected View Init(LayoutInflater inflater, ViewGroup container, int id, string title)
		{
			return Init(inflater, container, id, title, ActionBarNavigationMode.Standard, true);
		}

		protected View Init(LayoutInflater inflater, ViewGroup container, int id, string title, ActionBarNavigationMode mode, bool showProgress)
		{
			View view = inflater.Inflate(id, container, false);
			// A new detector is created on each Init call, and OnTouch dereferences it, so it must
			// exist before the first touch.
			this.gestureDetector = new GestureDetector(this);
			view.SetOnTouchListener(this);


			Utils.SetupDefaultActionBar(this.Activity.ActionBar, title, mode);
			if (showProgress)
			{
				XHUD.HUD.Show("Getting Data", -1, MaskType.None);
			}
			return view;
		}
		#endregion

		#region IOnTouchListener
		public bool OnTouch(View v, MotionEvent e)
		{
			this.gestureDetector.OnTouchEvent(e);
			// Returning true claims every touch for this view, whether or not the detector
			// recognised a gesture.
			return true;
		}
		#endregion

		#region IOnGestureListener
		public bool OnDown(MotionEvent e)
		{
			return true;
		}

		/// <summary>
		/// This uses the same test as BackGestureListener: limited vertical drift, then a rightward
		/// X distance and velocity above the App thresholds pops the back stack.
		/// </summary>
		public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
		{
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
		#endregion
	}

}
