/*
 * Turns an optional pressure unit into the short text label shown beside a pressure value in
 * MvvmCross bindings, with the typed base class passing the bound value in as a PressureUnit?. No
 * conversion from a label back to a unit is defined in this class.
 */
using System;
using System.Globalization;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class PressureUnitValueConverter : MvxValueConverter<PressureUnit?, string>
    {
        /// <summary>
        /// Returns the unit label. Null or an unlisted unit gives an empty string.
        /// </summary>
        protected override string Convert(PressureUnit? value, Type targetType, object parameter,
            CultureInfo culture)
        {
            string result = string.Empty;

            if (value.HasValue)
            {
                switch (value.Value)
                {
                    // The labels are fixed strings and the culture argument is never read, so
                    // every culture gets the same text, with kPa keeping its capital P.
                    case PressureUnit.Psi:
                        result = "psi";
                        break;
                    case PressureUnit.Bar:
                        result = "bar";
                        break;
                    case PressureUnit.Kpa:
                        result = "kPa";
                        break;
                }
            }

            return result;
        }
    }
}
