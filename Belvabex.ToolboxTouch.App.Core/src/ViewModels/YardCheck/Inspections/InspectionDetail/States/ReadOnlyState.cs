/*
 * Locks the inspection detail: it hides performance tracking, reports itself read-only, and
 * exposes every action as a command that is always disabled.
 */
using System.Threading.Tasks;
using MvvmCross.Commands;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.InspectionDetail.States
{
    internal class ReadOnlyState : IInspectionDetailState
    {
        public ReadOnlyState()
        {
            // Each command is a real instance whose can-execute always returns false and whose
            // action does nothing, so bound controls stay disabled and any execution ends at once.
            DoPerformanceTrackingCommand = new MvxAsyncCommand(() => Task.CompletedTask, () => false);
            MissingValveCapCommand = new MvxCommand(() => { }, () => false);
            ReplacedCommand = new MvxCommand(() => { }, () => false);
            LaunchConditionsCommand = new MvxAsyncCommand(() => Task.CompletedTask, () => false);
            LaunchCameraCommand = new MvxAsyncCommand(() => Task.CompletedTask, () => false);
            ModifyNotesCommand = new MvxAsyncCommand(() => Task.CompletedTask, () => false);
            TogglePressureLockCommand = new MvxCommand(() => { }, () => false);
        }

        public IMvxAsyncCommand DoPerformanceTrackingCommand { get; }
        public IMvxCommand MissingValveCapCommand { get; }
        public IMvxCommand ReplacedCommand { get; }
        public IMvxAsyncCommand LaunchConditionsCommand { get; }
        public IMvxAsyncCommand LaunchCameraCommand { get; }
        public IMvxAsyncCommand ModifyNotesCommand { get; }
        public IMvxCommand TogglePressureLockCommand { get; }

        public bool ShouldShowPerformanceTracking => false;
        public bool IsReadonly => true;
        public bool HasIncreasedPerformanceTrackingTreadDepth => false;
    }
}
