/*
 * Drives an inspection cell whose tire position has active performance tracking. Its command picks
 * a page from the tracking tire's Id: a negative Id opens the start-tracking page and keeps any
 * data it returns on the cell. Any other Id opens the tire performance page, and if that page
 * reports the tire inactive, tracking is stopped and the cell switches to the not-registered
 * state. The tread check compares the cell's current tread depth with the depth from the last
 * tracked inspection.
 */
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.Command.YardCheck;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking.Args;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.InspectionDetail.States
{
    internal class ActivePerformanceTrackingState : BaseNonReadOnlyState, IInspectionDetailState
    {
        private readonly InspectionDetailCellViewModel inspection;
        private readonly IMvxNavigationService navigationService;

        public ActivePerformanceTrackingState(InspectionDetailCellViewModel inspection, IMvxNavigationService navigationService,BaseNonReadOnlyStateCommands baseCommands) : base(baseCommands)
        {
            DoPerformanceTrackingCommand = new YardCheckTrackedMvxAsyncCommand(HandleLaunchPerformanceHistory);
            this.inspection = inspection;
            this.navigationService = navigationService;
        }

        public IMvxAsyncCommand DoPerformanceTrackingCommand { get; private set; }

        public bool ShouldShowPerformanceTracking => true;
        public bool IsReadonly => false;
        public bool HasIncreasedPerformanceTrackingTreadDepth => IsIncreasingTreadSizeWhilePerformanceTracking();

        async Task HandleLaunchPerformanceHistory()
        {
	        if (inspection.PerformanceTrackingData.TrackingTire.Id < 0)
	        {
		        var startTrackingData =
			        await navigationService.Navigate<PerformanceTrackingPageViewModel, StartPerformanceTrackingData, StartPerformanceTrackingData>(inspection.PerformanceTrackingData);
		        // A null result leaves the cell's existing tracking data unchanged.
		        if (startTrackingData != null)
			        inspection.PerformanceTrackingData = startTrackingData;
	        }
	        else
	        {
				var args = new TirePerformanceNavigationArgs(inspection.PerformanceTrackingData.TrackingTire,
			        inspection.PerformanceTrackingData.CurrentOdometerReading?.Odometer,
			        inspection.PerformanceTrackingData.CurrentOdometerReading?.OdometerByHours,
			        inspection.TreadDepth);

		        var performanceStatus = await
			        navigationService.Navigate<TirePerformancePageViewModel, TirePerformanceNavigationArgs, PerformanceTrackingTire>(args);

		        // Only an explicit IsActive of false stops tracking; a null result or an active
		        // tire leaves the state as it is.
		        var hasUntracked = (performanceStatus?.IsActive == false);

		        if (hasUntracked)
		        {
					StopCurrentTrackedTire();
					inspection.SetNotRegisteredPerformanceTrackingState();
				}
			}
        }

        private void StopCurrentTrackedTire()
        {
	        inspection.PerformanceTrackingStatus = PerformanceTrackingStatus.Stopped;
	        // The tire is copied before PerformanceTrackingData is cleared, because it is read
	        // from that data; the save decorator later sends this tire and uses its Id for the
	        // stopped inspection record.
	        inspection.TireToStopTracking = inspection.PerformanceTrackingData.TrackingTire;
	        inspection.PerformanceTrackingData = null;
	        inspection.PerformanceTrackingLastInspectionRTD = null;
        }

        /// <summary>
        /// Example: a last tracked depth of 8.0 and a current depth of 9.5 give true, and with no
        /// last depth the result is false. A true value makes the save validator refuse the save.
        /// </summary>
        private bool IsIncreasingTreadSizeWhilePerformanceTracking()
        {
	        return ShouldShowPerformanceTracking &&
	               inspection.PerformanceTrackingLastInspectionRTD != null &&
	               inspection.TreadDepth > inspection.PerformanceTrackingLastInspectionRTD;
        }
    }
}
