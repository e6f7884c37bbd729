/*
 * Wraps another save logic and adds performance-tracking writes around an inspection save. The
 * validator runs first and can block the save with a dialog. Then the wrapped save runs. Only if
 * it succeeds are these written, in order: the odometer reading, the new, changed or stopped
 * tracking tires, and one tracking record per tracked detail. The method returns the result of the
 * last write.
 */
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.PerformanceTracking;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.Logic.Save.Interface;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Args;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using static Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model.PerformanceTrackingStatus;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.Logic.Save
{
	public class PerformanceTrackingSaveDecorator : IYardCheckSaveLogic
    {
        private readonly IYardCheckSaveLogic yardCheckSaveLogic;
        private readonly IPerformanceTrackingService performanceTrackingService;
        private readonly PerformanceTrackingSaveDecoratorValidator saveValidator;

        public PerformanceTrackingSaveDecorator(
            IYardCheckSaveLogic yardCheckSaveLogic,
            IPerformanceTrackingService performanceTrackingService,
            IDialogManager dialogManager,
            IResourceLoader resourceLoader)
        {
            this.yardCheckSaveLogic = yardCheckSaveLogic;
            this.performanceTrackingService = performanceTrackingService;
            // The validator shares the wrapped logic's detail collection, so it checks the same
            // cells this save uses.
            saveValidator = new PerformanceTrackingSaveDecoratorValidator(resourceLoader, dialogManager, yardCheckSaveLogic.InspectionDetails);
        }

        public UntrackedInspection SelectedInspection => yardCheckSaveLogic.SelectedInspection;
        public IEnumerable<InspectionDetailCellViewModel> InspectionDetails => yardCheckSaveLogic.InspectionDetails;

        public async Task<bool> SaveInspection()
        {
           if (!saveValidator.IsValid)
            {
                await saveValidator.ShowValidationMessage();
                return false;
            }

            // A failed base save returns before any tracking data is written.
            if (!await yardCheckSaveLogic.SaveInspection())
                return false;

            // The tracking handler gives each cell the same reading, so the first cell stands for
            // all of them.
            var currentOdometerReading = InspectionDetails.First().CurrentOdometer;
            await performanceTrackingService.SavePerformanceTrackingOdometerReading(currentOdometerReading);

            // Tires with Id 0 or marked as updated are saved, and stopped tires are appended, so
            // one call carries both. Example: one new tire and one stopped tire send two tires;
            // with neither, the call is skipped.
            var tiresToUpdate = InspectionDetails.Where(x => x.PerformanceTrackingData != null)
                                                          .Where(x => x.PerformanceTrackingData.TrackingTire.Id == 0 || x.PerformanceTrackingData.TrackingTire.IsUpdated)
                                                           .Select(x => x.PerformanceTrackingData.TrackingTire);

            tiresToUpdate = tiresToUpdate.Concat(InspectionDetails.Where(x => x.TireToStopTracking != null).Select(x => x.TireToStopTracking));

            if (tiresToUpdate.Any())
            {
                await performanceTrackingService.SavePerformanceTrackingTires(tiresToUpdate);
            }

            // Every detail not in NotStarted gets a record. A Stopped detail uses the Id of the
            // tire kept in TireToStopTracking and flags the record as stopped; other details use
            // the current tracking tire.
            var saveArgs = InspectionDetails.Where(i => i.PerformanceTrackingStatus != PerformanceTrackingStatus.NotStarted).Select(detail =>
                new PerformanceTrackingInspectionSaveArgs(detail.PerformanceTrackingStatus == PerformanceTrackingStatus.Stopped ? detail.TireToStopTracking.Id : detail.PerformanceTrackingData.TrackingTire.Id, 
                                                     detail.CurrentOdometer.Id, detail.InspectionDetail.Id, 
                                                     detail.PerformanceTrackingStatus == PerformanceTrackingStatus.Stopped));

            return await performanceTrackingService.SavePerformanceTrackingInspections(saveArgs);
        }
    }
}
