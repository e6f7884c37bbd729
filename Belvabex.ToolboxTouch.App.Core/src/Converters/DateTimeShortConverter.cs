/*
 * Formats a boxed DateTime with the short date pattern of the user's language from
 * DownloadedDataHelper, and ConvertBack reverses the conversion.
 */
using System;
using System.Globalization;
using Belvabex.Common.App.Core;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class DateTimeShortConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime dateTime = (DateTime) value;
            // The binding's culture argument is replaced here. value must be a non-null DateTime,
            // or the cast throws.
            culture = new CultureInfo(DownloadedDataHelper.GetInstance().UserInfo.LanguageCode);
            return dateTime.ToString(culture.DateTimeFormat.ShortDatePattern);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parses with the user culture, as used by Convert.
            culture = new CultureInfo(DownloadedDataHelper.GetInstance().UserInfo.LanguageCode);
            return DateTime.Parse(value.ToString(), culture);
        }
    }
}
