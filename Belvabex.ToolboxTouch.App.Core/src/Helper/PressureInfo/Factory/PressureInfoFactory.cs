/*
 * Picks the pressure info handler for a vehicle: one based on minimum PSI when the standard
 * defines MinPSI, otherwise a percentage-based one.
 */
using Belvabex.ToolboxTouch.App.Core.Helper.PressureInfo.Handlers;
using Belvabex.ToolboxTouch.App.Core.Helper.PressureInfo.Interface;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.App.Core.Helper.PressureInfo.Factory
{
    public class PressureInfoFactory : IPressureInfoFactory
    {
        public IPressureInfoHandler Get(IVehiclePressureDefaults defaults, IVehicleStandard standards)
        {
            // standards must not be null. Both handler types receive the same defaults and
            // standards.
            if (!standards.MinPSI.HasValue)
            {
                return new PercentageBasedInfoHandler(defaults, standards);
            }

            return new MinPSIBasedInfoHandler(defaults, standards);
        }
    }
}
