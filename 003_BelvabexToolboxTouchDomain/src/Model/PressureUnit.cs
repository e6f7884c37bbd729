using Belvabex.ToolboxTouch.Domain.Attributes;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Pressure units with their label resources; the numbers are fixed.
    /// </summary>
    public enum PressureUnit
    {
        [Description(ResourceCode = "Psi")]
        Psi = 0,

        [Description(ResourceCode = "Bar")]
        Bar = 1,

        [Description(ResourceCode = "kPa")]
        Kpa = 2,

        // Names used by callers elsewhere in the app; they come after the values above and have no
        // description or sort order of their own.
        KPA,
        KiloPascal,
        PSI
    }
}
