/*
 * Wraps one TirePerformanceHistory entry as a row for the performance-history list, exposing
 * localized labels and display-ready values. Null tracking flags read as false, and a missing
 * mileage or engine-hours reading shows as "--". Date and RTD stay nullable for the view to
 * format.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using System;
using System.Collections.Generic;
using System.Text;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking
{
    public class TirePerformanceHistoryListItemViewModel
    {
        private readonly IResourceLoader resourceLoader;
        private readonly TirePerformanceHistory tirePerformanceHistoryListItem;

        public TirePerformanceHistoryListItemViewModel(IResourceLoader resourceLoader, TirePerformanceHistory tirePerformanceHistoryListItem)
        {
            this.resourceLoader = resourceLoader;
            this.tirePerformanceHistoryListItem = tirePerformanceHistoryListItem;
        }

        //labels
        public string DateLabel => resourceLoader.GetString("Date");
        public string OdometerReadingLabel => resourceLoader.GetString("OdometerReading");
        public string OdometerByHoursReadingLabel => resourceLoader.GetString("EngineHours");
        public string RTDLabel => resourceLoader.GetString("RTD");
        /// <summary>
        /// GetValueOrDefault turns a null flag into false, so a row can report neither mileage nor
        /// hours tracking.
        /// </summary>
        public bool IsTrackByMiles => tirePerformanceHistoryListItem.IsTrackByMileage.GetValueOrDefault();
        public bool IsTrackByHours => tirePerformanceHistoryListItem.IsTrackByHours.GetValueOrDefault();

        //Values
        public DateTime? DateValue => tirePerformanceHistoryListItem.DateValue;
        /// <summary>
        /// The HasValue check chooses the "--" placeholder, because ToString on an empty nullable
        /// would give an empty string.
        /// </summary>
        public string OdometerReadingValue => tirePerformanceHistoryListItem.OdometerReadingValue.HasValue ? tirePerformanceHistoryListItem.OdometerReadingValue.ToString() : "--";
        public string OdometerByHoursReadingValue => tirePerformanceHistoryListItem.OdometerByHoursReadingValue.HasValue ? tirePerformanceHistoryListItem.OdometerByHoursReadingValue.ToString() : "--";
        public double? RTDValue => tirePerformanceHistoryListItem.RTDValue;
    }
}
