/*
 * Exposes recommended, minimum and mismatch pressure limits and checks readings against them.
 * Single readings are passed as decimal, while the mismatch check compares two doubles.
 */
namespace Belvabex.ToolboxTouch.App.Core.Helper.PressureInfo.Interface
{
    public interface IPressureInfoHandler
    {
        double? RecommendedPressure { get; }

        double? MinPSI { get; }

        double? MaxPressureMismatch { get; }

        bool IsCritical(decimal pressure);

        bool IsWarning(decimal pressure);

        bool HasPressureMismatch(double pressure, double dualPressure);

        bool IsEqualOrAboveUpperLimit(decimal pressure);
    }
}
