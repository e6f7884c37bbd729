using System;

using Android.Content;
using Android.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Gestures
{
	/// <summary>
	/// Recognises a horizontal swipe (a fling mostly sideways, long and fast enough) on the view it
	/// listens to: LeftSwipe when the finger moves to the left, RightSwipe when it moves to the
	/// right. Vertical flings are left to the view (for example for scrolling).
	/// </summary>
	public class HorizontalSwipeGestureRecognizer : GestureDetector.SimpleOnGestureListener, View.IOnTouchListener
	{
		const int SwipeDistanceThreshold = 100;
		const int SwipeVelocityThreshold = 100;

		public HorizontalSwipeGestureRecognizer(Context context)
		{
			GestureDetector = new GestureDetector(context, this);
		}

		public GestureDetector GestureDetector { get; }

		public event EventHandler LeftSwipe;

		public event EventHandler RightSwipe;

		public bool OnTouch(View v, MotionEvent e)
		{
			return GestureDetector.OnTouchEvent(e);
		}

		public override bool OnDown(MotionEvent e) => true;

		public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
		{
			if (e1 == null || e2 == null)
				return false;

			var distanceX = e2.X - e1.X;
			var distanceY = e2.Y - e1.Y;
			if (Math.Abs(distanceX) <= Math.Abs(distanceY)
				|| Math.Abs(distanceX) < SwipeDistanceThreshold
				|| Math.Abs(velocityX) < SwipeVelocityThreshold)
				return false;

			if (distanceX < 0)
				LeftSwipe?.Invoke(this, EventArgs.Empty);
			else
				RightSwipe?.Invoke(this, EventArgs.Empty);
			return true;
		}
	}
}
