// Stand-in for MvvmCross's value converters (MvvmCross.Converters): the base types the app's
// converters derive from; bindings call Convert/ConvertBack.
using System;
using System.Globalization;

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public static class MvxBindingConstant
    {
        /// <summary>Returned by a converter that gives no value.</summary>
        public static readonly object UnsetValue = new object();
        /// <summary>Returned by a converter that asks the binding to leave the target unchanged.</summary>
        public static readonly object DoNothing = new object();
    }

    public abstract class MvxValueConverter : IMvxValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => MvxBindingConstant.UnsetValue;

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => MvxBindingConstant.UnsetValue;
    }

    /// <summary>Typed converter: a value that is not a TFrom (or TTo back) gives UnsetValue.</summary>
    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!IsAssignable<TFrom>(value))
                return MvxBindingConstant.UnsetValue;
            return Convert((TFrom)value, targetType, parameter, culture);
        }

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!IsAssignable<TTo>(value))
                return MvxBindingConstant.UnsetValue;
            return ConvertBack((TTo)value, targetType, parameter, culture);
        }

        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();

        private static bool IsAssignable<T>(object value)
        {
            if (value is T)
                return true;
            // null fits a reference type or a Nullable<>.
            return value == null && (!typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null);
        }
    }

    public abstract class MvxValueConverter<TFrom> : MvxValueConverter<TFrom, object>
    {
    }
}
