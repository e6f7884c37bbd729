/*
 * Implements the Android platform service. It covers mail and store links, device and app details,
 * sounds, and the refresh of the bundled SQLite database. It also keeps vehicle layout photos
 * under the Personal folder's images/vehiclelayout, exports inspection photos to the gallery, and
 * handles vibration, the app settings page and the device culture. The activity comes from the
 * injected top-activity tracker, from that tracker resolved through the MvvmCross IoC container,
 * or from Plugin.CurrentActivity. Many methods catch exceptions and return an empty value or false
 * instead of throwing. The device id is cached in a static field shared by every instance.
 */
using System;
using System.Globalization;
using System.IO;

using Android.OS;
using Android.Net;
using Android.Provider;
using Android;
using Uri = Android.Net.Uri;
using Android.Content;
using Java.IO;
using Android.Content.PM;
using Android.Content.Res;
using Android.Runtime;
using Android.Graphics;
using Android.App;
using Android.Telephony;

using Microsoft.AppCenter.Analytics;
using Plugin.DeviceInfo;

using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.ViewModels;

using Xamarin.Essentials;

using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Utilities;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite;
using System.Threading.Tasks;
using System.Collections.Generic;
using Environment = System.Environment;
using Android.Media;
using System.Linq;
using Plugin.CurrentActivity;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Microsoft.AppCenter.Crashes;

namespace Belvabex.ToolboxTouch.Droid.App.Services
{
    public partial class AndroidPlatformService : IPlatformService
    {
        /// <summary>
        /// Used only by ComposeEmail; the other methods resolve the activity themselves.
        /// </summary>
        readonly IMvxAndroidCurrentTopActivity topActivity;
        /// <summary>
        /// Empty means the id has not been read yet, so a failed read is tried again on the next
        /// call.
        /// </summary>
        private static string _androidId = string.Empty;

        /// <summary>
        /// Taken from Plugin.CurrentActivity and used only to send the media scan broadcast after a
        /// photo export.
        /// </summary>
        Context CurrentContext => CrossCurrentActivity.Current.Activity;

        public AndroidPlatformService(IMvxAndroidCurrentTopActivity topActivity)
        {
            this.topActivity = topActivity;
        }

        // IPlatformService
        /// <summary>
        /// Opens the mail apps on a message to the address, as the main screen's OpenEmail does: an
        /// ACTION_SENDTO intent with a mailto: URI carrying the subject and body, in a chooser.
        /// </summary>
        public Task ComposeEmail(string recipientEmail, string messageBody)
        {
            // Uri.Encode escapes the subject and body, so a body of "a b&c" is sent as
            // "a%20b%26c". The recipient is inserted as given.
            var uriText = "mailto:" + recipientEmail + "?" +
                            "subject=" + Uri.Encode("Belvabex Support") +
                            "&body=" + Uri.Encode(messageBody);
            var emailIntent = new Intent(Intent.ActionSendto);
            emailIntent.SetData(Uri.Parse(uriText));
            topActivity.Activity.StartActivity(Intent.CreateChooser(emailIntent, "Send mail"));
            return Task.CompletedTask;
        }

        public string GetDeviceFamily()
        {
            // Joins five fields with pipes, in this order: platform, model, OS version string, OS
            // version number and the app version from GetVersionNumber.
            var result = $"{CrossDeviceInfo.Current.Platform.ToString()}|{CrossDeviceInfo.Current.Model.ToString()}|{CrossDeviceInfo.Current.Version.ToString()}|{CrossDeviceInfo.Current.VersionNumber.ToString()}|{GetVersionNumber()}";

            return result;
        }

        public string GetVersionNumber()
        {
            return AppInfo.VersionString;
        }

        public string GetBuildNumber()
        {
            return AppInfo.BuildString;
        }

        /// <summary>
        /// Only full Internet access counts, so constrained, local-only or unknown access all give
        /// false.
        /// </summary>
        public Task<bool> IsConnectedToNetwork() => Task.FromResult(Connectivity.NetworkAccess == NetworkAccess.Internet);

        public async Task PlaySound(string fileName, int repeat)
        {
            int fileResource = -1;

            // Only the six listed file names map to raw resources. Any other name returns at once
            // and plays nothing.
            switch (fileName)
            {
                case "rtd.wav":
                    fileResource = Resource.Raw.rtd;
                    break;

                case "pressure.wav":
                    fileResource = Resource.Raw.pressure;
                    break;

                case "bluetooth-disconnect.wav":
                    fileResource = Resource.Raw.bluetooth_disconnect;
                    break;

                case "bluetooth-bad.wav":
                    fileResource = Resource.Raw.bluetooth_bad;
                    break;

                case "bluetooth-good.wav":
                    fileResource = Resource.Raw.bluetooth_good;
                    break;

                case "bluetooth-next-axle.wav":
                    fileResource = Resource.Raw.bluetooth_next_axle;
                    break;
                default:
                    return;
            }

            // MediaPlayer.Create gives null when the resource cannot be prepared; in that case
            // nothing plays.
            var mediaPlayer = MediaPlayer.Create(Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>().ApplicationContext, fileResource);

            if (mediaPlayer != null)
            {
                // Each pass calls Start and then waits one second, whatever the clip's length. For
                // example, repeat 3 takes about three seconds before release, and repeat 0 or less
                // plays nothing.
                for (int i = 0; i < repeat; i++)
                {
                    mediaPlayer.Start();
                    await Task.Delay(1000);
                }
            }

            // Runs after playback; nothing is released when Create returned null.
            mediaPlayer?.Release();
        }

