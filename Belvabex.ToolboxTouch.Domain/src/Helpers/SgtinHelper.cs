using System.Globalization;
using System.Text.RegularExpressions;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Helpers
{
    /// <summary>
    /// Reads tyre numbers from SGTIN tag codes and from the patch part of laser codes.
    /// </summary>
    public static class SgtinHelper
    {
        /// <summary>
        /// Decodes a 24-hex-digit SGTIN-96 code. The result is Sgtin's shared instance, so a later
        /// parse overwrites it; IsValid is false for anything that is not such a code.
        /// </summary>
        public static Sgtin ParseSGTIN(string code)
        {
            var sgtin = Sgtin.getInstance();
            if (string.IsNullOrWhiteSpace(code))
            {
                sgtin.IsValid = false;
                return sgtin;
            }

            code = code.Trim();
            if (!Regex.IsMatch(code, "^[0-9A-Fa-f]{24}$"))
            {
                sgtin.IsValid = false;
                return sgtin;
            }

            return sgtin.ParseSgtin(code);
        }

        /// <summary>
        /// The tyre number held by the patch part of a laser code: the serial number when the
        /// patch is a hex SGTIN code, otherwise the patch text itself (trimmed). Null for empty.
        /// </summary>
        public static string ParsePatches(string patch)
        {
            if (string.IsNullOrWhiteSpace(patch))
                return null;

            patch = patch.Trim();
            var sgtin = ParseSGTIN(patch);
            if (sgtin.IsValid)
                return sgtin.SerialNumber.ToString(CultureInfo.InvariantCulture);

            return patch;
        }
    }
}
