/*
 * Contract for converting a pressure reading given in bar, psi or kPa into a target unit; the
 * reading and the unit may both be null.
 */
namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services.UnitConverter;

using Model;

public interface IPressureUnitConverterService
{
    double? ConvertFromBar(double? sensorPressure, PressureUnit? targetUnit);

    double? ConvertFromPsi(double? sensorPressure, PressureUnit? targetUnit);

    double? ConvertFromKpa(double? sensorPressure, PressureUnit? targetUnit);
}