        public async Task<bool> UpdateLocalDatabase()
        {
            try
            {
                var globals = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
                Activity activity = globals.Activity;

                var downloadFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                DataBaseHelperClass.GetInstance().DatabaseFilePath = Android.OS.Environment.GetExternalStoragePublicDirectory(downloadFolder).Path;

                // The bundled asset is chosen by environment, so "PROD" reads data-PROD.sqlite3
                // from the app assets.
                string newDBFilePath = System.IO.Path.Combine(downloadFolder, "newdata.sqlite3");
                string sourcePath = "data-" + ApplicationContext.Environment + ".sqlite3";
                DataBaseHelperClass.GetInstance().DatabasePath = newDBFilePath;
                // close existing database connection
                await DataBaseHelperClass.ResetLocalDatabaseConnection();
                // delete existing database
                if (System.IO.File.Exists(newDBFilePath))
                {
                    // The -wal and -shm files are SQLite's write-ahead log and shared-memory
                    // files. Deleting them with the main file stops old journal data from being
                    // applied to the fresh copy.
                    System.IO.File.Delete(newDBFilePath);
                    System.IO.File.Delete(newDBFilePath + "-wal");
                    System.IO.File.Delete(newDBFilePath + "-shm");
                }

                // A missing asset throws here; the catch reports it and the method returns false.
                using (Stream source = activity.Assets.Open(sourcePath))
                {
                    // copy the new database to the new path, overriding the original
                    if (!System.IO.File.Exists(newDBFilePath))
                    {
                        using (var dest = System.IO.File.Create(newDBFilePath))
                        {
                            source.CopyTo(dest);
                        }
                    }
                }

                // Reset again so the next connection opens the newly copied file rather than a
                // handle from before the copy.
                await DataBaseHelperClass.ResetLocalDatabaseConnection();

                return true;
            }
            catch (Exception ex)
            {
                // Every failure in the refresh is reported to App Center Crashes and turned into a
                // false result.
                Crashes.TrackError(ex);
                return false;
            }
        }

        async public Task OpenAppStore()
        {
            try
            {
                // In PROD the store app is tried first through a market: URI, with the web store
                // page as the fallback. Other environments open a distribution page in the
                // browser.
                if (ApplicationContext.Environment.Equals("PROD"))
                {
                    var packageName = AppInfo.PackageName;
                    var uri = $"market://details?id={packageName}";
                    var canOpenPlayStore = await Launcher.CanOpenAsync(uri);

                    if (canOpenPlayStore)
                    {
                        await Launcher.OpenAsync(uri);
                        return;
                    }

                    string marketUrl = "https://play.google.com/store/apps/details?id=" + packageName;
                    await Browser.OpenAsync(marketUrl, BrowserLaunchMode.SystemPreferred);
                }
                else
                {
                    var url = "https://install.appcenter.ms/orgs/ToolboxTouch/apps/ToolboxTouch-Android/releases/?source=email";
                    await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
                }
            }
            catch (Exception ex)
            {
                // An unexpected error occured. No browser may be installed on the device.
            }
        }

