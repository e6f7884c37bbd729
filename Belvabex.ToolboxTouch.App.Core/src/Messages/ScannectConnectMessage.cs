/*
 * Messenger message built from a scan response: when the sender is a ScannectResponse, its QR
 * result and request type are copied in.
 */
using Belvabex.ToolboxTouch.App.Core.Models;
using Belvabex.ToolboxTouch.Domain.Enums;
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.Messages
{
    public class ScannectConnectMessage : MvxMessage
    {
        public ScannectConnectMessage(object sender) : base(sender)
        {
            // Any other sender leaves ScannectResultCode null and ScannectRequestType at the
            // enum's default value.
            if (sender is ScannectResponse response)
            {
                ScannectResultCode = response.QrResult;
                ScannectRequestType = response.ScannectRequestType;
            }
        }
        
        public string ScannectResultCode { get; set; }
        public QRScanRequestType ScannectRequestType { get; set; }
    }
}
