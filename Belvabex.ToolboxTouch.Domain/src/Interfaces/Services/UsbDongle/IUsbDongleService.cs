/*
 * Base contract for USB dongle services: connect asynchronously, disconnect, and refresh the
 * attach status, with separate events reporting connection and attachment changes as booleans.
 */
namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services.UsbDongle;

using System;
using System.Threading.Tasks;

public interface IUsbDongleService
{
    bool IsDongleConnected { get; }

    bool IsDongleAttached { get; set; }

    Task<bool> ConnectToDongleAsync();

    void DisconnectDongle();

    void UpdateDongleAttachStatus();

    event EventHandler<bool> DongleConnectionStatusChanged;

    event EventHandler<bool> DongleAttachedStatusChanged;
}
