namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Bluetooth device scanned in device
    /// </summary>
    public class BluetoothDevice
    {
        /// <summary>
        /// Only the scanned name is held.
        /// </summary>
        public string Name { get; set; }
    }
}
