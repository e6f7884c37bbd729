// Stands in for Xamarin.Essentials on a device: the screen of a plain phone held upright.
namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1080, 1920, DisplayOrientation.Portrait);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, DisplayOrientation orientation)
        {
            Width = width;
            Height = height;
            Orientation = orientation;
        }

        // In pixels, as a device reports them.
        public double Width { get; }

        public double Height { get; }

        public DisplayOrientation Orientation { get; }
    }

    public enum DisplayOrientation
    {
        Portrait,
        Landscape
    }
}
