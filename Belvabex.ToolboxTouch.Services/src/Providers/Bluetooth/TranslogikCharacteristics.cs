[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Belvabex.ToolboxTouch.Droid.App")]

namespace Belvabex.ToolboxTouch.Services.Providers.Bluetooth
{
    /// <summary>
    /// GATT service and characteristic identifiers used to talk to the tread depth gauge over BLE.
    /// </summary>
    public static class TranslogikCharacteristics
    {
        // BLE services
        internal const string SERVICE_UUID = "DA2B84F1-6279-48DE-BDC0-AFBEA0226079";

        // BLE Characteristic for device information
        //
        // Where fields are:
        //  * Max [u16]: Max Bluetooth Packet Length that can be sent/received by the device
        //  * HwId [u32]: Hardware ID of the device (unique identifier)
        //  * FwRev [u16]: Firmware Version of the device
        //  * CommBufSize [u32]: Communication Buffer Size of the device
        //  * Mode [u8]: `Mode`
        internal const string INFO_UUID = "99564A02-DC01-4D3C-B04E-3BB1EF0571B2";

        // BLE characteristic for set/get process mode
        internal const string MODE_UUID = "A87988B9-694C-479C-900E-95DFA6C00A24";
        /// <summary>
        /// Remote Side -> Local Side: Local side is ready to receive data
        /// </summary>
        internal const string CTS_UUID = "0A1934F5-24B8-4F13-9842-37BB167C6AFF";

        /// <summary>
        /// Local Side -> Remote Side: Local side is ready to receive data
        /// </summary>
        internal const string RTS_UUID = "FDD6B4D3-046D-4330-BDEC-1FD0C90CB43B";

        //data handoff to translogik
        internal const string RX_UUID = "18CDA784-4BD3-4370-85BB-BFED91EC86AF";

        /// <summary>
        /// Carries data from the gauge to the app, paired with RX_UUID for the other direction.
        /// </summary>
        internal const string TX_UUID = "BF03260C-7205-4C25-AF43-93B1C299D159";

        /// <summary>
        /// Translogik-specific mode constants
        /// </summary>
        internal static class Mode
        {
            internal const int Idle = 0;
            internal const int Data = 1;
            internal const int RemoteCommand = 2;
            internal const int FirmwareUpdate = 4;
        }
    }
}
