/*
 * Pairs a photo path with its condition text for a report.
 */
namespace Belvabex.ToolboxTouch.App.Core.Models.ScrappedInspection
{
    public class ScrappedInspectionPhotoReportItem
    {
        public string PhotoPath { get; set; }
        public string Condition { get; set; }
    }
}
