/*
 * Picks one of two color objects depending on whether the bound value is null. WithColors builds
 * the map from null-ness to color, and Convert looks up the entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class NullToColorConverter : MvxValueConverter
    {
        Dictionary<bool, object> colorKeyPairs;
 
        protected NullToColorConverter(Dictionary<bool, object> colors)
        {
            this.colorKeyPairs = colors;
        }
 
        /// <summary>
        /// The argument order is the not-null color first, then the null color; the dictionary key
        /// true stands for null.
        /// </summary>
        public static NullToColorConverter WithColors(object isNotNullColor, object isNullColor)
        {
            var colors = new Dictionary<bool, object>()
            {
                { true, isNullColor },
                { false, isNotNullColor }
            };
 
            return new NullToColorConverter(colors);
        }
 
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isNull = (value == null);
            object colorPair;
            if (this.colorKeyPairs.TryGetValue(isNull, out colorPair))
            {
                return colorPair;
            }
 
            // Reached only when the map lacks the key; maps built by WithColors hold both keys.
            throw new KeyNotFoundException(string.Format("Color value not supplied for {0}", isNull));
        }
    }
}
