namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Outcomes of saving fleet data to the server and locally.
    /// </summary>
    public class SaveError
    {
        public enum SaveStatus
        {
            Success = 0,
            UpdatedLocally,
            FailedToUpdate,
            FleetOutOfSync,
            FleetAssignedLayoutOutOfSync,
            FleetTruckSaveFailed,
            DuplicatePolicyName,
            DuplicatePolicyDetails
        }
    }
}
