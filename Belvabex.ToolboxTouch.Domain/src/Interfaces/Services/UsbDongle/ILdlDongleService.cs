/*
 * Extends the dongle contract with asynchronous reads of sensor data, either for all sensors at
 * once or for one sensor found by its string id.
 */
namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services.UsbDongle;

using Belvabex.ToolboxTouch.Domain.Data;

using System.Collections.Generic;
using System.Threading.Tasks;

public interface ILdlDongleService : IUsbDongleService
{
    Task<IEnumerable<SensorData>> GetAllSensorDetailsAsync();

    Task<SensorData> GetSensorDetailAsync(string sensorId);
}
