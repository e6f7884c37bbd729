/*
 * The fleet id and fleet visit id passed to the fleet visit details page.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class FleetVisitDetailsArgs
    {
        public int FleetId { get; set; }
        public int FleetVisitId { get; set; }
    }
}
