/*
 * Holds one sensor reading tied to a device, vehicle and mounting position; Pressure is kept as
 * text, and RSSI is nullable, so a reading can lack it.
 */
namespace Belvabex.ToolboxTouch.Domain.Data
{
    public class SensorData
    {
        public string SensorId { get; set; }
        public string DeviceId { get; set; }
        public string Pressure { get; set; }
        public int? RSSI { get; set; }
        public string MountingPosition { get; set; }
        public string VehicleNumber { get; set; }
        public string SecondaryValue { get; set; }
    }
}
