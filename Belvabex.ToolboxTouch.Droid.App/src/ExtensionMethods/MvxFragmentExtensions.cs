/*
 * Fragment-side helpers for the host MvxActivity's support action bar, the options menu and
 * keyboard visibility. Each returns the fragment so the lifecycle code can chain them. The Toolbar
 * setters look for the toolbar inside the fragment's own view. The home-icon setters need an
 * action bar that is already installed, so a toolbar setter must run first. Any host that is not
 * an MvxActivity makes them throw ArgumentException.
 */
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using AndroidX.AppCompat.Widget;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views.InputMethods;
using Android.Widget;
using Belvabex.ToolboxTouch.Droid.App.Controls;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidFragment = AndroidX.Fragment.App.Fragment;
using HandleOnBackPressed = Belvabex.ToolboxTouch.Droid.App.Interfaces.IHandleBackNavigation;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using Android.Views;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Android.Graphics;

namespace Belvabex.ToolboxTouch.Droid.App.ExtensionMethods
{
    public static class MvxFragmentExtensions
    {
        /// <summary>
        /// Installs the toolbar found in the given fragment view, not in the activity layout, and
        /// shows the black back arrow as the home indicator.
        /// </summary>
        public static MvxFragment TrySetAppCompatToolBar(this MvxFragment self, View view)
        {
            if (self.Activity is MvxActivity activity)
            {
                activity.SetSupportActionBar(view.FindViewById<Toolbar>(Resource.Id.toolbar));
                activity.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                activity.SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_back_arrow_black);
                return self;
            }

            throw new System.ArgumentException("Activity is not a TouchMvxAppCompatActivity");
        }

        /// <summary>
        /// Installs the fragment's toolbar but turns the home-as-up button off.
        /// </summary>
        public static MvxFragment TrySetAppCompatToolBarWithoutBackArrow(this MvxFragment self, View view)
        {
            if (self.Activity is MvxActivity activity)
            {
                activity.SetSupportActionBar(view.FindViewById<Toolbar>(Resource.Id.toolbar));
                activity.SupportActionBar.SetDisplayHomeAsUpEnabled(false);
                return self;
            }

            throw new System.ArgumentException("Activity is not a TouchMvxAppCompatActivity");
        }

        /// <summary>
        /// Only changes the home indicator on an existing action bar; without one it throws
        /// NullReferenceException. Call it after TrySetAppCompatToolBar.
        /// </summary>
        public static MvxFragment TrySetSupportActionBarHomeBackArrow(this MvxFragment self)
        {
            if (self.Activity is MvxActivity activity)
            {
                if (activity.SupportActionBar == null)
                {
                    throw new System.NullReferenceException("SupportActionBar is null!");
                }

                activity.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                activity.SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_back_arrow_black);
                return self;
            }

            throw new System.ArgumentException("Activity is not a TouchMvxAppCompatActivity");
        }

        /// <summary>
        /// Same as the back-arrow variant, but shows the close icon.
        /// </summary>
        public static MvxFragment TrySetSupportActionBarHomeCloseArrow(this MvxFragment self)
        {
            if (self.Activity is MvxActivity activity)
            {
                if (activity.SupportActionBar == null)
                {
                    throw new System.NullReferenceException("SupportActionBar is null!");
                }

                activity.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                activity.SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_close_primary);
                return self;
            }

            throw new System.ArgumentException("Activity is not a TouchMvxAppCompatActivity");
        }

        /// <summary>
        /// Setting HasOptionsMenu makes the fragment take part in the host's options menu
        /// callbacks, such as OnCreateOptionsMenu and OnOptionsItemSelected.
        /// </summary>
        public static MvxFragment RequestMenuCreationFromParent(this MvxFragment self)
        {
            self.HasOptionsMenu = true;
            self.SetMenuVisibility(true);
            return self;
        }

        /// <summary>
        /// Needs a created fragment view. The keyboard counts as visible when the gap below the
        /// visible frame is more than 15% of the root height. Example: root 2000, frame bottom
        /// 1200, gap 800 &gt; 300, so the result is true.
        /// </summary>
        public static bool IsKeyboardVisible(this MvxFragment self) 
        {
            Rect r = new Rect();
            View view = self.View;
            view.GetWindowVisibleDisplayFrame(r);

            int height = view.RootView.Height;

            int heightDiff = height - r.Bottom;

            double d = (height * 0.15);

            return heightDiff > d;
        }

        /// <summary>
        /// Delegates to the Activity extension, so the toolbar is looked up in the activity layout
        /// rather than the fragment view.
        /// </summary>
        public static MvxFragment TrySetActionBarWithFontAwesomeHomeIcon(
            this MvxFragment self,
            string iconText)
        {
            self.Activity.TrySetActionBarWithFontAwesomeHomeIcon(iconText);

            return self;
        }
    }
}
