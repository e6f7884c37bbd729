namespace Belvabex.Common.App.Core.ViewModels.NavigationArgs
{
    /// <summary>
    /// Opens the vehicle registration pages: how they were opened, for which fleet, depot and
    /// vehicle, the vehicle number typed so far, and the yard check the vehicle is registered
    /// from, if any. Ids not given are 0.
    /// </summary>
    public class RegisterVehicleArgs
    {
        public RegisterVehicleArgs(RegistrationType registrationType, int fleetId, int depotId = 0, int vehicleId = 0,
            string vehicleNumber = null, bool isExistingVehicle = false, int? fromYardCheckId = null)
        {
            RegistrationType = registrationType;
            FleetId = fleetId;
            DepotId = depotId;
            VehicleId = vehicleId;
            VehicleNumber = vehicleNumber;
            IsExistingVehicle = isExistingVehicle;
            FromYardCheckId = fromYardCheckId;
        }

        public RegistrationType RegistrationType { get; }
        public int FleetId { get; }
        public int DepotId { get; }
        public int VehicleId { get; }
        public string VehicleNumber { get; }
        /// <summary>
        /// True when the vehicle already exists and is opened rather than created.
        /// </summary>
        public bool IsExistingVehicle { get; }
        /// <summary>
        /// Set when the vehicle is registered during a yard check; saved as the vehicle's
        /// CreatedDuringInspectionId.
        /// </summary>
        public int? FromYardCheckId { get; }
    }
}
