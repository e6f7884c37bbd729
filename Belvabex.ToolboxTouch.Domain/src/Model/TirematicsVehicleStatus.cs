/*
 * Unknown is set to -1, and the implicit values count up from there: Missing is 0 and therefore
 * the default, InYard is 1 and OutOfYard is 2.
 */
using Belvabex.ToolboxTouch.Domain.Attributes;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum TirematicsVehicleStatus
    {
        [Description(ResourceCode = "Unknown")]
        Unknown = -1,

        [Description(ResourceCode = "Missing")]
        Missing,

        [Description(ResourceCode = "InYard")]
        InYard,

        [Description(ResourceCode = "OutOfYard")]
        OutOfYard
    }
}
