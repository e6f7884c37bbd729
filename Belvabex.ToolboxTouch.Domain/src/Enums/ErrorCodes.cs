namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// Error codes put in Result.ErrorCode by local saves.
    /// </summary>
    public enum ErrorCodes
    {
        SaveInspection = 1,
        MountedTireNotFound = 2
    }
}
