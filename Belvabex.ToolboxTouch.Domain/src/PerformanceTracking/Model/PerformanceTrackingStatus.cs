/*
 * Tracking states with explicit values 0 to 5: not started, stopped, or started with registration
 * or fitment progress.
 */
namespace Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model
{
    public enum PerformanceTrackingStatus
    {
        NotStarted = 0,
        Stopped = 1,
        StartedRegistration = 2,
        StartedRegistrationComplete = 3,
        StartedFitmentIncomplete = 4,
        StartedFitmentComplete = 5
    }
}
