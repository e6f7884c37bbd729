namespace Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model
{
    /// <summary>
    /// Zero means eligible; any other value names which reading must exceed the previous one.
    /// </summary>
    public enum PerformanceTrackingOdometerSaveEligibility
    {
        Eligible = 0,
        HoursMustBeGreaterThanPrevious,
        MileageMustBeGreaterThanPrevious,
        MileageAndHoursMustBeGreaterThanPrevious,

        // Names used by callers elsewhere in the app; they come after the values above and have no
        // description or sort order of their own.
        HoursNotInRange,
        MileageAndHoursNotInRange,
        MileageNotInRange,
        Valid
    }
}
