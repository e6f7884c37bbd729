/*
 * Shows the localized "Today" text for dates on the current day and the medium localized date
 * otherwise. It resolves IResourceLoader or ILocalizedDateFormatter only on the branch that needs
 * it.
 */
using System;
using System.Globalization;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.App.Core.Helper.LocalizedDateFormats;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class DateFormatWithTodayTextConverter : MvxValueConverter<DateTime, string>
    {
        protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            // Compares calendar days against the local DateTime.Today and ignores the time and
            // Kind of value, so 23:59 today still matches.
            if (value.Date == DateTime.Today.Date)
            {
                IResourceLoader resourceLoader = DependencyManager.Resolve<IResourceLoader>();
                return resourceLoader.GetString("Today");
            }
            else
            {
                ILocalizedDateFormatter dateFormatter = DependencyManager.Resolve<ILocalizedDateFormatter>();
                return dateFormatter.GetMediumFormattedDate(value);
            }
        }
    }
}
