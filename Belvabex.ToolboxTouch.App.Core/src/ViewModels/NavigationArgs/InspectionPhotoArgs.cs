/*
 * Identifies an inspection and a mounting position code for the inspection photo page.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class InspectionPhotoArgs
    {
        public int SelectedInspectionId { get; set; }
        public string MountingPositionCode { get; set; }
    }
}