        /// <summary>
        /// Writes the image only when no file of that name exists yet, so saving the same name
        /// twice keeps the first content. A blank name does nothing, and I/O errors are swallowed.
        /// </summary>
        public async Task SaveVehicleLayoutPhoto(byte[] imageData, string fileName)
        {
            var filePath = string.Empty;

            if (!string.IsNullOrWhiteSpace(fileName))
            {
                var directoryName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "images/vehiclelayout");

                try
                {
                    if (!Directory.Exists(directoryName))
                    {
                        Directory.CreateDirectory(directoryName);
                    }

                    var fileInDirectory = System.IO.Path.Combine(directoryName, fileName);

                    if (!System.IO.File.Exists(fileInDirectory))
                    {
                        using (FileStream fileStream = System.IO.File.Create(fileInDirectory))
                        {
                            await fileStream.WriteAsync(imageData, 0, imageData.Length);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Returns the full path when the file exists and an empty string otherwise. It creates the
        /// folder as a side effect and never awaits anything.
        /// </summary>
        public async Task<string> GetVehicleLayoutPhoto(string fileName)
        {
            var filePath = string.Empty;

            if (!string.IsNullOrWhiteSpace(fileName))
            {
                var directoryName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "images/vehiclelayout");

                try
                {
                    if (!Directory.Exists(directoryName))
                    {
                        Directory.CreateDirectory(directoryName);
                    }

                    var fileExists = System.IO.Path.Combine(directoryName, fileName);
                    if (System.IO.File.Exists(fileExists))
                    {
                        filePath = fileExists;
                    }
                }
                catch (Exception ex)
                {
                    // display image fail
                }

            }

            return filePath;
        }

        /// <summary>
        /// Returns bare file names, which match the fileName arguments of the two methods above. A
        /// missing folder throws inside the try, so the result is an empty list.
        /// </summary>
        public async Task<List<string>> GetFilesFromVehicleLayoutsFolder()
        {
            var directoryName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "images/vehiclelayout");

            var results = new List<string>();

            try
            {
                DirectoryInfo mdir = new DirectoryInfo(directoryName);
                FileInfo[] mdirFile = mdir.GetFiles();
                foreach (var file in mdirFile)
                {
                    results.Add(file.Name);
                }
            }
            catch (Exception ex)
            {
                // display image fail
            }

            return results;
        }

        public string GetDeviceId()
        {
            if (string.IsNullOrEmpty(_androidId))
            {
                try
                {
                    var m_globals = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
                    Activity activity = m_globals.Activity;
                    // ANDROID_ID is read once per process. If no activity is available, the
                    // exception is swallowed and an empty string is returned.
                    _androidId = Android.Provider.Settings.Secure.GetString(activity.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
                }
                catch
                {
                }
            }
            return _androidId;
        }

        public void Vibrate()
        {
            try
            {
                // Use default vibration length
                Vibration.Vibrate();
            }
            catch (FeatureNotSupportedException ex)
            {
                // Feature not supported on device
            }
            catch (Exception ex)
            {
                // Other error has occurred.
            }
        }

        public void CopyVehicleLayoutImages()
        {
            var globals = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            Activity activity = globals.Activity;
            // Passes the current top activity to the helper, which copies the vehicle layout
            // images.
            VehicleLayoutImageCopyHelper.CopyVehicleLayoutImages(activity);
        }

        public void OpenPlatformSettingsPageForApp()
        {
            Android.App.Application.Context.StartActivity(AppSettingsIntent());

        }

        Intent AppSettingsIntent()
        {
            var uri = Android.Net.Uri.FromParts("package", Android.App.Application.Context.PackageName, null);

            var intent = new Intent();

            intent.SetAction(Android.Provider.Settings.ActionApplicationDetailsSettings);
            // NewTask is needed because the activity is started from the application context
            // rather than from an activity.
            intent.AddFlags(ActivityFlags.NewTask);
            intent.SetData(uri);
            return intent;
        }

        async public Task SaveInspectionsPhotoToPhotoAlbam(string sourceFile, Module module, string fileName)
        {
            if (string.IsNullOrEmpty(sourceFile) || string.IsNullOrEmpty(fileName))
                return;

            try
            {
                // Holds the extension with its dot, for example ".jpg". The name combines module,
                // fileName and this extension.
                string m_NewFileName = System.IO.Path.GetExtension(sourceFile);
                using (FileStream inputStream = System.IO.File.Open(sourceFile, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    if (inputStream == null)
                    {
                        return;
                    }

                    String DCIM = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath;
                    Java.IO.File file = new Java.IO.File(DCIM);
                    if (!file.Exists()) file.Mkdirs();
                    // With sourceFile "a.jpg" and fileName "123", the file is named "<module in
                    // lower case>_123.jpg" in the public Pictures folder.
                    string filename = $"{module.ToString().ToLower()}_{fileName}{m_NewFileName}";
                    Java.IO.File file1 = new Java.IO.File(file.AbsolutePath, filename);
                    // An earlier export with the same name is deleted first, so the new copy
                    // replaces it.
                    if (file1.Exists()) file1.Delete();
                    file1.CreateNewFile();
                    FileOutputStream fileOutputStream = new FileOutputStream(file1);

                    if (fileOutputStream != null)
                    {
                        fileOutputStream.Write(inputStream.ReadAllBytes());
                        fileOutputStream.Flush();
                        fileOutputStream.Close();
                    }

                    // The media scan broadcast makes the gallery list the new file without waiting
                    // for a rescan.
                    Intent UpdateGalleryIntent = new Intent(Intent.ActionMediaScannerScanFile);
                    UpdateGalleryIntent.SetData(Android.Net.Uri.FromFile(file1));
                    CurrentContext.SendBroadcast(UpdateGalleryIntent);
                }
            }
            catch (Exception)
            {
            }
        }

        public async Task OpenBrowserLink(string url)
        {
            try
            {
                await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception)
            {
            }
        }

        public CultureInfo GetDeviceCulture()
        {
            // The first locale in the device's preference list decides the result.
            Java.Util.Locale locale = Android.Content.Res.Resources.System.Configuration.Locales.Get(0);
            try
            {
                try
                {
                    // Three tries in turn. For "en_US" the first gives "en-US". For "zh_CN_#Hans",
                    // "zh-CN-#Hans" fails, then the last segment "#Hans" fails and reaches the
                    // outer catch, which uses the language "zh".
                    return CultureInfo.GetCultureInfo(locale.ToString().Replace('_', '-'));
                }
                catch (CultureNotFoundException)
                {
                    return CultureInfo.GetCultureInfo(locale.ToString().Split('_', StringSplitOptions.None).Last());
                }
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.GetCultureInfo(locale.Language);
            }
        }
    }
}
