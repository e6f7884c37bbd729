/*
 * Plain holder for one untracked inspection photo with its mounting position, description,
 * condition and casing texts.
 */
namespace Belvabex.ToolboxTouch.App.Core.Models.UntrackedInspection
{
    public class UntrackedInspectionPhotoItem
    {
        public string PhotoPath { get; set; }
        public string MountingPositionCode { get; set; }
        public string MountingPositionCodeDescription { get; set; }
        public string Condition { get; set; }
        public string Casing { get; set; }
    }
}
