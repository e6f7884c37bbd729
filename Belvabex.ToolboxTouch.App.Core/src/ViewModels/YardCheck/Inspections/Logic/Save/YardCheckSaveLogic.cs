/*
 * Saves an untracked yard-check inspection. It validates every detail cell, copies the cells'
 * details onto the selected inspection, and saves it through the inspection service. It then
 * stores each detail's photo in the device album. The method returns the service's save result.
 */
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.Logic.Save.Interface;
using Belvabex.ToolboxTouch.Domain.Enums;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.Logic.Save
{
    public class YardCheckSaveLogic : IYardCheckSaveLogic
    {
        private readonly IUntrackedInspectionService untrackedInspectionService;
        private readonly IPlatformService platformService;
        private readonly IVehicleService vehicleService;

        public YardCheckSaveLogic(IUntrackedInspectionService untrackedInspectionService, 
                                  UntrackedInspection selectedInspection,
                                  IEnumerable<InspectionDetailCellViewModel> inspectionDetails, 
                                  IPlatformService platformService,
                                  IVehicleService vehicleService)
        {
            this.untrackedInspectionService = untrackedInspectionService;
            SelectedInspection = selectedInspection;
            InspectionDetails = inspectionDetails;
            this.platformService = platformService;
            this.vehicleService = vehicleService;
        }
        public UntrackedInspection SelectedInspection { get; }
        public IEnumerable<InspectionDetailCellViewModel> InspectionDetails { get; }

        public async Task<bool> SaveInspection()
        {
            if (!InspectionsAreValidForSave())
                return false;

            // The inspection's detail list is replaced with the cells' current details on each
            // save.
            SelectedInspection.Details = InspectionDetails.Select(i => i.InspectionDetail).ToList();

            var inspectionStatus = await untrackedInspectionService.SaveInspectionAsync(SelectedInspection);

            var vehicle = await vehicleService.GetVehicleAsync(SelectedInspection.IndividualVehicleId);
            // Photos are written after the save call whatever it returned, and only for details
            // with an image path.
            foreach (var detail in SelectedInspection.Details)
            {
                if (!string.IsNullOrEmpty(detail.ImagePath))
                {
                    // Example: vehicle number 12 and mounting position code LF give 12_, then the
                    // inspection time as a file-name string, then _LF.
                    var filename = $"{vehicle.Number}_{SelectedInspection.InspectionDateTime.Value.ToFileNameString()}" +
                                   $"_{detail.MountingPositionCode}";
                    await platformService.SaveInspectionsPhotoToPhotoAlbam(detail.ImagePath, Module.YardInspection, filename);
                }
            }

            return inspectionStatus;
        }

        private bool InspectionsAreValidForSave()
        {
            // Every cell is validated before the All check, so each cell runs its validation even
            // when an earlier one fails.
            foreach (var detail in InspectionDetails)
            {
                detail.ValidateForSave();
            }

            return InspectionDetails.All(detail => detail.IsValid);
        }
    }
}
