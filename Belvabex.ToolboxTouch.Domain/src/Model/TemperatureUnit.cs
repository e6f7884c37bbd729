/*
 * Values 1 to 3, each with a resource code and a one-letter Abbreviation: C, F or K. No member is
 * 0.
 */
using Belvabex.ToolboxTouch.Domain.Attributes;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum TemperatureUnit
    {
        [Description(ResourceCode = "UOMTemperatureCelsius", Abbreviation = "C")]
        Celsius = 1,

        [Description(ResourceCode = "UOMTemperatureFahrenheit", Abbreviation = "F")]
        Fahrenheit = 2,

        [Description(ResourceCode = "UOMTemperatureKelvin", Abbreviation = "K")]
        Kelvin = 3
    }
}
