/*
 * Eligible (0), or which reading, hours, mileage or both, must exceed the previous one.
 */
namespace Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model
{
    public enum PerformanceTrackingOdometerSaveEligibility
    {
        Eligible = 0,
        HoursMustBeGreaterThanPrevious,
        MileageMustBeGreaterThanPrevious,
        MileageAndHoursMustBeGreaterThanPrevious
    }
}
