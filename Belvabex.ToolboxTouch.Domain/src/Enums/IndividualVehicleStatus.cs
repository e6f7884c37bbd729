namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// State of a registered vehicle.
    /// </summary>
    public enum IndividualVehicleStatus
    {
        Active = 1,
        Inactive = 2
    }
}
