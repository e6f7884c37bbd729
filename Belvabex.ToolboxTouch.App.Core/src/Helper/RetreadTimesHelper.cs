/*
 * Turns text into a retread count clamped to 1–20, or null when the text does not parse as a byte.
 */
namespace Belvabex.ToolboxTouch.App.Core.Helper
{
    public static class RetreadTimesHelper
    {
        public static byte? GetFormattedRetreadTimes(string value)
        {
            byte? retreadTimes = null;
            // byte.TryParse rejects empty, negative and above-255 input, so "-1" and "300" both
            // give null.
            if (!byte.TryParse(value, out var retread))
                return retreadTimes;

            // "0" gives 1, "25" gives 20, and "7" stays 7.
            if (retread < 1)
                retreadTimes = 1;
            else if (retread > 20)
                retreadTimes = 20;
            else retreadTimes = retread;

            return retreadTimes;
        }
    }
}
