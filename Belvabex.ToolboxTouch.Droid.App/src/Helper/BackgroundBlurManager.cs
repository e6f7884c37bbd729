/*
 * Captures an activity's current screen as a downscaled, blurred bitmap and later paints that
 * bitmap as a window background. SetBlurImage must run first, on a laid-out activity. It draws the
 * root view onto a canvas, shrinks the result to 40% and blurs it with RenderScript's intrinsic
 * blur, then stores it in the static BlurImage. ShowBlurImage reads that shared field, possibly
 * from a different activity, and does nothing while the field is still null.
 */
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using System;

namespace Belvabex.ToolboxTouch.Droid.App.Helper
{
    public static class BackgroundBlurManager
    {
        /// <summary>
        /// Downscaling before blurring leaves fewer pixels to process and gives a stronger blur
        /// once the bitmap is stretched back to window size; for example, a 1080x1920 view becomes
        /// 432x768.
        /// </summary>
        private const float BITMAP_SCALE = 0.4f;
        /// <summary>
        /// Radius measured in pixels of the scaled bitmap. ScriptIntrinsicBlur accepts values above
        /// 0 and up to 25.
        /// </summary>
        private const float BLUR_RADIUS = 7.5f;
        public static Bitmap BlurImage;

        public static void SetBlurImage(Activity activity)
        {
            View view = activity.Window.DecorView.FindViewById(Android.Resource.Id.Content);
            // Moves up to the root view so the capture covers the whole window hierarchy, not only
            // the content frame.
            view = view != null ? view.RootView : view;

            // Width is 0 before the first layout pass. The null-conditional comparison is also
            // false for a null view, so in both cases BlurImage keeps its previous value.
            if (view?.Width > 0)
            {
                BlurImage = Blur(view);
            }
        }

        public static void ShowBlurImage(Activity activity)
        {
            if (BlurImage != null)
            {
                activity.Window.SetBackgroundDrawable(new BitmapDrawable(activity.Resources, BlurImage));
            }
        }

        private static Bitmap Blur(View v)
        {
            return Blur(v.Context, GetScreenshot(v));
        }

        private static Bitmap Blur(Android.Content.Context context, Bitmap image)
        {
            int width = (int)Math.Round(image.Width * BITMAP_SCALE);
            int height = (int)Math.Round(image.Height * BITMAP_SCALE);

            var inputBitmap = Bitmap.CreateScaledBitmap(image, width, height, false);
            // A copy of the scaled bitmap gives an output of the same size and config for the
            // second allocation.
            var outputBitmap = Bitmap.CreateBitmap(inputBitmap);

            var renderScript = Android.Renderscripts.RenderScript.Create(context);
            // U8_4 matches the four 8-bit channels of the Argb8888 bitmap made by GetScreenshot.
            var theIntrinsic = Android.Renderscripts.ScriptIntrinsicBlur.Create(renderScript, Android.Renderscripts.Element.U8_4(renderScript));
            var tmpIn = Android.Renderscripts.Allocation.CreateFromBitmap(renderScript, inputBitmap);
            var tmpOut = Android.Renderscripts.Allocation.CreateFromBitmap(renderScript, outputBitmap);
            theIntrinsic.SetRadius(BLUR_RADIUS);
            theIntrinsic.SetInput(tmpIn);
            theIntrinsic.ForEach(tmpOut);
            // Results stay in the allocation until they are copied back, so the allocations and
            // the RenderScript context are destroyed only after this copy.
            tmpOut.CopyTo(outputBitmap);
            tmpIn.Destroy();
            tmpOut.Destroy();
            theIntrinsic.Destroy();
            renderScript.Destroy();

            return outputBitmap;
        }

        private static Bitmap GetScreenshot(View view)
        {
            // Argb8888 matches the U8_4 element the blur expects. Draw renders the view tree into
            // the bitmap before this method returns.
            var bitmap = Bitmap.CreateBitmap(view.Width, view.Height, Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);
            view.Draw(canvas);
            return bitmap;
        }
    }
}
