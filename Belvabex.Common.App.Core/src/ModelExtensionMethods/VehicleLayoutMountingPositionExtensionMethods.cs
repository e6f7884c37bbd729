/*
 * Moves the first spare tire in a layout to a spot past the rest and marks it as an outer tire. It
 * goes one axle beyond the highest AxleNumber, at the lowest XAxis, and one past the highest
 * YAxis.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using System.Linq;

namespace Belvabex.Common.App.Core.ModelExtensionMethods
{
    public static class VehicleLayoutMountingPositionExtensionMethods
    {
        public static void PopulateSpareTireCoordinates(this IEnumerable<VehicleLayoutMountingPosition> self)
        {
            // A null sequence or one without a spare is left unchanged.
            VehicleLayoutMountingPosition spareTire = self != null ? self.FirstOrDefault(mp => mp.IsSpareTire) : null;

            if (spareTire != null)
            {
                // The spare's own values count in these max and min. For example, axles up to 3
                // and YAxis up to 4 give AxleNumber 4 and YAxis 5, and a second call moves the
                // spare one step further.
                var yCoordMaxCount = self.Max(x => x.AxleNumber).GetValueOrDefault() + 1;
                var xCoordMinValue = self.Min(x => x.XAxis).GetValueOrDefault();
                var xCoordMaxCount = self.Max(x => x.YAxis).GetValueOrDefault() + 1; 


                spareTire.AxleNumber = yCoordMaxCount;
                spareTire.XAxis = xCoordMinValue;
                spareTire.YAxis = (byte)xCoordMaxCount; 
                spareTire.IsOuterTire = true;
            }
        }
    }
}
