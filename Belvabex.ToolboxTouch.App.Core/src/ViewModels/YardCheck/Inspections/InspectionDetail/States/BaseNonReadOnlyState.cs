/*
 * Holds the six commands shared by the editable inspection-detail states.
 * BaseNonReadOnlyStateCommands is a settable bag filled by the caller. BaseNonReadOnlyState copies
 * each command reference from it once, in its constructor, so setting a bag property after a state
 * is built does not reach that state.
 */
using MvvmCross.Commands;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.InspectionDetail.States
{
    internal class BaseNonReadOnlyState
    {
        public BaseNonReadOnlyState(BaseNonReadOnlyStateCommands stateCommands)
        {
            MissingValveCapCommand = stateCommands.MissingValveCapCommand;
            ReplacedCommand = stateCommands.ReplacedCommand;
            LaunchConditionsCommand = stateCommands.LaunchConditionsCommand;
            LaunchCameraCommand = stateCommands.LaunchCameraCommand;
            ModifyNotesCommand = stateCommands.ModifyNotesCommand;
            TogglePressureLockCommand = stateCommands.TogglePressureLockCommand;
        }

        public IMvxCommand MissingValveCapCommand { get; }
        public IMvxCommand ReplacedCommand { get; }
        public IMvxAsyncCommand LaunchConditionsCommand { get; }
        public IMvxAsyncCommand LaunchCameraCommand { get; }
        public IMvxAsyncCommand ModifyNotesCommand { get; }
        public IMvxCommand TogglePressureLockCommand { get; }
    }

    /// <summary>
    /// A mutable carrier for the shared commands; any property left unset is passed on as null.
    /// </summary>
    internal class BaseNonReadOnlyStateCommands
    {
        public IMvxCommand MissingValveCapCommand { get; set; }
        public IMvxCommand ReplacedCommand { get; set; }
        public IMvxAsyncCommand LaunchConditionsCommand { get; set; }
        public IMvxAsyncCommand LaunchCameraCommand { get; set; }
        public IMvxAsyncCommand ModifyNotesCommand { get; set; }
        public IMvxCommand TogglePressureLockCommand { get; set; }
    }
}
