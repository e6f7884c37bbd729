/*
 * Result type that tells the caller whether a new vehicle was created.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection
{
    public class UntrackedInspectionVehiclesResult
    {
        public bool IsNewVehicleCreated { get; set; }
    }
}
