/*
 * Averages two optional measurements, falling back to whichever one is present.
 */
namespace Belvabex.ToolboxTouch.App.Core.Helper
{
    public static class MathHelper
    {
        public static double? GetAverage(double? rtd1, double? rtd2)
        {
            // For example, 4.0 and 6.0 give 5.0.
            if (rtd1.HasValue && rtd2.HasValue)
            {
                double? sum = rtd1 + rtd2;
                double numberOfQuantities = 2;
                return sum / numberOfQuantities;
            }
            // With neither value present the result is null. With only one, that value is returned
            // unchanged, so (3.5, null) gives 3.5.
            if (!rtd1.HasValue && !rtd2.HasValue)
                return null;
            if (rtd1.HasValue && !rtd2.HasValue)
                return rtd1;
            if (!rtd1.HasValue && rtd2.HasValue)
                return rtd2;
            return null;
        }
    }
}
