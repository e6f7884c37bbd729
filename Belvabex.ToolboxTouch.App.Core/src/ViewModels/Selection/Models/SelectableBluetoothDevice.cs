/*
 * Wraps a BluetoothDevice so it can be shown in a selection list, using the device's Name as the
 * display text and leaving Id to the base Selectable.
 */
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableBluetoothDevice : Selectable
    {
        readonly BluetoothDevice bluetoothDevice;

        public SelectableBluetoothDevice(BluetoothDevice bluetoothDevice)
        {
            this.bluetoothDevice = bluetoothDevice;
        }

        public override string DisplayText => bluetoothDevice.Name;
    }
}
