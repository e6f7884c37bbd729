/*
 * Unconfirmed is set to 0, so it is the default value; Resolved is 1 and NotPresent is 2. Each
 * carries a resource code.
 */
using Belvabex.ToolboxTouch.Domain.Attributes;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum TirematicsUserPredictiveFeedback
    {
        [Description(ResourceCode = "Unconfirmed")]
        Unconfirmed = 0,

        [Description(ResourceCode = "Resolved")]
        Resolved,

        [Description(ResourceCode = "NotPresent")]
        NotPresent
    }
}
