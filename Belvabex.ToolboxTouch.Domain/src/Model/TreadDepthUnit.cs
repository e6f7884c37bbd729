/*
 * Millimeters is 0 and the default, ThirtySeconds is 1 and Inches is 2, each with a resource code
 * for its label.
 */
using Belvabex.ToolboxTouch.Domain.Attributes;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum TreadDepthUnit
    {
        [Description(ResourceCode = "mmTouch")]
        Millimeters = 0,

        [Description(ResourceCode = "rpt_YC-32nds")]
        ThirtySeconds = 1,

        [Description(ResourceCode = "in")]
        Inches = 2
    }
}
