/*
 * Turns a scanned QR string into one value, ScanResult, and picks the parser by request type:
 * tracked tire numbers go through SgtinHelper, and sensor ids go through regexes. All parsing
 * happens in the constructor. Any exception leaves ScanResult null, and IsScanSuccessful is true
 * only for a non-empty result.
 */
using System;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class QRScanResultModel
    {
        public QRScanResultModel(string qrCode, QRScanRequestType requestType)
        {
            // Null or empty input is stored as it is, so IsScanSuccessful is false and no parsing
            // runs.
            if (string.IsNullOrEmpty(qrCode))
            {
                ScanResult = qrCode;
                return;
            }

            try
            {
                switch (requestType)
                {
                    case QRScanRequestType.ScanTrackedTireNumber:
                        ParseTireNumberFromResultCode(qrCode);
                        break;
                    case QRScanRequestType.ScanTirematicsSensor:
                        ParseSensorIdFromResultCode(qrCode);
                        break;
                    // Other request types throw here, and the catch below turns that into a null
                    // result.
                    default:
                        throw new NotImplementedException();
                }
            }
            catch (Exception)
            {             
                ScanResult = null;
            }
        }

        public string ScanResult { get; private set; }

        public bool IsScanSuccessful => !string.IsNullOrEmpty(ScanResult);

        private void ParseTireNumberFromResultCode(string qrCode)
        {
            // Splitting a non-empty string always gives at least one part. When there are several
            // parts, only the one at index 1 is parsed and any later parts are ignored.
            var sgtinCodes = qrCode.Split('-');
            if (sgtinCodes.Length == 1)
            {
                //Laser Code has only DataMatrix Pattern, no pecth code. (test Barcode: 00095G2450012)
                var sgtin = SgtinHelper.ParseSGTIN(sgtinCodes[0]);
                // An invalid SGTIN leaves ScanResult null, so the scan counts as failed.
                if (sgtin.IsValid)
                {
                    ScanResult = sgtin.SerialNumber.ToString();
                }
            }
            else if (sgtinCodes.Length > 1)
            {
                //Laser Code has Both DataMatrixPattern and SGTIN pattern.(test Barcode: 090588500703RAX62003UCG2W7-95G2410011)
                ScanResult = SgtinHelper.ParsePatches(sgtinCodes[1]); //Parse SGTIN91 Code here
            }
        }

        private void ParseSensorIdFromResultCode(string qrCode)
        {
            // An 8-character code must be 00 followed by six word characters, so "00A1B2C3" yields
            // the whole string. Other codes must look like "ID:AB12,PN:X,PD:Y", which yields
            // "AB12".
            ScanResult = qrCode.Length == 8 ? ParseSensorId(qrCode, @"^(00\w{6})$") : ParseSensorId(qrCode, @"^ID:(.+),PN:.+,PD:.+"); 
        }

        private string ParseSensorId(string qrCode, string regexPattern)
        {
            string sensorId = string.Empty;
            var x = new System.Text.RegularExpressions.Regex(regexPattern);
            var m = x.Match(qrCode);
            // Both patterns have exactly one capture group, so Groups.Count is 2 on a match. A
            // mismatch returns an empty string, which IsScanSuccessful treats as failure.
            if (m.Success && m.Groups.Count == 2)
                sensorId = m.Groups[1].Value;
            return sensorId;
        }
    }
}
