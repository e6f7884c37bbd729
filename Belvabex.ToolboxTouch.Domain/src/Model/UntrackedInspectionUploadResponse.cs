/*
 * Pairs the shared outcome fields with both an upload record and an inspection result.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class UntrackedInspectionUploadResponse : ResponseResult
    {
        public UntrackedInspectionUpload untrackedInspectionUpload { get; set; }
        public UntrackedInspectionResult untrackedInspectionResult { get ; set; }
    }
}
