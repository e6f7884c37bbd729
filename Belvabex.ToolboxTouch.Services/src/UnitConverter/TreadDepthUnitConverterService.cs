using Belvabex.ToolboxTouch.Domain.Interfaces.Services.UnitConverter;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Services.UnitConverter
{
    public class TreadDepthUnitConverterService : ITreadDepthUnitConverterService
    {
        /// <summary>
        /// Converts the mm in to different unit based on the target unit
        /// </summary>
        /// <param name="treadDepth">Tread depth in mm</param>
        /// <param name="targetUnit">Fleet settings unit</param>
        public double? ConvertFromMilliMeter(double treadDepth, TreadDepthUnit targetUnit)
        {
            // The result stays null for any unit that the switch does not list.
            double? result = null;
            switch (targetUnit)
            {
                case TreadDepthUnit.Millimeters:
                    result = treadDepth;
                    break;
                case TreadDepthUnit.ThirtySeconds:
                    result = ConverMilliMeterToInches32(treadDepth);
                    break;
                case TreadDepthUnit.Inches:
                    result = ConverMilliMeterToDecimalInches(treadDepth);
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Converts the decimal inches in to different unit based on the target unit
        /// </summary>
        /// <param name="treadDepth">Tread depth in decimal inches</param>
        /// <param name="targetUnit">Fleet settings unit</param>
        public double? ConvertFromDecimalInches(double treadDepth, TreadDepthUnit targetUnit)
        {
            double? result = null;
            switch (targetUnit)
            {
                case TreadDepthUnit.Millimeters:
                    result = ConverDecimalInchesToMilliMeter(treadDepth);
                    break;
                case TreadDepthUnit.ThirtySeconds:
                    result = ConverDecimalInchesToInches32(treadDepth);
                    break;
                case TreadDepthUnit.Inches:
                    result = treadDepth;
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Converts the 32nd inches in to different unit based on the target unit
        /// </summary>
        /// <param name="treadDepth">Tread depth in decimal 32nd inches</param>
        /// <param name="targetUnit">Fleet settings unit</param>
        public double? ConvertFromInches32(double treadDepth, TreadDepthUnit targetUnit)
        {
            double? result = null;
            switch (targetUnit)
            {
                case TreadDepthUnit.Millimeters:
                    result = ConverInches32ToMilliMeter(treadDepth);
                    break;
                case TreadDepthUnit.ThirtySeconds:
                    result = treadDepth;
                    break;
                case TreadDepthUnit.Inches:
                    result = ConverInches32ToDecimalInches(treadDepth);
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// 25.4 mm is one inch; for example, 12.7 mm gives 0.5 inches.
        /// </summary>
        private double ConverMilliMeterToDecimalInches(double value)
        {
            return value / 25.4;
        }

        /// <summary>
        /// For example, 12.7 mm gives 0.5 inches, which is 16 thirty-seconds.
        /// </summary>
        private double ConverMilliMeterToInches32(double value)
        {
            return (value / 25.4) * 32;
        }

        private double ConverDecimalInchesToMilliMeter(double value)
        {
            // For example, 0.5 inches gives 12.7 mm.
            return value * 25.4;
        }

        private double ConverDecimalInchesToInches32(double value)
        {
            // For example, 0.25 inches gives 8 thirty-seconds.
            return value * 32;
        }

        private double ConverInches32ToDecimalInches(double value)
        {
            // For example, 8 thirty-seconds gives 0.25 inches.
            return value / 32;
        }

        private double ConverInches32ToMilliMeter(double value)
        {
            // For example, 16 thirty-seconds gives 0.5 inches, which is 12.7 mm.
            return (value / 32) * 25.4;
        }
    }
}
