// Stand-ins for small Android libraries: Refractored.Controls' CircleImageView (an image view that
// keeps its border settings), Plugin.CurrentActivity (the activity in front, from the stand-in
// device's activity stack unless set), Plugin.DeviceInfo (plain facts about the stand-in device) and
// the media plugin's namespace (nothing in it is used: the stand-in device takes no photos).
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;

namespace Refractored.Controls
{
    public class CircleImageView : Android.Widget.ImageView
    {
        public CircleImageView(Context context) : base(context) { }

        public CircleImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Color BorderColor { get; set; }

        public int BorderWidth { get; set; }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }

        Context AppContext { get; }
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        private sealed class CurrentActivityImplementation : ICurrentActivity
        {
            private Activity activity;

            /// <summary>The activity set last, while it is alive; else the top of the activity stack.</summary>
            public Activity Activity
            {
                get => activity != null && !activity.IsDestroyed ? activity : ActivityThread.TopActivity;
                set => activity = value;
            }

            public Context AppContext => Application.Context;
        }
    }
}

namespace Plugin.DeviceInfo
{
    public interface IDeviceInfo
    {
        Abstractions.Platform Platform { get; }

        string Model { get; }

        string Version { get; }

        Version VersionNumber { get; }
    }

    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new DeviceInfoImplementation();

        private sealed class DeviceInfoImplementation : IDeviceInfo
        {
            public Abstractions.Platform Platform => Abstractions.Platform.Android;

            public string Model => Android.OS.Build.Model;

            public string Version => Android.OS.Build.VERSION.Release;

            public Version VersionNumber => System.Version.TryParse(Version, out var v) ? v
                : int.TryParse(Version, out var major) ? new Version(major, 0) : new Version(0, 0);
        }
    }
}

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform
    {
        Android,
        iOS,
        WindowsPhone,
        Windows,
        WindowsTablet,
        SurfaceHub,
        Xbox,
        IoT,
        Unknown,
    }
}

namespace Plugin.Media.Abstractions
{
    internal static class Placeholder { }
}
