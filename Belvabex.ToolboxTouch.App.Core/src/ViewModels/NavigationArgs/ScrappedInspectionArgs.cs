/*
 * The depot id and scrapped inspection group handed to the scrapped inspection page.
 */
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class ScrappedInspectionArgs
    {
        public int DepotId { get; set; }
        public ScrappedInspectionGroup ScrappedInspectionGroup { get; set; }
    }
}
