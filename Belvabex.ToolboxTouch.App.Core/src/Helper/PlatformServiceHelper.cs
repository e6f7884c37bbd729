/*
 * Builds the custom-scheme URI that hands off to an external scanning app, passing a return
 * scheme, partner fields and a request-specific uid.
 */
using Belvabex.ToolboxTouch.Domain.Enums;
using System;
using System.Text;

namespace Belvabex.ToolboxTouch.App.Core.Helper
{
    public class PlatformServiceHelper
    {
        #region ScannectUri

        public static Uri GenerateScannectUri(QRScanRequestType requestType)
        {
            // The uid value is 120 for TireTread requests and 150 for every other request type.
            // Because it is a byte, Append writes it as decimal digits.
            var wiperPressureSetting = requestType == QRScanRequestType.TireTread 
                ? (byte)120 
                : (byte)150;
            var uriBuilder = new StringBuilder();
            uriBuilder.Append("scannect");
            uriBuilder.Append("://");
            uriBuilder.Append("scan");
            uriBuilder.Append("?");
            uriBuilder.Append("returnUrlScheme");
            uriBuilder.Append("=");
            uriBuilder.Append("toolbox");
            uriBuilder.Append("&");
            uriBuilder.Append("returnUrlBase");
            uriBuilder.Append("=");
            uriBuilder.Append("base");
            uriBuilder.Append("&");
            uriBuilder.Append("partnerId");
            uriBuilder.Append("=");
            uriBuilder.Append("YOUR_PARTNER_ID");
            uriBuilder.Append("&");
            uriBuilder.Append("partnerAppName");
            uriBuilder.Append("=");
            // The app name is sent as Base64 of its UTF-8 bytes. Any '+', '/' or '=' in the Base64
            // is appended unescaped.
            uriBuilder.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes("Belvabex IntelliTire")));
            uriBuilder.Append("&");
            uriBuilder.Append("uid");
            uriBuilder.Append("=");
            uriBuilder.Append(wiperPressureSetting);
            // The Uri constructor throws UriFormatException if the assembled text is not a valid
            // absolute URI.
            return new Uri(uriBuilder.ToString());
        }

        #endregion
    }
}
