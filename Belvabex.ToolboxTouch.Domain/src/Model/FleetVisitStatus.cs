/*
 * Visit states 1 to 3, each with a resource code and a one-letter Code: N, P or C.
 */
using Belvabex.ToolboxTouch.Domain.Attributes;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum FleetVisitStatus
    {
        [Description(ResourceCode = "NotStarted", Code = "N")]
        NotStarted = 1,

        [Description(ResourceCode = "Pending", Code = "P")]
        Pending = 2,

        [Description(ResourceCode = "Completed", Code = "C")]
        Completed = 3
    }
}
