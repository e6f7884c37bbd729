/*
 * Contract for converting a tread depth given in millimetres, decimal inches or Inches32 into a
 * target unit; the input and unit are required, but the result may be null.
 */
namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services.UnitConverter;

using Model;

public interface ITreadDepthUnitConverterService
{
    double? ConvertFromMilliMeter(double treadDepth, TreadDepthUnit targetUnit);

    double? ConvertFromDecimalInches(double treadDepth, TreadDepthUnit targetUnit);

    double? ConvertFromInches32(double treadDepth, TreadDepthUnit targetUnit);
}
