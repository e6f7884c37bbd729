namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Sensor states as stored in TirematicsSensor.Status (same numbers as Enums.TirematicsSensorStatus).
    /// </summary>
    public enum TirematicsSensorTyreIdDesiredAction
    {
        InStock = 1,
        Installed = 2
    }
}
