/*
 * Success is 0. The failure reasons then count up in order, so the first greater-than-previous
 * check is 1, InternetConnection is 6 and OdometerReadingUsed is 7.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum OdometerReadingSaveStatus
    {
        Success = 0,
        TrackerOdometerEstimatedOdometerValueMustBeGreaterThanPrevious,
        TrackerOdometerOdometerValueMustBeGreaterThanPrevious,
        TrackerOdometerEstimatedOdometerValueMustBeSmallerThanNext,
        TrackerEstimatedOdometerReadingLimitExceeded,
        TrackerOdometerReadingLimitExceeded,
        InternetConnection,
        OdometerReadingUsed
    }
}
