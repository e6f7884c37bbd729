/*
 * Works like the medium date converter but for nullable dates: a missing value shows as "--", and
 * otherwise ILocalizedDateFormatter, resolved per call, formats it.
 */
using System;
using System.Globalization;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.App.Core.Helper.LocalizedDateFormats;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class DateFormatWithNullConverter : MvxValueConverter<DateTime?, string>
    {
        protected override string Convert(DateTime? value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only null maps to "--"; DateTime.MinValue is still passed to the formatter.
            if (!value.HasValue)
            {
                return "--";
            }
            else
            {
                ILocalizedDateFormatter dateFormatter = DependencyManager.Resolve<ILocalizedDateFormatter>();
                return dateFormatter.GetMediumFormattedDate((DateTime)value);
            }
        }
    }
}
