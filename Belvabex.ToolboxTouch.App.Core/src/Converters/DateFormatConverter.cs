/*
 * Formats a date in the medium localized style, resolving ILocalizedDateFormatter from
 * DependencyManager on each conversion. The culture passed by the binding is not used.
 */
using System;
using System.Globalization;
using Belvabex.Common.App.Core;
using Belvabex.ToolboxTouch.App.Core.Helper.LocalizedDateFormats;
using Belvabex.Common.App.Core.Utilities;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class DateFormatConverter : MvxValueConverter<DateTime, string>
    {
        protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            ILocalizedDateFormatter dateFormatter = DependencyManager.Resolve<ILocalizedDateFormatter>();
            return dateFormatter.GetMediumFormattedDate(value);
        }
    }
}
