/*
 * Describes how long ago an inspection happened as localized text, taking the first matching band:
 * over 30 days, days, hours, minutes, then Now. Null values and spans that no band covers return
 * the binding parameter's text, or "?" when there is no parameter.
 */
using System;
using System.Globalization;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.Localization;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class InspectionDateTimeToLastSeenConverter : MvxValueConverter<DateTime?, string>
    {
        private IResourceLoader resourceLoader;

        public InspectionDateTimeToLastSeenConverter()
        {
            this.resourceLoader = Mvx.IoCProvider.Resolve<IResourceLoader>();
        }
        
        protected override string Convert(DateTime? value, Type targetType, object parameter, CultureInfo culture)
        {
            string defaultValue = parameter?.ToString() ?? "?";
                        
            if (!value.HasValue)
            {
                return defaultValue;
            }

            DateTime inspectionDateTime = value.Value;

            // The span is measured against UtcNow, so value is read as UTC; a future value gives a
            // negative span that falls through to the default.
            TimeSpan difference = DateTime.UtcNow - inspectionDateTime;

            if (difference.Days > 30)
            {
                return this.resourceLoader.GetString("MoreThan30Days") ?? "";
            }
            if ((difference.Days > 0 && difference.Days <= 30))
            {
                return $"{difference.Days} {this.resourceLoader.GetString("DaysAgo")}";
            }
            // For a past time under a day, Hours runs from 0 to 23: a span of 5 h 20 min gives "5"
            // plus the HoursAgo text.
            if (difference.Hours >= 1 && difference.Hours <= 24)
            {
                return $"{difference.Hours} {this.resourceLoader.GetString("HoursAgo")}";
            }
            if (difference.Minutes >= 1 && difference.Minutes < 60)
            {
                return $"{difference.Minutes} {this.resourceLoader.GetString("MinAgo")}";
            }
            // A span under one second, including an identical time, gets the default instead of
            // Now.
            if (difference.Seconds >= 1 && difference.Seconds < 60)
            {
                return this.resourceLoader.GetString("Now");
            }

            return defaultValue;
        }
    }
}
