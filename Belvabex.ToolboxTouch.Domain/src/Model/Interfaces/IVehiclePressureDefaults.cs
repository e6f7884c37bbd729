/*
 * Optional pressure thresholds: warning and critical limits as bytes (0 to 255), and mismatch and
 * across-axle differences as doubles.
 */
namespace Belvabex.ToolboxTouch.Domain.Model.Interfaces
{
    public interface IVehiclePressureDefaults
    {
        byte? WarningLimit { get; set; }
        byte? CriticalLimit { get; set; }
        double? MaxPressureMismatch { get; set; }
        double? PressureDiffAcrossAxle { get; set; }
    }
}
