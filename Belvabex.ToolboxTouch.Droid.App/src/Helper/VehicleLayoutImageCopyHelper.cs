/*
 * Copies the vehicle layout images bundled as assets for the current
 * ApplicationContext.Environment into an images/vehiclelayout folder under the app's personal
 * folder. Files that already exist are skipped, so existing copies are not overwritten and
 * repeated calls only add missing files. A failure on one file is caught and the loop moves on to
 * the next. A failure while creating the folder ends the copy without reporting an error.
 */
using Android.Content;
using Belvabex.ToolboxTouch.Domain.Utilities;
using System;
using System.IO;

namespace Belvabex.ToolboxTouch.Droid.App.Helper
{
    public static class VehicleLayoutImageCopyHelper
    {
        public static void CopyVehicleLayoutImages(Context context)
        {
            string assetLocation = $"VehicleLayouts/{ApplicationContext.Environment}";
            // AssetManager.List returns names relative to assetLocation, not full paths. The call
            // sits outside the try block, so its exceptions reach the caller.
            string[] assetFiles = context.Assets.List(assetLocation);
            string localImageLocationFromExternal = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "images/vehiclelayout");
            try
            {
                if (!Directory.Exists(localImageLocationFromExternal))
                {
                    Directory.CreateDirectory(localImageLocationFromExternal);
                }
                foreach (var file in assetFiles)
                {
                    string imageFileLocalPath = Path.Combine(localImageLocationFromExternal, file);
                    // Existence is checked by file name only, so a changed asset with an existing
                    // name is not copied again.
                    if (!File.Exists(imageFileLocalPath))
                    {
                        try
                        {
                            using (Stream assetStream = context.Assets.Open($"{assetLocation}/{file}"))
                            {
                                using (FileStream fileStream = File.Create(imageFileLocalPath))
                                {
                                    assetStream.CopyTo(fileStream);
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
