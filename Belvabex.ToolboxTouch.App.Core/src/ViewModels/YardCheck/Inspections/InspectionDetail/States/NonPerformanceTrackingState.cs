/*
 * Editable inspection-detail state for positions without performance tracking: the tracking
 * section is hidden, the tread-increase check is always false, and the tracking command gets a
 * no-op body and a predicate that always returns false.
 */
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.Command.YardCheck;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.InspectionDetail.States
{
   internal class NonPerformanceTrackingState : BaseNonReadOnlyState, IInspectionDetailState
    {
        public NonPerformanceTrackingState( BaseNonReadOnlyStateCommands baseNonReadOnlyStateCommands) : base(baseNonReadOnlyStateCommands)
        {
            DoPerformanceTrackingCommand = new YardCheckTrackedMvxAsyncCommand(() => Task.CompletedTask, () => false);
        }

        public MvvmCross.Commands.IMvxAsyncCommand DoPerformanceTrackingCommand { get; }

        public bool ShouldShowPerformanceTracking => false;
        public bool IsReadonly => false;
        public bool HasIncreasedPerformanceTrackingTreadDepth => false;
    }
}
