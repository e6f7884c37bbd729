/*
 * A nested scroll view that keeps focus from landing inside it, so the focus system does not pick
 * its children. The four constructors pass straight to the base class; the last is the form used
 * when the managed wrapper is created for an existing Java object.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using AndroidX.Core.Widget;
using Graphics = Android.Graphics;
using Runtime = Android.Runtime;
using Util = Android.Util;

namespace Belvabex.ToolboxTouch.Droid.App.Views
{
    public class NonFocusedNestedScrollView : NestedScrollView
    {
        public NonFocusedNestedScrollView(Context context)
            : base(context)
        {
        }

        public NonFocusedNestedScrollView(Context context, Util.IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public NonFocusedNestedScrollView(Context context, Util.IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected NonFocusedNestedScrollView(nint javaReference, Runtime.JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
        }

        /// <summary>
        /// Reports no focusable views, which leaves focus search with nothing to move to inside
        /// this view in any direction.
        /// </summary>
        public override IList<View> GetFocusables([Runtime.GeneratedEnum] FocusSearchDirection direction)
        {
            return new List<View>();
        }

        protected override bool OnRequestFocusInDescendants(int direction, Graphics.Rect previouslyFocusedRect)
        {
            // Returning true tells the caller that focus was handled, without giving focus to any
            // descendant.
            return true;
        }
    }
}
