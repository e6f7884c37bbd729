/*
 * Carries one settable integer, FleetVehicleDefaultId, for use as a small result object.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    internal class ValidateNoOtherPolicyDetailExistsResult
    {
        public int FleetVehicleDefaultId { get; set; }
    }
}
