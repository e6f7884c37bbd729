/*
 * Groups string constants for Font Awesome 5: font family names in Fonts and single-character
 * glyph strings in Icons. A glyph shows as its icon only when the text is drawn with a font from
 * Fonts that contains that code point.
 */
namespace Belvabex.Common.App.Core.Fonts
{
    public static class FontAwesome
    {
        public static class Fonts
        {
            /// <summary>
            /// These must match the fonts' registered family names exactly; they are plain strings,
            /// so a typo shows up only at run time.
            /// </summary>
            public const string Brands = "FontAwesome5Brands-Regular";

            public const string Light = "FontAwesome5Pro-Light";

            public const string Regular = "FontAwesome5Pro-Regular";

            public const string Solid = "FontAwesome5Pro-Solid";
        }

        public static class Icons
        {
            /// <summary>
            /// Each constant is one UTF-16 character written as a Unicode escape. New entries
            /// should keep that form, and the code point must exist in the font used to draw it.
            /// </summary>
            public const string ArrowLeft = "\uF060";
            public const string Bars = "\uF0C9";
            public const string Bluetooth_B = "\uF294";
            public const string Camera = "\uF030";
            public const string Check = "\uF00C";
            public const string ChevronDoubleRight = "\uF324";
            public const string Cog = "\uF013";
            public const string Comment_Alt_Edit = "\uF4A4";
            public const string Comment_Alt_Plus = "\uF4A8";
            public const string Download = "\uF019";
            public const string Edit = "\uF044";
            public const string Ellipsis_H = "\uF141";
            public const string Exclamation_Circle = "\uF06A";
            public const string Exclamation_Triangle = "\uF071";
            public const string External_Link = "\uF35D";
            public const string Filter = "\uF0B0";
            public const string Images = "\uF302";
            public const string LightBulbExclamation = "\uF671";
            public const string Lock_Close = "\uF023";
            public const string Lock_Open = "\uF3C1";
            public const string Pencil_Alt = "\uF303";
            public const string QRCode = "\uF029";
            public const string Signal_Stream = "\uF8DD";
            public const string Sync = "\uF021";
            public const string Times = "\uF00D";
        }
    }
}
