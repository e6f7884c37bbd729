/*
 * Wraps one odometer reading as a selectable list item with localized labels and two commands
 * whose enabled state depends on the reading's date. Replacing Reading re-raises notifications for
 * the text and for the create and edit flags, then asks both commands to re-check whether they can
 * run, so bound views and buttons stay in step. The commands are assigned from outside after
 * construction. When the constructor sets Reading, the commands are still null, so the re-check
 * calls are skipped.
 */
using System;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Commands;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableOdometerReading : Selectable, IListItem
    {
        private OdometerReading reading;
        private bool isVehicleTrackedByHours;

        public SelectableOdometerReading(IResourceLoader resourceLoader, OdometerReading reading)
        {
            Reading = reading;
            ResourceLoader = resourceLoader;
        }

        public IMvxAsyncCommand AddNewOdometerReadingCommand { get; set; }

        public IMvxAsyncCommand EditOdometerReadingCommand { get; set; }

        public IResourceLoader ResourceLoader { get; set; }

        public OdometerReading Reading
        {
            get => reading;
            // SetProperty stores the new reading first, so the dependent getters that the
            // following notifications trigger read the new value. The null-conditional calls skip
            // commands that have not been assigned yet.
            set
            {
                SetProperty(ref reading, value);
                RaisePropertyChanged(nameof(OdometerString));
                RaisePropertyChanged(nameof(CanCreateOdometer));
                RaisePropertyChanged(nameof(CanEditOdometer));
                (AddNewOdometerReadingCommand as IMvxCommand)?.RaiseCanExecuteChanged();
                (EditOdometerReadingCommand as IMvxCommand)?.RaiseCanExecuteChanged();
            }
        }

        public string OdometerString => Reading?.Odometer?.ToString();

        public string MainText => OdometerString;

        /// <summary>
        /// Each label is looked up through ResourceLoader on every read, so ResourceLoader must be
        /// set before a view binds to these labels.
        /// </summary>
        public string DateLabel => ResourceLoader.GetString("Date");

        public string MileageLabel => ResourceLoader.GetString("Mileage");

        public string HoursLabel => ResourceLoader.GetString("Hours");

        public string CreateOdometerLabel => ResourceLoader.GetString("CreateOdometer");

        public string EditOdometerLabel => ResourceLoader.GetString("EditOdometer");

        public override string DisplayText => OdometerString;

        public override string AdditionalText { get; }

        public override int? Id => Reading.Id;

        /// <summary>
        /// Creating is allowed when there is no reading or when the reading's date is not today's
        /// UTC date. For example, a reading dated yesterday allows create, while one dated today
        /// allows edit instead. The reading's DateTime is used as it is, without conversion to UTC.
        /// </summary>
        public bool CanCreateOdometer
        {
            get
            {
                var readingDate = Reading?.DateTime.Date;
                var dateToday = DateTime.UtcNow.Date;
                // readingDate is null only when Reading itself is null.
                if (readingDate == null)
                    return true;

                return (readingDate != dateToday);
            }
        }

        /// <summary>
        /// Always the inverse of CanCreateOdometer, so exactly one of the two actions is offered at
        /// a time.
        /// </summary>
        public bool CanEditOdometer => !CanCreateOdometer;

        public bool IsVehicleTrackedByHours
        {
            get => isVehicleTrackedByHours;
            // SetProperty raises a change notification only when the value actually differs.
            set => SetProperty(ref isVehicleTrackedByHours, value);
        }
    }
}
