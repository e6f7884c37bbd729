namespace Belvabex.ToolboxTouch.Domain.Data
{
    /// <summary>
    /// Tables whose photos are uploaded; the name (ToString) is stored with the photo.
    /// </summary>
    public enum PhotoUploadTable
    {
        Fleet,
        ScrappedInspectionPhotos,
        NewTireProductpending,
        RetreadProductPending
    }
}
