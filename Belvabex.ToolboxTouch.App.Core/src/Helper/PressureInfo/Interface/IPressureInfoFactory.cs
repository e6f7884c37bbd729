/*
 * Builds an IPressureInfoHandler from vehicle pressure defaults and vehicle standards.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.App.Core.Helper.PressureInfo.Interface
{
    public interface IPressureInfoFactory
    {
        IPressureInfoHandler Get(IVehiclePressureDefaults defaults, IVehicleStandard standards);
    }
}
