/*
 * Holds the lookup data that condition evaluation reads: candidate standards, defaults and the
 * damage list. Standard is the single standard in use, and the counting code reassigns it for each
 * tire's axle before evaluating that tire.
 */
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods
{
    public class VehicleConditionLookups
    {
        public VehicleConditionLookups()
        {
        }
        public VehicleConditionLookups(IEnumerable<IVehicleStandard> standards, IVehicleDefaults defaults, List<Damage> damages)
        {
            Standards = standards;
            Defaults = defaults;
            Damages = damages;
        }
        public IEnumerable<IVehicleStandard> Standards { get; set; }

        public IVehicleStandard Standard { get; set; }

        public IVehicleDefaults Defaults { get; set; }

        public List<Damage> Damages { get; set; }
    }
}
