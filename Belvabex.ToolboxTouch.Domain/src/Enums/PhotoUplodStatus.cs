namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// Upload state of a stored photo; the name (ToString) is what is stored in the Status column.
    /// </summary>
    public enum PhotoUplodStatus
    {
        New,
        FileCreate,
        Pending,
        Initialize,
        Processing,
        NotSynced,
        UploadFailed
    }
}
