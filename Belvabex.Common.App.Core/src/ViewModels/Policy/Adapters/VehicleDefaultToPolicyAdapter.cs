using System.Collections.Generic;
using System.Linq;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.Common.App.Core.ViewModels.Policy.Adapters
{
    /// <summary>
    /// Lets the policy pages edit either kind of maintenance policy the same way: a fleet policy
    /// (FleetVehicleDefault), which is saved to the server, or a vehicle's own policy (Vehicle),
    /// which is handed back to the vehicle page. Every property reads and writes the wrapped
    /// object, so edits land on it directly.
    /// </summary>
    public class VehicleDefaultToPolicyAdapter : IVehicleDefaults
    {
        private readonly IVehicleDefaults vehicleDefault;

        public VehicleDefaultToPolicyAdapter(IVehicleDefaults vehicleDefault)
        {
            this.vehicleDefault = vehicleDefault;
        }

        public bool IsVehiclePolicy => vehicleDefault is Vehicle;

        public bool IsFleetPolicy => vehicleDefault is FleetVehicleDefault;

        public string Name
        {
            get => vehicleDefault.Name;
            set => vehicleDefault.Name = value;
        }

        public byte? WarningLimit
        {
            get => vehicleDefault.WarningLimit;
            set => vehicleDefault.WarningLimit = value;
        }

        public byte? CriticalLimit
        {
            get => vehicleDefault.CriticalLimit;
            set => vehicleDefault.CriticalLimit = value;
        }

        public double? MaxPressureMismatch
        {
            get => vehicleDefault.MaxPressureMismatch;
            set => vehicleDefault.MaxPressureMismatch = value;
        }

        public double? PressureDiffAcrossAxle
        {
            get => vehicleDefault.PressureDiffAcrossAxle;
            set => vehicleDefault.PressureDiffAcrossAxle = value;
        }

        public int? NoOfDaysVehicleNotSeen
        {
            get => vehicleDefault.NoOfDaysVehicleNotSeen;
            set => vehicleDefault.NoOfDaysVehicleNotSeen = value;
        }

        public FleetVehicleSizeGroupRef FleetVehicleSizeGroupRef
        {
            get => vehicleDefault.FleetVehicleSizeGroupRef;
            set => vehicleDefault.FleetVehicleSizeGroupRef = value;
        }

        public int? FleetVehicleSizeGroupRefId
        {
            get => vehicleDefault.FleetVehicleSizeGroupRefId;
            set => vehicleDefault.FleetVehicleSizeGroupRefId = value;
        }

        public FleetVehicleLayout FleetVehicleLayout
        {
            get => vehicleDefault.FleetVehicleLayout;
            set => vehicleDefault.FleetVehicleLayout = value;
        }

        public int FleetVehicleLayoutId
        {
            get => vehicleDefault.FleetVehicleLayoutId;
            set => vehicleDefault.FleetVehicleLayoutId = value;
        }

        /// <summary>
        /// One standard per axle, in axle order; null until populated.
        /// </summary>
        public List<IVehicleStandard> VehicleDefaultStandards
        {
            get => vehicleDefault.VehicleDefaultStandards;
            set => vehicleDefault.VehicleDefaultStandards = value;
        }

        /// <summary>
        /// The id of the vehicle layout (not of the fleet's layout row): from the chosen fleet
        /// layout, else, for a vehicle, the vehicle's own layout; 0 when there is none.
        /// </summary>
        public int GetVehicleLayoutId()
        {
            if (FleetVehicleLayout?.VehicleLayout != null)
            {
                return FleetVehicleLayout.VehicleLayout.Id;
            }

            if (vehicleDefault is Vehicle vehicle)
            {
                return vehicle.VehicleLayoutId;
            }

            return FleetVehicleLayout?.VehicleLayoutId ?? 0;
        }

        /// <summary>
        /// Replaces the standards with empty ones, one per axle of the chosen layout, numbered as
        /// the axles are ("1", "2", ...): vehicle standards for a vehicle, fleet standards for a
        /// fleet policy. Without a layout (or its axles) the list is empty.
        /// </summary>
        public void PopulateVehicleDefaultStandards()
        {
            var axles = FleetVehicleLayout?.VehicleLayout?.AxleDetails?
                            .Where(axle => !axle.IsDeleted)
                            .OrderBy(axle => axle.AxleNumber)
                            .ToList()
                        ?? new List<VehicleLayoutAxle>();

            VehicleDefaultStandards = axles
                .Select(axle => CreateStandard(axle.AxleNumber.ToString()))
                .ToList();
        }

        /// <summary>
        /// The wrapped policy, whichever kind it is.
        /// </summary>
        public IVehicleDefaults GetVehicleDefault()
        {
            return vehicleDefault;
        }

        /// <summary>
        /// The wrapped fleet policy; null for a vehicle policy.
        /// </summary>
        public FleetVehicleDefault GetFleetVehicleDefault()
        {
            return vehicleDefault as FleetVehicleDefault;
        }

        /// <summary>
        /// The fleet policy made ready to send: the standards are copied into its
        /// FleetVehicleDefaultStandards and the interface-typed VehicleDefaultStandards list,
        /// which a receiver cannot rebuild, is cleared. Call
        /// ResetVehicleDefaultStandardsFromFleetVehicleDefault afterwards to get the standards
        /// back. Null for a vehicle policy.
        /// </summary>
        public FleetVehicleDefault GetSanitizedFleetVehicleDefault()
        {
            var fleetVehicleDefault = GetFleetVehicleDefault();
            if (fleetVehicleDefault == null)
            {
                return null;
            }

            if (fleetVehicleDefault.VehicleDefaultStandards != null)
            {
                fleetVehicleDefault.FleetVehicleDefaultStandards = fleetVehicleDefault.VehicleDefaultStandards
                    .Select(standard => new FleetVehicleDefaultStandard
                    {
                        FleetVehicleDefaultId = fleetVehicleDefault.Id,
                        AxleCode = standard.AxleCode,
                        Pressure = standard.Pressure,
                        MinPSI = standard.MinPSI,
                        Pullpoint = standard.Pullpoint,
                        AllowRetread = standard.AllowRetread
                    })
                    .ToList();
            }

            fleetVehicleDefault.VehicleDefaultStandards = null;
            return fleetVehicleDefault;
        }

        /// <summary>
        /// Sets the standards back from the fleet policy's FleetVehicleDefaultStandards (see
        /// GetSanitizedFleetVehicleDefault). Does nothing for a vehicle policy.
        /// </summary>
        public void ResetVehicleDefaultStandardsFromFleetVehicleDefault()
        {
            var fleetVehicleDefault = GetFleetVehicleDefault();
            if (fleetVehicleDefault == null)
            {
                return;
            }

            fleetVehicleDefault.VehicleDefaultStandards = fleetVehicleDefault.FleetVehicleDefaultStandards?
                .Cast<IVehicleStandard>()
                .ToList();
        }

        private IVehicleStandard CreateStandard(string axleCode)
        {
            if (vehicleDefault is Vehicle vehicle)
            {
                return new VehicleStandard
                {
                    AxleCode = axleCode,
                    IndividualVehicleId = vehicle.Id
                };
            }

            return new FleetVehicleDefaultStandard
            {
                AxleCode = axleCode,
                FleetVehicleDefaultId = (vehicleDefault as FleetVehicleDefault)?.Id ?? 0
            };
        }
    }
}
