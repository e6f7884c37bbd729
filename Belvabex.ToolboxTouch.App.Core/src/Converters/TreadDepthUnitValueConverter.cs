/*
 * Turns an optional tread depth unit into the short text label shown beside a depth value in
 * MvvmCross bindings, with the typed base class passing the bound value in as a TreadDepthUnit?.
 * No conversion from a label back to a unit is defined in this class.
 */
using System;
using System.Globalization;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class TreadDepthUnitValueConverter : MvxValueConverter<TreadDepthUnit?, string>
    {
        /// <summary>
        /// Returns the unit label. Null or an unlisted unit gives an empty string.
        /// </summary>
        protected override string Convert(TreadDepthUnit? value, Type targetType, object parameter,
            CultureInfo culture)
        {
            string result = string.Empty;

            if (value.HasValue)
            {
                // The culture argument is never read, so each unit gets the same label in every
                // culture.
                switch (value.Value)
                {
                    case TreadDepthUnit.Millimeters:
                        result = "mm";
                        break;
                    // This label is written with digits, as 32nds, rather than spelling out the
                    // enum name.
                    case TreadDepthUnit.ThirtySeconds:
                        result = "32nds";
                        break;
                    case TreadDepthUnit.Inches:
                        result = "inch";
                        break;
                }
            }

            return result;
        }
    }
}
