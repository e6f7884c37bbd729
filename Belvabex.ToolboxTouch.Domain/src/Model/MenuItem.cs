using System;
using Belvabex.ToolboxTouch.Domain.Validation;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Navigation menu entry with an icon glyph and a target page.
    /// </summary>
    public sealed class MenuItem
    {
        public string Label { get; set; }
        public string DisplayedImage { get; set; }
        public string Glyph { get; set; }
        public char GlyphAsChar
        {
            get
            {
                // Strips HTML entity markers and parses hex, so "&#xE700;" gives char 0xE700; a
                // null or non-hex Glyph throws.
                return (char)Convert.ToInt32(Glyph.Trim(new char[] { '&', '#', 'x', 'X', ';' }), 16);
            }
        }

        public object Arguments { get; set; }
        public Type DestinationPage { get; set; }
        public bool UseFullPage { get; set; }
    }
}
