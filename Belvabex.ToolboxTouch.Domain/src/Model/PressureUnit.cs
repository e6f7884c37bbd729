/*
 * Psi is 0 and the default, Bar is 1 and Kpa is 2, each with a resource code for display.
 */
using Belvabex.ToolboxTouch.Domain.Attributes;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum PressureUnit
    {
        [Description(ResourceCode = "Psi")]
        Psi = 0,

        [Description(ResourceCode = "Bar")]
        Bar = 1,

        [Description(ResourceCode = "kPa")]
        Kpa = 2
    }
}
