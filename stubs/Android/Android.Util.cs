// Stand-in for Android.Util (Android SDK): display metrics of a plain phone-sized screen (the host may
// change them), dimension conversion, sizes, and Log writing to standard error.
using System;

namespace Android.Util
{
    public interface IAttributeSet { }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1080;

        public int HeightPixels { get; set; } = 1920;

        public float Density { get; set; } = 2.625f;

        public float ScaledDensity { get; set; } = 2.625f;
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                // Points use density times 160 here, whereas Android multiplies the value by the
                // screen's xdpi and divides by 72.
                case ComplexUnitType.Pt: return value * metrics.Density * 160f / 72f;
                default: return value;
            }
        }
    }

    public class Size : Java.Lang.Object
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }

    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Info(string tag, string msg) => Write("I", tag, msg);

        public static int Warn(string tag, string msg) => Write("W", tag, msg);

        public static int Error(string tag, string msg) => Write("E", tag, msg);

        private static int Write(string level, string tag, string msg)
        {
            Console.Error.WriteLine($"{level}/{tag}: {msg}");
            // Always returns 0, whereas Android's Log methods return the number of bytes written.
            return 0;
        }
    }
}
