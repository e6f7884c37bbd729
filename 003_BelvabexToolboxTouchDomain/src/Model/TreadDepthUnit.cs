using Belvabex.ToolboxTouch.Domain.Attributes;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Tread depth units with their label resources; the numbers are fixed.
    /// </summary>
    public enum TreadDepthUnit
    {
        [Description(ResourceCode = "mmTouch")]
        Millimeters = 0,

        [Description(ResourceCode = "rpt_YC-32nds")]
        ThirtySeconds = 1,

        [Description(ResourceCode = "in")]
        Inches = 2,

        // Names used by callers elsewhere in the app; they come after the values above and have no
        // description or sort order of their own.
        DecimalInches,
        Inch,
        Inches32nd,
        Millimeter,
        Mm
    }
}
