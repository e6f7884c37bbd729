namespace Belvabex.ToolboxTouch.Domain.Constants
{
    /// <summary>
    /// Tirematics sensor states as stored in TirematicsSensor.Status (the numbers of
    /// Enums.TirematicsSensorStatus).
    /// </summary>
    public static class SensorStatus
    {
        public const int InStock = 1;

        public const int Installed = 2;
    }
}
