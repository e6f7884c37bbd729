// Stand-in for MvvmCross's visibility support (MvvmCross.UI.MvxVisibility and the Visibility plugin,
// MvvmCross.Plugin.Visibility): converters giving a platform-neutral visibility, turned into the
// platform's value by an IMvxNativeVisibility registered in IoC (the MvxVisibility itself when none is).
using System;
using System.Collections;
using System.Globalization;
using MvvmCross.Converters;
using MvvmCross.UI;

namespace MvvmCross.UI
{
    public enum MvxVisibility
    {
        Visible,
        Hidden,
        Collapsed
    }

    public interface IMvxNativeVisibility
    {
        object ToNative(MvxVisibility visibility);
    }
}

namespace MvvmCross.Plugin.Visibility
{
    public abstract class MvxBaseVisibilityValueConverter<T> : MvxValueConverter<T>
    {
        protected override object Convert(T value, Type targetType, object parameter, CultureInfo culture)
            => ToNative(Convert(value, parameter, culture));

        protected abstract MvxVisibility Convert(T value, object parameter, CultureInfo culture);

        protected static object ToNative(MvxVisibility visibility)
        {
            var provider = Mvx.IoCProvider;
            if (provider != null && provider.TryResolve<IMvxNativeVisibility>(out var native))
                return native.ToNative(visibility);
            return visibility;
        }
    }

    public abstract class MvxBaseVisibilityValueConverter : MvxBaseVisibilityValueConverter<object>
    {
        /// <summary>
        /// False, null, zero, an empty string or an empty collection count as false. A parameter of
        /// true / "true" inverts the result.
        /// </summary>
        protected static bool IsATrueValue(object value, object parameter)
        {
            bool result;
            switch (value)
            {
                case null: result = false; break;
                case bool b: result = b; break;
                case int i: result = i != 0; break;
                case long l: result = l != 0; break;
                case double d: result = d != 0; break;
                case float f: result = f != 0; break;
                case decimal m: result = m != 0; break;
                case string s: result = !string.IsNullOrWhiteSpace(s); break;
                case ICollection c: result = c.Count > 0; break;
                default: result = true; break;
            }
            if (parameter is bool invert && invert || parameter is string p && bool.TryParse(p, out var invertText) && invertText)
                result = !result;
            return result;
        }
    }

    /// <summary>Visible for a true value, Collapsed otherwise.</summary>
    public class MvxVisibilityValueConverter : MvxBaseVisibilityValueConverter
    {
        protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture)
            => IsATrueValue(value, parameter) ? MvxVisibility.Visible : MvxVisibility.Collapsed;
    }

    /// <summary>Collapsed for a true value, Visible otherwise.</summary>
    public class MvxInvertedVisibilityValueConverter : MvxBaseVisibilityValueConverter
    {
        protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture)
            => IsATrueValue(value, parameter) ? MvxVisibility.Collapsed : MvxVisibility.Visible;
    }
}
