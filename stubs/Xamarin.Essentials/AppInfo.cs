// Stands in for Xamarin.Essentials on a device: the app's package information.
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        // A device reports the version of the app package that asks; here that is the assembly of
        // the app code calling in (Major.Minor, as a version name reads).
        public static string VersionString
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return AppVersion(Assembly.GetCallingAssembly()).ToString(2); }
        }

        public static string BuildString
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return AppVersion(Assembly.GetCallingAssembly()).Build.ToString(); }
        }

        public static string PackageName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Assembly.GetCallingAssembly().GetName().Name; }
        }

        static System.Version AppVersion(Assembly app)
        {
            var version = app.GetName().Version ?? new System.Version(1, 0, 0, 0);
            return new System.Version(version.Major, version.Minor, System.Math.Max(version.Build, 0));
        }
    }
}
