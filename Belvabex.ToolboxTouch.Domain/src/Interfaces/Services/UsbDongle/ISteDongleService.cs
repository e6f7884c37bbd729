/*
 * Extends the dongle contract with an event that delivers SensorData to subscribers as it arrives.
 */
namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services.UsbDongle;

using Belvabex.ToolboxTouch.Domain.Data;
using System;

public interface ISteDongleService : IUsbDongleService
{
    event EventHandler<SensorData> DataReceived;
}
