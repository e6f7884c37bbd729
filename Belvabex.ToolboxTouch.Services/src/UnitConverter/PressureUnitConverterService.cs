/*
 * Converts a pressure reading in bar, psi or kilopascals into a chosen PressureUnit using the
 * UnitsNet Pressure quantity. Each of the three methods works the same way. It returns null when
 * either argument is null. Otherwise it builds a Pressure from the source value and reads the
 * property that matches the target unit. The class keeps no state, so the calls need no order.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.UnitConverter;
using Belvabex.ToolboxTouch.Domain.Model;
using UnitsNet;

namespace Belvabex.ToolboxTouch.Services.UnitConverter
{
    public class PressureUnitConverterService : IPressureUnitConverterService
    {
        /// <summary>
        /// A null pressure or a null unit gives null. A unit outside the three cases returns the
        /// input unchanged.
        /// </summary>
        public double? ConvertFromBar(double? sensorPressure, PressureUnit? targetUnit)
        {
            if (!sensorPressure.HasValue || !targetUnit.HasValue) return null;
            var result = sensorPressure.Value;
            var pressure = Pressure.FromBars(result);
            switch (targetUnit)
            {
                case PressureUnit.Bar:
                    // Bar to bar reads the value back through the Pressure object, so the result
                    // is the input value.
                    result = pressure.Bars;
                    break;
                case PressureUnit.Kpa:
                    // Example: 2.5 bar gives 250 kPa.
                    result = pressure.Kilopascals;
                    break;
                case PressureUnit.Psi:
                    // Example: 1 bar gives about 14.5 psi.
                    result = pressure.PoundsForcePerSquareInch;
                    break;
            }
            return result;
        }

        public double? ConvertFromPsi(double? sensorPressure, PressureUnit? targetUnit)
        {
            if (!sensorPressure.HasValue || !targetUnit.HasValue) return null;
            // The result starts as the raw psi value, so a target unit that the switch does not
            // list returns the input unconverted.
            var result = sensorPressure.Value;
            // Example: 30 psi gives about 2.07 bar or 206.8 kPa.
            var pressure = Pressure.FromPoundsForcePerSquareInch(result);
            switch (targetUnit)
            {
                case PressureUnit.Bar:
                    result = pressure.Bars;
                    break;
                case PressureUnit.Kpa:
                    result = pressure.Kilopascals;
                    break;
                case PressureUnit.Psi:
                    // Psi to psi reads back the input value.
                    result = pressure.PoundsForcePerSquareInch;
                    break;
            }
            return result;
        }

        public double? ConvertFromKpa(double? sensorPressure, PressureUnit? targetUnit)
        {
            if (!sensorPressure.HasValue || !targetUnit.HasValue) return null;
            // The result starts as the raw kPa value, so a target unit that the switch does not
            // list returns it unconverted.
            var result = sensorPressure.Value;
            // Example: 250 kPa gives 2.5 bar.
            var pressure = Pressure.FromKilopascals(result);
            switch (targetUnit)
            {
                case PressureUnit.Bar:
                    result = pressure.Bars;
                    break;
                case PressureUnit.Kpa:
                    result = pressure.Kilopascals;
                    break;
                case PressureUnit.Psi:
                    // Example: 100 kPa gives about 14.5 psi, since 100 kPa is 1 bar.
                    result = pressure.PoundsForcePerSquareInch;
                    break;
            }
            return result;
        }
    }
}
