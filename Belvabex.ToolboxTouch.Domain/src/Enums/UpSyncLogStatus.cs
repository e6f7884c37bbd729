/*
 * Progress states of an upward sync log entry, numbered 1 to 6.
 */
namespace Belvabex.ToolboxTouch.Domain.Enums
{
    public enum UpSyncLogStatus
    {
        Initialize = 1,
        Accept = 2,
        Processing = 3,
        Processed = 4,
        Failed = 5,
        WebNotReceive = 6
    }
}
