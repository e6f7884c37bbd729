/*
 * Kilometers is 0 and therefore the default value; Miles is 1. Each carries a resource code for
 * its abbreviation.
 */
using Belvabex.ToolboxTouch.Domain.Attributes;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum MileageUnit
    {
        [Description(ResourceCode = "KilometerAbbreviation")]
        Kilometers = 0,
        [Description(ResourceCode = "MilesAbbreviation")]
        Miles = 1
    }
}
