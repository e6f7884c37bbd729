/*
 * Builds the tire-inspection cell view models for one vehicle, grouped by layout axle. Callers
 * first pass the vehicle, inspection group and parent view model to SetArgs, then await
 * CreateViewModels. That method loads the fleet vehicle type, then fetches standards, defaults,
 * axle details, layout axles, mounting positions and the inspection concurrently, then runs any
 * subclass setup. Each mounting position becomes an InspectionCreationData and then a view model.
 * Subclasses decide whether the inspection and its details are loaded from storage or made fresh,
 * and may supply damage.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Args;
using Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Interfaces;
using Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Results;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.Models.Conditions;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using MvvmCross;
using InspectionDetailCellViewModel = Belvabex.ToolboxTouch.App.Core.ViewModels.InspectionDetailCellViewModel;

namespace Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Base
{
    public abstract class BaseInspectionDetailCellViewModelCreator : IInspectionDetailCellViewModelCreator
    {
        protected readonly IVehicleService VehicleService;
        protected readonly IMasterService MasterService;
        protected readonly IFleetService FleetService;
        protected readonly IUntrackedInspectionService UntrackedInspectionService;
        protected readonly IResourceLoader ResourceLoader;
        protected readonly IAccountService AccountService;
        protected readonly IMaintenancePolicyService MaintenancePolicyService;

        protected FleetVehicleType FleetVehicleType { get; set; }
        
        protected Vehicle Vehicle { get; set; }

        protected UntrackedInspection Inspection { get; private set; }
        
        protected UntrackedVehicleInspectionGroup InspectionGroup { get; set; }
        
        protected IEnumerable<IVehicleStandard> Standards { get; set; }
        
        protected IVehicleDefaults Defaults { get; set; } 
        
        protected IEnumerable<VehicleLayoutMountingPosition> VehicleLayoutMountingPositions { get; set; }
        
        protected IEnumerable<VehicleAxleDetail> VehicleAxleDetails { get; set; }
        
        protected IEnumerable<VehicleLayoutAxle> VehicleLayoutAxles { get; set; }
        
        protected FleetVehicleSizeGroup PermittedTireSizeGroup { get; set; }
        
        protected BaseYardCheckInspectionViewModel ParentViewModel {get;set;}

        protected BaseInspectionDetailCellViewModelCreator(
            IVehicleService vehicleService,
            IMasterService masterService,
            IFleetService fleetService,
            IUntrackedInspectionService untrackedInspectionService,
            IResourceLoader resourceLoader,
            IAccountService accountService, 
            IMaintenancePolicyService maintenancePolicyService)
        {
            VehicleService = vehicleService;
            MasterService = masterService;
            FleetService = fleetService;
            UntrackedInspectionService = untrackedInspectionService;
            ResourceLoader = resourceLoader;
            AccountService = accountService;
            MaintenancePolicyService = maintenancePolicyService;
        }

        public void SetArgs(Vehicle vehicle, UntrackedVehicleInspectionGroup inspectionGroup, BaseYardCheckInspectionViewModel parentViewModel)
        {
            Vehicle = vehicle;
            InspectionGroup = inspectionGroup;
            ParentViewModel = parentViewModel;
        }

        public async Task<IEnumerable<AxleViewModelCreationResult>> CreateViewModels()
        {
            // Awaited before the concurrent loads because PopulateAxleDetails and
            // PopulateVehicleLayoutMountingPositions read FleetVehicleType.VehicleLayoutId.
            await SetVehicleType();
            
            // Each of the five loads writes its own properties and reads only Vehicle and
            // FleetVehicleType, so they can run concurrently.
            await Task.WhenAll(
                PopulateStandards(),
                PopulateDefaults(),
                PopulateAxleDetails(),
                PopulateVehicleLayoutMountingPositions(),
                PopulateInspection());

            // Runs only after every load has finished, so subclass setup can read Inspection;
            // ExistingInspectionViewModelCreator needs Inspection.Id here.
            await AdditionalSetup();

            var createdCellViewModels = new List<AxleViewModelCreationResult>();

            // One result per layout axle; an empty axle list gives an empty result.
            foreach (var axle in VehicleLayoutAxles)
            {
                var mountingPositionsForAxle = VehicleLayoutMountingPositions
                    .Where(mp => mp.AxleNumber == axle.AxleNumber);

                // Keeps every position, in VehicleLayoutMountingPositions order, whose code
                // appears among this axle's positions. The query is deferred: no view model is
                // built until ViewModels is enumerated, and each enumeration builds a fresh set.
                var viewModels =
                    (from mountingPosition in VehicleLayoutMountingPositions 
                        where mountingPositionsForAxle.Any(mp => mp.MountingPositionCode == mountingPosition.MountingPositionCode)
                        select GetInspectionData(mountingPosition, axle, ParentViewModel))
                    .Select(CreateViewModelFromData);

                // Every axle result shares the same Inspection and Defaults instances.
                createdCellViewModels.Add(new AxleViewModelCreationResult
                {
                    Inspection = Inspection,
                    VehicleLayoutAxle = axle,
                    ViewModels = viewModels,
                    Defaults = Defaults
                });
            }

            return createdCellViewModels;
        }

        /// <summary>
        /// Hook that runs after all base loads; the base version does nothing.
        /// </summary>
        protected virtual Task AdditionalSetup() => Task.CompletedTask;

        /// <summary>
        /// The base supplies no damage, so cells get null unless a subclass overrides this.
        /// </summary>
        protected virtual Damage GetDamageFor(UntrackedInspectionDetail inspectionDetail) => null;

        /// <summary>
        /// Matches on the axle number as text; for example, AxleNumber 2 matches a standard whose
        /// AxleCode is "2". Returns null when no standard matches.
        /// </summary>
        protected IVehicleStandard GetStandard(VehicleLayoutMountingPosition mountingPosition) =>
            Standards.FirstOrDefault(s => s.AxleCode == mountingPosition.AxleNumber.ToString());

        /// <summary>
        /// Blocks until the preferred description is fetched, then appends the location word from
        /// GetWheelPositionLocation.
        /// </summary>
        protected string GetLabelTextByMountingPosition(VehicleLayoutMountingPosition mountingPosition) =>
            $"{Task.Run(() => mountingPosition.GetPreferredDescription(AccountService)).Result} {GetWheelPositionLocation(mountingPosition)}";
        
        /// <summary>
        /// Matches the same way as GetStandard, by axle number as text; returns null when no detail
        /// matches.
        /// </summary>
        protected VehicleAxleDetail GetVehicleAxleDetailBy(VehicleLayoutAxle axle) =>
            VehicleAxleDetails.FirstOrDefault(a => a.AxleCode == axle.AxleNumber.ToString());
        
        /// <summary>
        /// With no permitted size group the label is empty. Otherwise First throws
        /// InvalidOperationException when no permitted size has this axle's code, and a match with
        /// no Size gives null.
        /// </summary>
        protected string GetPermittedTireTextBy(VehicleLayoutAxle axle) =>
            PermittedTireSizeGroup != null
                ? PermittedTireSizeGroup
                    .FleetVehiclePermittedSizes
                    .First(s => s.AxleCode == axle.AxleNumber.ToString())
                    .Size
                    ?.Name
                : string.Empty;

        private InspectionDetailCellViewModel CreateViewModelFromData(InspectionCreationData data)
        {
            // Built through the MvvmCross container so its own dependencies are injected. Every
            // input property is assigned before CallAllUpdates runs last.
            var viewModel = Mvx.IoCConstruct<InspectionDetailCellViewModel>();
            viewModel.InspectionGroup = data.InspectionGroup;
            viewModel.InspectionDetail = data.InspectionDetail;
            viewModel.MountingPosition = data.LayoutMountingPosition;
            viewModel.Standard = data.Standard;
            // The pressure condition depends on both the standard and the defaults; the tread
            // depth condition depends only on the standard.
            viewModel.PressureCondition = PressureCondition.Get(data.Standard, data.Defaults);
            viewModel.TreadDepthCondition = TreadDepthCondition.Get(data.Standard);
            viewModel.Damage = data.Damage;
            viewModel.AxleDetail = data.AxleDetails;
            viewModel.VehicleLayoutAxle = data.LayoutAxle;
            viewModel.MountingPositionLabel = data.MountingPositionLabel;
            viewModel.PermittedTireSizeLabel = data.PermittedTireSizeLabel;
            viewModel.ValveCapCondition = new ValveCapCondition(data.InspectionDetail);
            viewModel.ParentViewModel = data.ParentViewModel;
            viewModel.CallAllUpdates();

            return viewModel;
        }

        /// <summary>
        /// Runs alongside the other loads, so Inspection is only guaranteed to be set once
        /// Task.WhenAll has finished.
        /// </summary>
        private async Task PopulateInspection() => Inspection = await GetInspection();
        
        protected abstract Task<UntrackedInspection> GetInspection();

        protected abstract UntrackedInspectionDetail GetInspectionDetailBy(VehicleLayoutMountingPosition mountingPosition);
        
        private async Task SetVehicleType() => 
            FleetVehicleType = await FleetService.GetFleetVehicleTypeAsync(Vehicle.FleetVehicleTypeId);

        private async Task PopulateStandards() => Standards = await MaintenancePolicyService.GetStandardsByVehicle(Vehicle);

        /// <summary>
        /// Within this one task, the permitted size group is fetched only after the defaults have
        /// been loaded.
        /// </summary>
        private async Task PopulateDefaults()
        {
            Defaults = await MaintenancePolicyService.GetDefaultsByVehicle(Vehicle);
            await PopulatePermittedTireSizeGroup();
        }

        private async Task PopulatePermittedTireSizeGroup() => 
            PermittedTireSizeGroup = await MaintenancePolicyService.GetPermittedSizeGroupByVehicle(Vehicle);

        private async Task PopulateAxleDetails()
        {
            // Two sequential queries: axle details are looked up by vehicle id, and layout axles
            // by the layout id of the vehicle type.
            VehicleAxleDetails = await VehicleService.GetVehicleAxleDetailsByVehicleAsync(Vehicle.Id);
            VehicleLayoutAxles = await MasterService.GetVehicleLayoutAxlesAsync(FleetVehicleType.VehicleLayoutId);
        }

        private async Task PopulateVehicleLayoutMountingPositions() => 
            VehicleLayoutMountingPositions = await MasterService.GetVehicleLayoutMountingPositionsWithoutSPAsync(FleetVehicleType.VehicleLayoutId);

        /// <summary>
        /// A position counts as part of a dual pair when some layout position's code equals its
        /// CodeDual.
        /// </summary>
        private string GetWheelPositionLocation(VehicleLayoutMountingPosition mountingPosition)
        {
            var axle = VehicleLayoutAxles.FirstOrDefault(layoutAxle => layoutAxle.AxleNumber == mountingPosition.AxleNumber);
            var hasDual = VehicleLayoutMountingPositions.Any(d => d.MountingPositionCode == mountingPosition.CodeDual);
            
            //singles are simply "left/right" sides of the vehicle
            if (axle.IsSteerAxle() || !hasDual)
            {
                return mountingPosition.IsLeftAxle(VehicleLayoutMountingPositions)
                    ? ResourceLoader.GetString("left")
                    : ResourceLoader.GetString("right");
            }

            // A dual position is labelled outer only when IsOuterTire is true; false or null gives
            // inner.
            return mountingPosition.IsOuterTire == true
                ? ResourceLoader.GetString("Outerlbl") 
                : ResourceLoader.GetString("Inner");
        }

        /// <summary>
        /// GetInspectionDetailBy is called twice here, once for the detail and once for the damage
        /// lookup. With NewInspectionDetailCellViewModelCreator the two calls return two distinct
        /// new objects. The label uses the first layout position that has this position's code.
        /// </summary>
        private InspectionCreationData GetInspectionData(
            VehicleLayoutMountingPosition mountingPosition,
            VehicleLayoutAxle axle,
            BaseYardCheckInspectionViewModel parentViewModel) =>
            new InspectionCreationData
            {
                InspectionGroup = InspectionGroup,
                InspectionDetail = GetInspectionDetailBy(mountingPosition),
                Standard = GetStandard(mountingPosition),
                AxleDetails = GetVehicleAxleDetailBy(axle),
                Damage = GetDamageFor(GetInspectionDetailBy(mountingPosition)),
                Defaults = Defaults,
                LayoutAxle = axle,
                LayoutMountingPosition = mountingPosition,
                MountingPositionLabel = GetLabelTextByMountingPosition(
                    VehicleLayoutMountingPositions.FirstOrDefault(mp => mp.MountingPositionCode == mountingPosition.MountingPositionCode)),
                PermittedTireSizeLabel = GetPermittedTireTextBy(axle),
                ParentViewModel = parentViewModel
            };
    }
}
