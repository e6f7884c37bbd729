/*
 * Extension methods that act on an Activity: they show or hide the soft keyboard, clear focus,
 * pick the theme and set up the support action bar. Each method hands back the same activity so
 * calls can be chained. The toolbar methods work only on an MvxActivity whose layout contains
 * Resource.Id.toolbar. Any other activity makes them throw ArgumentException.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Icu.Text;
using Android.Print.Pdf;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Belvabex.ToolboxTouch.Droid.App.Controls;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Java.Util;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views;
using System;
using AndroidFragment = AndroidX.Fragment.App.Fragment;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Belvabex.ToolboxTouch.Droid.App.ExtensionMethods
{
    public static class ActivityExtensions
    {
        /// <summary>
        /// Shows the soft keyboard for whichever view currently holds focus, using
        /// ShowFlags.Forced.
        /// </summary>
        public static Activity ShowKeyboard(this Activity self)
        {
            self.GetInputMethodManager().ShowSoftInput(
                self.CurrentFocus,
                ShowFlags.Forced);

            return self;
        }

        /// <summary>
        /// Hides the keyboard only when a view has focus, because that view's window token is what
        /// the input method manager is given. A null activity is returned as null.
        /// </summary>
        public static Activity HideKeyboard(this Activity self)
        {
            if (self?.CurrentFocus != null)
            {
                self.GetInputMethodManager()
                    .HideSoftInputFromWindow(
                        self.CurrentFocus.WindowToken,
                        HideSoftInputFlags.None);
            }

            return self;
        }

        /// <summary>
        /// Null-safe: a null activity or a missing focused view both pass through without effect.
        /// </summary>
        public static Activity ClearFocus(this Activity self)
        {
            if (self != null)
            {
                self.CurrentFocus?.ClearFocus();
            }

            return self;
        }

        /// <summary>
        /// Shared by ShowKeyboard and HideKeyboard; casts the input method system service.
        /// </summary>
        public static InputMethodManager GetInputMethodManager(
            this Activity self) 
            => (InputMethodManager)self.GetSystemService(
                Context.InputMethodService);

        /// <summary>
        /// Default overload that uses the black back-arrow drawable as the home indicator.
        /// </summary>
        public static Activity TrySetAppCompatToolBar(this Activity self)
        {
            return TrySetAppCompatToolBar(self, Resource.Drawable.ic_back_arrow_black);
        }

        /// <summary>
        /// Finds the toolbar in the activity's own layout, installs it as the support action bar,
        /// then enables the home-as-up indicator with the given drawable. These steps must run in
        /// this order, because SupportActionBar is read right after SetSupportActionBar.
        /// </summary>
        public static Activity TrySetAppCompatToolBar(this Activity self, int homeDrawableResourceId)
        {
            if (self is MvxActivity activity)
            {
                activity.SetSupportActionBar(activity.FindViewById<Toolbar>(Resource.Id.toolbar));
                activity.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                activity.SupportActionBar.SetHomeAsUpIndicator(homeDrawableResourceId);

                return self;
            }

            throw new System.ArgumentException("Activity is not a TouchMvxAppCompatActivity");
        }

        /// <summary>
        /// Picks the Light style only when ApplicationHelper reports the Light theme; any other
        /// value falls back to Dark.
        /// </summary>
        public static Activity TrySetThemeByAppSettings(this Activity self)
        {
            if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Light)
            {
                self.SetTheme(Resource.Style.Light);
            }
            else
            {
                self.SetTheme(Resource.Style.Dark);
            }

            return self;
        }

        /// <summary>
        /// Same action bar setup as TrySetAppCompatToolBar, but the home indicator is an
        /// IconDrawable built from iconText and sized for the action bar.
        /// </summary>
        public static Activity TrySetActionBarWithFontAwesomeHomeIcon(
            this Activity self, 
            string iconText)
        {
            if (self is MvxActivity activity)
            {
                activity.SetSupportActionBar(activity.FindViewById<Toolbar>(Resource.Id.toolbar));
                activity.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                var iconDrawable = new IconDrawable(self, iconText);
                iconDrawable.ActionBarSize();
                activity.SupportActionBar.SetHomeAsUpIndicator(iconDrawable);

                return self;
            }

            throw new System.ArgumentException("Activity is not a TouchMvxAppCompatActivity");
        }
    }
}
