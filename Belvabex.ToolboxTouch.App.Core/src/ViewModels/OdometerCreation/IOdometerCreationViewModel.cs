/*
 * View model contract for entering an odometer reading by mileage or by hours. It pairs save,
 * go-back and cannot-read commands with the reading values, the replaced-meter flags, the
 * estimated old readings and the date. It also exposes label texts, visibility flags and an Errors
 * dictionary keyed by string.
 */
using System;
using Belvabex.Common.App.Core.Validations;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.OdometerCreation
{
    public interface IOdometerCreationViewModel : IMvxViewModel
    {
        IMvxAsyncCommand SaveCommand { get; set; }

        IMvxAsyncCommand GoBackCommand { get; set; }

        IMvxCommand CannotReadOdometerCommand { get; set; }

        IMvxCommand CannotReadHoursCommand { get; set; }

        /// <summary>
        /// Mileage reading, nullable like the hours reading held in OdometerByHours.
        /// </summary>
        double? Odometer { get; set; }

        bool IsMileageReplaced { get; set; }
        
        bool IsHoursReplaced { get; set; }

        bool CannotReadMileage { get; set; }

        bool CannotReadHours { get; set; }

        double? OdometerByHours { get; set; }

        double? EstimatedOldMileage { get; set; }

        double? EstimatedOldHours { get; set; }

        bool IsVehicleTrackByMileage { get; set; }

        bool IsVehicleTrackByHours { get; set; }

        DateTime OdometerDate { get; set; }

        string TitleText { get; }

        string CancelText { get; }

        string SaveText { get; }

        string CurrentOdometerLabel { get; }

        string CurrentHoursLabel { get; }

        string CannotReadOdometerLabel { get; }

        string ReplacedOdometerLabel { get; }

        string ReplacedHoursLabel { get; }

        string EstimatedOldReadingHoursLabel { get; }

        string EstimatedOldReadingLabel { get; }

        string CannotReadHoursLabel { get; }

        string DateText { get; }

        bool ShowDateSection { get; }

        bool AllowsReplacedControls { get; }

        bool IsAllowLandscapeMode { get; }
        /// <summary>
        /// Error messages keyed by string; the setter allows the whole dictionary to be replaced.
        /// </summary>
        ObservableDictionary<string, string> Errors { get; set; }
    }
}
