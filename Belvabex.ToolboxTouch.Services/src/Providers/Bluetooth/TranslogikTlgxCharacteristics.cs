/*
 * Groups three fixed UUID strings, one service and two characteristics, as constants readable only
 * inside this assembly.
 */
namespace Belvabex.ToolboxTouch.Services.Providers.Bluetooth
{
    public static class TranslogikTlgxCharacteristics
    {
        internal const string SERVICE_UUID = "49535343-FE7D-4AE5-8FA9-9FAFD205E455";
        internal const string RX_UUID = "49535343-1E4D-4BD9-BA61-23C647249616";
        internal const string TX_UUID = "49535343-8841-43F4-A8D4-ECBE34729BB3";
    }
}
