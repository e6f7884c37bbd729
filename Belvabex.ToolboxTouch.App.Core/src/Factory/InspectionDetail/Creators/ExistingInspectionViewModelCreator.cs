/*
 * Builds cell view models for an inspection that already exists for the vehicle and group. Each
 * mounting position is filled with its stored detail and that detail's damage. After the base
 * loads, it fetches the full damage list and the inspection's stored details, then matches details
 * by mounting position code and damage by id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Base;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Creators
{
    public class ExistingInspectionViewModelCreator : BaseInspectionDetailCellViewModelCreator
    {
        private List<Damage> Damages { get; set; }
        
        private List<UntrackedInspectionDetail> ExistingInspections { get; set; }

        public ExistingInspectionViewModelCreator(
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
        /// Reads Inspection.Id, which the base has already set; the two lists are fetched one after
        /// the other.
        /// </summary>
        protected override async Task AdditionalSetup()
        {
            Damages = await MasterService.GetDamagesAsync();
            ExistingInspections = await UntrackedInspectionService.GetUntrackedInspectionDetails(Inspection.Id);
        }

        protected override Task<UntrackedInspection> GetInspection() =>
            UntrackedInspectionService.GetVehicleInspectionByGroup(Vehicle.Id, InspectionGroup.Id);
        
        /// <summary>
        /// A position with no stored detail gets null damage, and so does a detail whose DamageId
        /// matches no loaded damage.
        /// </summary>
        protected override Damage GetDamageFor(UntrackedInspectionDetail inspectionDetail) =>
            inspectionDetail == null ? null : Damages.FirstOrDefault(d => d.Id == inspectionDetail.DamageId);

        /// <summary>
        /// Returns null when no stored detail has this position's code, so that cell gets no
        /// detail.
        /// </summary>
        protected override UntrackedInspectionDetail GetInspectionDetailBy(VehicleLayoutMountingPosition mountingPosition) =>
            ExistingInspections.FirstOrDefault(e => e.MountingPositionCode == mountingPosition.MountingPositionCode);
    }
}
