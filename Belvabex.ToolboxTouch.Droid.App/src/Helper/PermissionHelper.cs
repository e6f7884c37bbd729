/*
 * Checks and requests Android's fine and coarse location permissions. Location counts as granted
 * only when both permissions are held, and the request asks for both together.
 */
using Android;
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using AndroidX.Core.Content;

namespace Belvabex.ToolboxTouch.Droid.App.Helper
{
    public static class PermissionHelper
    {
        /// <summary>
        /// Request code passed back to the activity's permission result callback, where it
        /// identifies this request among any others the activity makes.
        /// </summary>
        public const int PERMISSION_REQUEST_LOCATION = 3000;

        public static bool IsLocationPermissionGranted(this Context context)
        {
            return ((ContextCompat.CheckSelfPermission(context, Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted) &&
                   (ContextCompat.CheckSelfPermission(context, Manifest.Permission.AccessCoarseLocation) == Android.Content.PM.Permission.Granted));
        }

        public static void RequestLocationPermission(this Activity activity)
        {
            if ((ContextCompat.CheckSelfPermission(activity, Manifest.Permission.AccessFineLocation) != Android.Content.PM.Permission.Granted) ||
                (ContextCompat.CheckSelfPermission(activity, Manifest.Permission.AccessCoarseLocation) != Android.Content.PM.Permission.Granted))
            {
                // Activity.RequestPermissions is available from API 23. The user's answer arrives
                // later in OnRequestPermissionsResult, so this method returns before the user
                // responds.
                activity.RequestPermissions(new string[] { Manifest.Permission.AccessCoarseLocation, Manifest.Permission.AccessFineLocation }, PERMISSION_REQUEST_LOCATION);
            }
        }
    }
}
