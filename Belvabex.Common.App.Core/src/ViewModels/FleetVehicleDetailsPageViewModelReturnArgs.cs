/*
 * Holds the two names handed back from the fleet vehicle details page, the structure name and the
 * type name, both set once in the constructor.
 */
namespace Belvabex.Common.App.Core.ViewModels
{
    public class FleetVehicleDetailsPageViewModelReturnArgs
    {
        public FleetVehicleDetailsPageViewModelReturnArgs(string vehicleStructureName, string vehicleTypeName)
        {
            VehicleStructureName = vehicleStructureName;
            VehicleTypeName = vehicleTypeName;
        }

        public string VehicleStructureName { get; private set; }
        public string VehicleTypeName { get; private set; }
    }
}
