/*
 * Builds bool-keyed lookup tables of Android color values from the shared ToolboxColors hex
 * strings. Each member parses two colors and hands the pair to DictionaryConversionHelper.ForBool.
 */
using Android.Graphics;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Colors;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Droid.App.Helper
{
    public static class AndroidDictionaryConversionHelper
    {
        /// <summary>
        /// Expression-bodied property, so each read builds new filters and a new dictionary. SrcIn
        /// tints an icon's opaque pixels with the color and keeps its alpha shape.
        /// </summary>
        public static IDictionary<bool, PorterDuffColorFilter> ColorFilter_BluetoothConnectionStatus => DictionaryConversionHelper.ForBool(
            new PorterDuffColorFilter(Color.ParseColor(new ToolboxColors().BluetoothConnectedColor), PorterDuff.Mode.SrcIn),
            new PorterDuffColorFilter(Color.ParseColor(new ToolboxColors().BluetoothDisconnectedColor), PorterDuff.Mode.SrcIn));

        /// <summary>
        /// Pairs the parsed blue indicator color with Transparent, so a button background can be
        /// looked up by a flag.
        /// </summary>
        public static IDictionary<bool, Color> ForButtonBackground()
        {
            var color = new ToolboxColors();
            return DictionaryConversionHelper.ForBool(Color.ParseColor(color.BlueIndicator), Color.Transparent);
        }
    }
}
