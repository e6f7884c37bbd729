// Stand-in for Android.Graphics and Android.Graphics.Drawables (Android SDK). Colors are real ARGB
// values (Color.ParseColor parses "#RRGGBB" and "#AARRGGBB"); bitmaps only keep their size, drawing on
// a Canvas draws nothing, and drawables keep what is set on them.
using System;
using System.Globalization;
using Android.Content;
using Android.Content.Res;

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        private int argb;

        public Color(int argb) { this.argb = argb; }

        public Color(int r, int g, int b) : this(255, r, g, b) { }

        public Color(int a, int r, int g, int b)
        {
            argb = ((a & 0xFF) << 24) | ((r & 0xFF) << 16) | ((g & 0xFF) << 8) | (b & 0xFF);
        }

        public byte A
        {
            get => (byte)((argb >> 24) & 0xFF);
            set => argb = (argb & 0x00FFFFFF) | (value << 24);
        }

        public byte R
        {
            get => (byte)((argb >> 16) & 0xFF);
            set => argb = (int)((argb & 0xFF00FFFF) | (uint)(value << 16));
        }

        public byte G
        {
            get => (byte)((argb >> 8) & 0xFF);
            set => argb = (int)((argb & 0xFFFF00FF) | (uint)(value << 8));
        }

        public byte B
        {
            get => (byte)(argb & 0xFF);
            set => argb = (int)((argb & 0xFFFFFF00) | value);
        }

        public int ToArgb() => argb;

        public static Color ParseColor(string colorString)
        {
            // Unlike Android, which also accepts color names such as "red" or "gray", any string
            // that does not start with '#' throws here.
            if (string.IsNullOrEmpty(colorString) || colorString[0] != '#')
                throw new ArgumentException("Unknown color", nameof(colorString));
            var hex = colorString.Substring(1);
            // Text after '#' that is not hex throws a FormatException here, which is not an
            // ArgumentException; in Android that error is an IllegalArgumentException.
            var value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (hex.Length == 6)
                value |= 0xFF000000;
            else if (hex.Length != 8)
                throw new ArgumentException("Unknown color", nameof(colorString));
            return new Color(unchecked((int)value));
        }

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(alpha, red, green, blue);

        public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue);

        public static implicit operator int(Color color) => color.argb;

        public static bool operator ==(Color left, Color right) => left.argb == right.argb;

        public static bool operator !=(Color left, Color right) => left.argb != right.argb;

        public bool Equals(Color other) => argb == other.argb;

        public override bool Equals(object obj) => obj is Color other && Equals(other);

        public override int GetHashCode() => argb;

        public override string ToString() => "#" + ((uint)argb).ToString("X8", CultureInfo.InvariantCulture);

        public static Color Transparent => new Color(0);
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Gray => new Color(unchecked((int)0xFF888888));
        public static Color LightGray => new Color(unchecked((int)0xFFCCCCCC));
        public static Color DarkGray => new Color(unchecked((int)0xFF444444));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Green => new Color(unchecked((int)0xFF00FF00));
        public static Color Blue => new Color(unchecked((int)0xFF0000FF));
        public static Color Yellow => new Color(unchecked((int)0xFFFFFF00));
        public static Color Orange => new Color(unchecked((int)0xFFFFA500));
    }

    public class PorterDuff : Java.Lang.Object
    {
        public sealed class Mode : Java.Lang.Object
        {
            private readonly string name;

            private Mode(string name) { this.name = name; }

            public static Mode SrcIn { get; } = new Mode(nameof(SrcIn));
            public static Mode SrcAtop { get; } = new Mode(nameof(SrcAtop));
            public static Mode Multiply { get; } = new Mode(nameof(Multiply));
            public static Mode Src { get; } = new Mode(nameof(Src));

            public override string ToString() => name;
        }
    }

    public class ColorFilter : Java.Lang.Object { }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
        {
            Color = color;
            Mode = mode;
        }

        public Color Color { get; }

        public PorterDuff.Mode Mode { get; }
    }

    public class Bitmap : Java.Lang.Object
    {
        private Bitmap(int width, int height, Config config)
        {
            Width = width;
            Height = height;
            BitmapConfig = config;
        }

        public int Width { get; }

        public int Height { get; }

        public Config BitmapConfig { get; }

        public bool IsRecycled { get; private set; }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, config);

        public static Bitmap CreateBitmap(Bitmap source) => new Bitmap(source.Width, source.Height, source.BitmapConfig);

        /// <summary>The part (x, y, width, height) of the source, turned by the matrix.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            // For turns that are not a multiple of 90 degrees, Android enlarges the result to hold
            // the turned rectangle; here width and height are kept, and they are swapped only for
            // 90 or 270.
            var turned = m != null && Math.Abs(m.Rotation % 180) == 90;
            return new Bitmap(turned ? height : width, turned ? width : height, source?.BitmapConfig ?? Config.Argb8888);
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
            new Bitmap(dstWidth, dstHeight, src?.BitmapConfig ?? Config.Argb8888);

        internal static Bitmap FromSize(int width, int height) => new Bitmap(width, height, Config.Argb8888);

        public void Recycle() => IsRecycled = true;

        public sealed class Config : Java.Lang.Object
        {
            private readonly string name;

            private Config(string name) { this.name = name; }

            public static Config Argb8888 { get; } = new Config(nameof(Argb8888));
            public static Config Rgb565 { get; } = new Config(nameof(Rgb565));
            public static Config Argb4444 { get; } = new Config(nameof(Argb4444));

            public override string ToString() => name;
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Reads the file's size when it is a PNG or JPEG; null when the file is missing.</summary>
        public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);

        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            if (string.IsNullOrEmpty(pathName) || !System.IO.File.Exists(pathName))
                return null;
            // A file that is neither PNG nor JPEG gives a 0 by 0 bitmap and out sizes of 0 here,
            // where Android returns null and sets the out sizes to -1.
            var (width, height) = ImageSize.Read(pathName);
            if (opts != null)
            {
                opts.OutWidth = width;
                opts.OutHeight = height;
                if (opts.InJustDecodeBounds)
                    return null;
                // Android rounds InSampleSize down to a power of two; here the size is divided by
                // the exact value, so 3 turns 300 into 100 rather than 150.
                if (opts.InSampleSize > 1)
                {
                    width /= opts.InSampleSize;
                    height /= opts.InSampleSize;
                }
            }
            return Bitmap.FromSize(width, height);
        }

        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }

            public int InSampleSize { get; set; }

            public int OutWidth { get; set; }

            public int OutHeight { get; set; }
        }
    }

    internal static class ImageSize
    {
        public static (int Width, int Height) Read(string path)
        {
            try
            {
                var bytes = System.IO.File.ReadAllBytes(path);
                if (bytes.Length > 24 && bytes[0] == 0x89 && bytes[1] == 0x50)
                    return (ReadBigEndian(bytes, 16), ReadBigEndian(bytes, 20));
                for (var i = 2; i + 9 < bytes.Length && bytes[0] == 0xFF && bytes[1] == 0xD8;)
                {
                    if (bytes[i] != 0xFF) break;
                    var marker = bytes[i + 1];
                    var length = (bytes[i + 2] << 8) | bytes[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3)
                        return ((bytes[i + 7] << 8) | bytes[i + 8], (bytes[i + 5] << 8) | bytes[i + 6]);
                    i += 2 + length;
                }
            }
            catch (System.IO.IOException)
            {
            }
            return (0, 0);
        }

        private static int ReadBigEndian(byte[] b, int o) => (b[o] << 24) | (b[o + 1] << 16) | (b[o + 2] << 8) | b[o + 3];
    }

    /// <summary>Keeps the rotation applied to it.</summary>
    public class Matrix : Java.Lang.Object
    {
        public float Rotation { get; private set; }

        public bool PostRotate(float degrees)
        {
            Rotation = (Rotation + degrees) % 360;
            return true;
        }
    }

    public class Canvas : Java.Lang.Object
    {
        public Canvas() { }

        public Canvas(Bitmap bitmap) { Bitmap = bitmap; }

        public Bitmap Bitmap { get; }

        public int Width => Bitmap?.Width ?? 0;

        public int Height => Bitmap?.Height ?? 0;

        /// <summary>
        /// The draw calls have empty bodies: unlike Android, nothing reaches the bitmap, whose
        /// pixels this stub does not keep.
        /// </summary>
        public void DrawRect(RectF rect, Paint paint) { }

        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) { }

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) { }

        public void DrawCircle(float cx, float cy, float radius, Paint paint) { }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) { }

        public void DrawText(string text, float x, float y, Paint paint) { }

        public void DrawColor(Color color) { }

        public void DrawARGB(int a, int r, int g, int b) { }

        public void DrawRect(float left, float top, float right, float bottom, Paint paint) { }

        private int saveCount;

        public int Save() => ++saveCount;

        public void Restore()
        {
            // Android throws an IllegalStateException when restore is called more often than save;
            // here the extra call is ignored.
            if (saveCount > 0) saveCount--;
        }

        public void Rotate(float degrees, float px, float py) { }
    }

    public class Paint : Java.Lang.Object
    {
        public Paint() { }

        public Paint(PaintFlags flags) { Flags = flags; }

        public PaintFlags Flags { get; set; }

        public Color Color { get; set; }

        public float StrokeWidth { get; set; }

        public bool AntiAlias { get; set; }

        public float TextSize { get; set; }

        public Typeface Typeface { get; set; }

        public ColorFilter ColorFilter { get; set; }

        public void SetStyle(Style style) => CurrentStyle = style;

        public PorterDuffXfermode Xfermode { get; private set; }

        public PorterDuffXfermode SetXfermode(PorterDuffXfermode xfermode)
        {
            Xfermode = xfermode;
            return xfermode;
        }

        public Style CurrentStyle { get; private set; }

        public sealed class Style : Java.Lang.Object
        {
            private readonly string name;

            private Style(string name) { this.name = name; }

            public static Style Fill { get; } = new Style(nameof(Fill));
            public static Style Stroke { get; } = new Style(nameof(Stroke));
            public static Style FillAndStroke { get; } = new Style(nameof(FillAndStroke));

            public override string ToString() => name;
        }
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        UnderlineText = 8,
        FakeBoldText = 32,
    }

    public class PorterDuffXfermode : Java.Lang.Object
    {
        public PorterDuffXfermode(PorterDuff.Mode mode) { Mode = mode; }

        public PorterDuff.Mode Mode { get; }
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3,
    }

    public class Typeface : Java.Lang.Object
    {
        private Typeface(string family, TypefaceStyle style)
        {
            Family = family;
            Style = style;
        }

        public string Family { get; }

        public TypefaceStyle Style { get; }

        public bool IsBold => (Style & TypefaceStyle.Bold) != 0;

        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName, style);

        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.Family, style);

    }

    public class Rect : Java.Lang.Object
    {
        public Rect() { }

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;
    }

    public class RectF : Java.Lang.Object
    {
        public RectF() { }

        public RectF(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom) { }

        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }

        public float Width() => Right - Left;

        public float Height() => Bottom - Top;
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public ColorFilter ColorFilter { get; private set; }

        public virtual int Alpha { get; set; } = 255;

        public Rect Bounds { get; private set; } = new Rect();

        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        public virtual void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;

        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);

        public ColorStateList TintList { get; private set; }

        public void SetTint(int tintColor) => TintList = ColorStateList.ValueOf(new Color(tintColor));

        public void SetTintList(ColorStateList tint) => TintList = tint;

        public virtual void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);

        public abstract void Draw(Canvas canvas);

        public abstract int Opacity { get; }

        public virtual Drawable Mutate() => this;

        public void InvalidateSelf() { }

        public virtual void SetAlpha(int alpha) => Alpha = alpha;
    }

    public class ColorDrawable : Drawable
    {
        public override void Draw(Canvas canvas) { }

        public override int Opacity => Color.A == 255 ? -1 : Color.A == 0 ? -2 : -3;

        public ColorDrawable() { }

        public ColorDrawable(Color color) { Color = color; }

        public Color Color { get; set; }
    }

    public class GradientDrawable : Drawable
    {
        public override void Draw(Canvas canvas) { }

        /// <summary>
        /// Android works the opacity out from the colors and alpha; this stub always reports
        /// translucent (-3).
        /// </summary>
        public override int Opacity => -3;

        public Color Color { get; private set; }

        public ColorStateList ColorList { get; private set; }

        public float CornerRadius { get; private set; }

        public float[] CornerRadii { get; private set; }

        public int StrokeWidth { get; private set; }

        public Color StrokeColor { get; private set; }

        public ShapeType Shape { get; private set; }

        public void SetColor(int argb) => Color = new Color(argb);

        public void SetColor(ColorStateList colors) => ColorList = colors;

        public void SetCornerRadius(float radius) => CornerRadius = radius;

        public void SetCornerRadii(float[] radii) => CornerRadii = radii;

        public void SetStroke(int width, Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }

        public void SetShape(ShapeType shape) => Shape = shape;
    }

    public enum ShapeType
    {
        Rectangle = 0,
        Oval = 1,
        Line = 2,
        Ring = 3,
    }

    /// <summary>A drawable resource: keeps its id.</summary>
    public class ResourceDrawable : Drawable
    {
        public ResourceDrawable(int resourceId) { ResourceId = resourceId; }

        public int ResourceId { get; }

        public override void Draw(Canvas canvas) { }

        public override int Opacity => -3;
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap) { Bitmap = bitmap; }

        public override void Draw(Canvas canvas) { }

        /// <summary>
        /// Android reports opaque for a bitmap without alpha drawn at full alpha; this stub always
        /// reports translucent (-3).
        /// </summary>
        public override int Opacity => -3;

        public Bitmap Bitmap { get; }
    }
}
