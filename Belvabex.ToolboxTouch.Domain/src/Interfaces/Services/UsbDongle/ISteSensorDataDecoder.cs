/*
 * Turns a raw string received from a sensor into a SensorData object.
 */
namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services.UsbDongle;

using Belvabex.ToolboxTouch.Domain.Data;

public interface ISteSensorDataDecoder
{
    SensorData DecodeSensorData(string dataFromSensor);
}
