/*
 * Tells whether an axle steers: AxleTypeId must equal Steer, SteerDrive or TrailerSteer. Any other
 * id gives false, even one that no AxleType member names.
 */
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.Common.App.Core.ModelExtensionMethods
{
    public static class VehicleLayoutAxleExtensionMethods
    {
        public static bool IsSteerAxle(this VehicleLayoutAxle self)
        {
            return self.AxleTypeId == (long)AxleType.Steer ||
                   self.AxleTypeId == (long)AxleType.SteerDrive ||
                   self.AxleTypeId == (long)AxleType.TrailerSteer;
        }
    }
}
