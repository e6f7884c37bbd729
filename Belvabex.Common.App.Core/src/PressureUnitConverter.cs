/*
 * Converts pressures between bar, psi and kilopascals through the UnitsNet Pressure type and
 * formats them as text per unit. Each ConvertFrom method builds a Pressure from its source unit
 * and reads the target unit back, returning null when either input is missing. The string overload
 * of ConvertFromBar chains the numeric conversion with FormatPressureValueToString, which keeps
 * two decimals for bar and whole numbers for psi and kPa.
 */
using System;
using System.Globalization;
using Belvabex.ToolboxTouch.Domain.Model;
using UnitsNet;

namespace Belvabex.Common.App.Core
{
    [Obsolete("This class logics are move to PressureUnitConverterService class")]
	public class PressureUnitConverter
	{
		public static string ConvertFromBar(double? sensorPressure, PressureUnit? targetUnit, CultureInfo culture)
		{
			if(!sensorPressure.HasValue || !targetUnit.HasValue) {
				return null;
			}

			var returnValue = ConvertFromBar(sensorPressure, targetUnit);
			if(!returnValue.HasValue) {
				return null;
			}

			return FormatPressureValueToString(returnValue, targetUnit, culture);
		}


		public static string FormatPressureValueToString(double? returnValue, PressureUnit? targetUnit, CultureInfo culture)
		{
			if (!returnValue.HasValue || !targetUnit.HasValue)
			{
				return null;
			}

			string returnText = String.Empty;
			switch (targetUnit.Value)
			{
				case PressureUnit.Bar:
					// Example: 2.5 bar formats as "2.50", or "2,50" with a comma-decimal culture.
					returnText = returnValue.Value.ToString("0.00", culture);
					break;
				case PressureUnit.Psi:
				case PressureUnit.Kpa:
					//adding zero format to trim off trailing digits e.g. previously 32.0 PSI, but now 32
					returnText = returnValue.Value.ToString("0", culture);
					break;
			}
			// A unit not matched by the switch gives empty text rather than null.
			return returnText;
		}

		public static double? ConvertFromBar(double? sensorPressure, PressureUnit? targetUnit)
		{
			if (!sensorPressure.HasValue || !targetUnit.HasValue)
			{
				return null;
			}

			var tempDbl = sensorPressure.Value;
			// Example: 2 bar reads back as 200 kPa or about 29.01 psi.
			var rawValue = Pressure.FromBars(tempDbl);

			switch (targetUnit.Value)
			{
				case PressureUnit.Bar:
					tempDbl = rawValue.Bars;
					break;

                case PressureUnit.Kpa:
                    tempDbl = rawValue.Kilopascals;
                    break;

                case PressureUnit.Psi:
					tempDbl = rawValue.PoundsForcePerSquareInch;
					break;
			}
			// A target unit not matched by the switch returns the input value unconverted.
			return tempDbl;
		}

		public static double? ConvertFromPsi(double? sensorPressure, PressureUnit? targetUnit)
		{
			if (!sensorPressure.HasValue || !targetUnit.HasValue)
			{
				return null;
			}

			var tempDbl = sensorPressure.Value;
			// Example: 30 psi gives about 2.07 bar or 206.84 kPa.
			var rawValue = Pressure.FromPoundsForcePerSquareInch(tempDbl);

			switch (targetUnit.Value)
			{
				case PressureUnit.Bar:
					tempDbl = rawValue.Bars;
					break;

				case PressureUnit.Kpa:
					tempDbl = rawValue.Kilopascals;
					break;

				case PressureUnit.Psi:
					tempDbl = rawValue.PoundsForcePerSquareInch;
					break;
			}
			return tempDbl;
		}

		public static double? ConvertFromKpa(double? sensorPressure, PressureUnit? targetUnit)
		{
			if (!sensorPressure.HasValue || !targetUnit.HasValue)
			{
				return null;
			}

			var tempDbl = sensorPressure.Value;
			// Example: 250 kPa gives 2.5 bar or about 36.26 psi.
			var rawValue = Pressure.FromKilopascals(tempDbl);

			switch (targetUnit.Value)
			{
				case PressureUnit.Bar:
					tempDbl = rawValue.Bars;
					break;

				case PressureUnit.Kpa:
					tempDbl = rawValue.Kilopascals;
					break;

				case PressureUnit.Psi:
					tempDbl = rawValue.PoundsForcePerSquareInch;
					break;
			}
			return tempDbl;
		}


	}
}
