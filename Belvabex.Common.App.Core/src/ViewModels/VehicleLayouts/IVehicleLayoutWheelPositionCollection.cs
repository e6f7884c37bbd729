/*
 * Exposes a vehicle layout's wheel positions; IVehicleLayoutUserControlViewModel inherits this
 * contract.
 */
using System.Collections.Generic;
using Belvabex.Common.App.Core.Models;

namespace Belvabex.Common.App.Core.ViewModels.VehicleLayouts
{
    public interface IVehicleLayoutWheelPositionCollection
    {
        ICollection<VehicleLayoutWheelPosition> WheelPositions { get; }
    }
}
