/*
 * Converts dp and sp to pixels using the application's display metrics and enlarges sizes on
 * tablets, which are detected through the Xamarin.Essentials device idiom. On a tablet, text
 * sizes, image layout sizes and raw pixel values are doubled, and drawable bounds are widened to
 * twice their size. GetMenuItemTitle combines these steps to build a styled menu title. Every
 * method is static and reads global device state, so results follow the device and its
 * orientation.
 */
using Android.App;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using System;
using Xamarin.Essentials;

namespace Belvabex.ToolboxTouch.Droid.App.Helper
{
    public static class DimensionHelper
    {
        public static int ConvertDevicePixelsToPixels(int devicePixels)
        {
            var pixel = Application.Context.Resources.DisplayMetrics;
            // ApplyDimension multiplies by the density, and Convert.ToInt32 rounds to the nearest
            // integer, with ties going to the even number. For example, 20 dp at density 2.75
            // gives 55 px.
            return Convert.ToInt32(TypedValue.ApplyDimension(ComplexUnitType.Dip, devicePixels, pixel));
        }

        public static int ConvertScalePixelsToPixels(int scalePixels)
        {
            var pixel = Application.Context.Resources.DisplayMetrics;
            // Sp also applies the user's font scale; for example, 16 sp at density 2 with font
            // scale 1.15 gives 36.8, which rounds to 37.
            return Convert.ToInt32(TypedValue.ApplyDimension(ComplexUnitType.Sp, scalePixels, pixel));
        }

        public static bool IsDeviceTablet()
        {
            return DeviceInfo.Idiom == DeviceIdiom.Tablet;
        }

        public static bool IsLandscape()
        {
            // Reads the orientation of the main display, not of any particular activity window.
            return DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape;
        }

        /// <summary>
        /// Does nothing on phones. Button is tested before TextView because Button derives from
        /// TextView. Both text branches double the current pixel size, so calling this twice on the
        /// same view quadruples it. An id that is not found gives null, which matches no branch and
        /// is skipped.
        /// </summary>
        public static void ScaleControlsToDevice(View view, params int[] resourceIds)
        {
            if (IsDeviceTablet())
            {
                foreach (var resourceId in resourceIds)
                {
                    var control = view.FindViewById(resourceId);
                    if (control is Button btn)
                    {
                        btn.SetTextSize(ComplexUnitType.Px, btn.TextSize * 2);
                    }
                    else if (control is TextView textView)
                    {
                        textView.SetTextSize(ComplexUnitType.Px, textView.TextSize * 2);
                    }
                    else if (control is ImageView imageView)
                    {
                        // The doubling is only picked up after the next layout pass. Negative
                        // values such as MATCH_PARENT (-1) and WRAP_CONTENT (-2) are kept as they are.
                        if (imageView.LayoutParameters.Height > 0)
                        {
                            imageView.LayoutParameters.Height *= 2;
                        }
                        if (imageView.LayoutParameters.Width > 0)
                        {
                            imageView.LayoutParameters.Width *= 2;
                        }
                    }
                }
            }
        }

        public static void ScaleDrawableToDevice(Drawable drawable)
        {
            if (IsDeviceTablet())
            {
                // The new box is computed from the width and height alone, ignoring the old left
                // and top. Bounds of 0,0,40,40 become -20,-20,60,60, an 80x80 box with the same
                // centre. Empty bounds stay empty.
                drawable.SetBounds(Convert.ToInt32(drawable.Bounds.Width() * -0.5d),
                                   Convert.ToInt32(drawable.Bounds.Height() * -0.5d),
                                   Convert.ToInt32(drawable.Bounds.Width() * 1.5d),
                                   Convert.ToInt32(drawable.Bounds.Height() * 1.5d));
            }
        }

        public static int ScaleRawPixelValueToDevice(int pixel)
        {
            if (!IsDeviceTablet())
            {
                return pixel;
            }
            return pixel * 2;
        }

        /// <summary>
        /// Converts dp first, then applies the tablet factor; 20 dp at density 2 is 40 px on a
        /// phone and 80 px on a tablet.
        /// </summary>
        public static int ScaleDevicePixelsToPixelsForDevice(int pixel)
        {
            return ScaleRawPixelValueToDevice(ConvertDevicePixelsToPixels(pixel));
        }

        public static SpannableString GetMenuItemTitle(string buttonText, bool isEnabled = true)
        {
            var buttonTextControl = new SpannableString(buttonText);
            var buttonTextSize = ScaleDevicePixelsToPixelsForDevice(20);
            // AbsoluteSizeSpan with one argument takes pixels, so the size already converted from
            // 20 dp is used directly. Inclusive flags make the span also cover text inserted at
            // either end.
            buttonTextControl.SetSpan(new AbsoluteSizeSpan(buttonTextSize), 0, buttonTextControl.Length(), SpanTypes.InclusiveInclusive);
            var buttonTextColour = new ForegroundColorSpan(isEnabled ? Android.Graphics.Color.White : Android.Graphics.Color.Gray);
            buttonTextControl.SetSpan(buttonTextColour, 0, buttonTextControl.Length(), 0);

            return buttonTextControl;
        }
    }
}
