/*
 * Extension helpers for Android bitmaps. They free the bitmap shown in an ImageView, load a photo
 * file and downscale it after applying its EXIF rotation, and mask a bitmap with rounded corners.
 * The three helpers share no state.
 */
using Android.Media;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;


using AWidget = Android.Widget;

namespace Belvabex.ToolboxTouch.Droid.App.Utilities
{
    public static class BitmapHelpers
    {
        /// <summary>
        /// A recycled bitmap can no longer be drawn, so the view needs a new image before it draws
        /// again.
        /// </summary>
        public static void RecycleBitmap(this AWidget.ImageView imageView)
        {
            if (imageView == null)
            {
                return;
            }

            Drawable drawable = imageView.Drawable;

            // Only a BitmapDrawable holds a bitmap to recycle; any other drawable type is skipped.
            if ((drawable != null) && (drawable as BitmapDrawable)?.Bitmap != null)
            {
                (drawable as BitmapDrawable)?.Bitmap.Recycle();
            }
        }

        public static Bitmap LoadAndResizeBitmap(this string fileName, int width, int height)
        {
            var options = new BitmapFactory.Options
            {
                InJustDecodeBounds = true
            };
            // With InJustDecodeBounds set, only OutWidth and OutHeight are filled and no pixels
            // are decoded.
            BitmapFactory.DecodeFile(fileName, options);

            int scaleH = options.OutHeight;
            int scaleW = options.OutWidth;

            options.InJustDecodeBounds = false;

            // The second decode sets no InSampleSize, so the full image is loaded before any
            // resizing.
            var bitmap = BitmapFactory.DecodeFile(fileName, options);

            Matrix mat = new Matrix();

            ExifInterface exifInterface = new ExifInterface(fileName);
            string orientation = exifInterface.GetAttribute(ExifInterface.TagOrientation);
            // EXIF orientations "6", "3" and "8" mean the photo must be rotated 90, 180 or 270
            // degrees clockwise before display. "1" is upright. Any other value keeps the stored
            // pixels as they are.
            switch (orientation)
            {
                case "3":
                case "6":
                case "8":
                    mat.PostRotate(orientation == "6" ? 90 : orientation == "3" ? 180 : 270);
                    bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, mat, true);
                    // Caps the rotated height at 1920 and scales the width to keep the aspect. A
                    // 4000x3000 photo tagged "6" rotates to 3000x4000 and becomes 1440x1920.
                    // Smaller images keep their size.
                    var targetHeight = bitmap.Height >= 1920 ? 1920 : bitmap.Height;
                    var ratio = (double)targetHeight;
                    var targetWidth = (int)(bitmap.Width * (ratio / bitmap.Height));
                    bitmap = ThumbnailUtils.ExtractThumbnail(
                    bitmap, targetWidth, (int)ratio);

                    mat.Dispose();
                    mat = null;

                    break;
                case "1":
                    // For upright photos the width is capped at 1080 instead. For example,
                    // 4000x3000 becomes 1080x810.
                    var targetHeight1 = bitmap.Width >= 1080 ? 1080 : bitmap.Width;
                    var ratio1 = (double)targetHeight1;
                    var targetHeight2 = (int)(bitmap.Height * (ratio1 / bitmap.Width));
                    bitmap = ThumbnailUtils.ExtractThumbnail(
                    bitmap, (int)ratio1, targetHeight2);

                    mat.Dispose();
                    mat = null;

                    break;
                default:
                    // Same height cap as the rotated case, without rotating. An untagged 3000x4000
                    // image becomes 1440x1920.
                    var targetHeight3 = bitmap.Height >= 1920 ? 1920 : bitmap.Height;
                    var ratio3 = (double)targetHeight3;
                    var targetWidth3 = (int)(bitmap.Width * (ratio3 / bitmap.Height));
                    bitmap = ThumbnailUtils.ExtractThumbnail(
                    bitmap, targetWidth3, (int)ratio3);

                    mat.Dispose();
                    mat = null;

                    break;
            }
            return bitmap;
        }

        /// <summary>
        /// Builds a w by h mask with corner radius pixel times density; pixel 8 at density 2.0
        /// gives a 16 px radius. Each flagged quadrant is filled square, which undoes the rounding
        /// in that corner. The input is then drawn at the origin without scaling, so anything
        /// beyond w by h is cut off. The output uses ARGB_4444, with 4 bits per channel.
        /// </summary>
        public static Bitmap GetRoundedCornerBitmap(Bitmap input, float density, int pixel, int w, int h, bool squareTL, bool squareTR, bool squareBL, bool squareBR)
        {

            Bitmap output = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb4444);
            Canvas canvas = new Canvas(output);

            Paint paint = new Paint();

            Rect rect = new Rect(0, 0, w, h);
            RectF rectF = new RectF(rect);
            float roundPx = pixel * density;

            paint.AntiAlias = false;
            canvas.DrawARGB(0, 0, 0, 0);

            paint.Color = Color.Gray;
            canvas.DrawRoundRect(rectF, roundPx, roundPx, paint);

            if (squareTL)
                canvas.DrawRect(0, 0, w / 2, h / 2, paint);
            if (squareTR)
                canvas.DrawRect(w / 2, 0, w, h / 2, paint);
            if (squareBL)
                canvas.DrawRect(0, h / 2, w / 2, h, paint);
            if (squareBR)
                canvas.DrawRect(w / 2, h / 2, w, h, paint);

            // SrcIn keeps input pixels only where the mask was painted. The gray of the mask
            // itself never shows.
            paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.SrcIn));
            canvas.DrawBitmap(input, 0, 0, paint);

            return output;
        }
    }
}
