/*
 * Builds cell view models for an inspection not yet stored for the vehicle and group. It creates
 * an unsaved inspection and a blank detail for every mounting position.
 */
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Base;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Creators
{
    public class NewInspectionDetailCellViewModelCreator : BaseInspectionDetailCellViewModelCreator
    {
        public NewInspectionDetailCellViewModelCreator(
            IVehicleService vehicleService, 
            IMasterService masterService, 
            IFleetService fleetService, 
            IUntrackedInspectionService untrackedInspectionService, 
            IResourceLoader resourceLoader, 
            IAccountService accountService, 
            IMaintenancePolicyService maintenancePolicyService) : base(
            vehicleService, 
            masterService, 
            fleetService, 
            untrackedInspectionService, 
            resourceLoader, 
            accountService, 
            maintenancePolicyService)
        {
        }

        /// <summary>
        /// The id comes from the service's next-new-id call. The inspection is linked to the group
        /// and the vehicle and dated with the group's date.
        /// </summary>
        protected override async Task<UntrackedInspection> GetInspection() =>
            new UntrackedInspection(await UntrackedInspectionService.GetNextNewInspectionIdAsync())
            {
                UntrackedVehicleInspectionGroupId = InspectionGroup.Id,
                IndividualVehicleId = Vehicle.Id,
                InspectionDateTime =  InspectionGroup.Date
            };

        /// <summary>
        /// Returns a new object on every call and caches nothing. The valve cap starts as present
        /// and replace starts as false. Depends on Inspection, which the base has set by the time
        /// cells are built.
        /// </summary>
        protected override UntrackedInspectionDetail GetInspectionDetailBy(VehicleLayoutMountingPosition mountingPosition) =>
            new UntrackedInspectionDetail
            {
                UntrackedInspectionId =  Inspection.Id,
                MountingPositionCode = mountingPosition.MountingPositionCode,
                IsCapPresent = true,
                IsReplace = false
            };
    }
}
