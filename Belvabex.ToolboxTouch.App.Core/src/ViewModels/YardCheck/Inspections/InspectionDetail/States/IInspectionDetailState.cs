/*
 * State object for an inspection detail cell. It supplies commands for performance tracking,
 * missing valve cap, replaced, conditions, camera, notes and pressure lock, plus flags for
 * read-only mode and performance tracking display.
 */
using MvvmCross.Commands;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.InspectionDetail.States
{
    public interface IInspectionDetailState
    {
        IMvxAsyncCommand DoPerformanceTrackingCommand { get; }

        IMvxCommand MissingValveCapCommand { get; }

        IMvxCommand ReplacedCommand { get; }

        IMvxAsyncCommand LaunchConditionsCommand { get; }

        IMvxAsyncCommand LaunchCameraCommand { get; }

        IMvxAsyncCommand ModifyNotesCommand { get; }

        IMvxCommand TogglePressureLockCommand { get; }

        bool ShouldShowPerformanceTracking { get; }

        bool IsReadonly { get; }

        bool HasIncreasedPerformanceTrackingTreadDepth { get; }
    }
}
