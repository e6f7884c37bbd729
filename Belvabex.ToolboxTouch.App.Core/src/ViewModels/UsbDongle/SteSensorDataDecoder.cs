/*
 * Turns a hex string from a sensor into a SensorData record by unescaping it, expanding it to a
 * string of bits and reading fixed bit fields. GetBinaryString does the byte work. GetSensorData
 * checks the length and a 3-bit header, then each TryGet helper checks a 6-bit marker before
 * reading its value. Bad input yields null rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.UsbDongle;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UsbDongle
{
    public class SteSensorDataDecoder : ISteSensorDataDecoder
    {
        private const int pressureMultiConst = 26;
        private const int pressureSubConst = 4990;
        private const int rssiNoiseConst = 322;

        public SensorData DecodeSensorData(string dataFromSensor)
        {
            SensorData sensorData = null;
            // Splits the input into two-character pairs, one per byte; a trailing odd character is
            // dropped.
            var pattern = ".{2}";
            try
            {
                var binaryString = GetBinaryString(dataFromSensor, pattern);
                var sensorData2 = GetSensorData(binaryString);
                if (sensorData2 != null)
                    sensorData = sensorData2;
            }
            catch (Exception)
            {
                return sensorData;
            }

            return sensorData;
        }

        private SensorData GetSensorData(string binaryString)
        {
            if (string.IsNullOrEmpty(binaryString)) return null;

            SensorData sensorData = null;
            string strSensorId = null;
            string strPressure = null;
            int? rssi = null;
            try
            {
                // At least 14 input bytes (112 bits) pass this check; the fields read below end at
                // bit 99.
                if (binaryString.Length < 108)
                    return sensorData;
                // The first three bits must read as 1 (binary 001), or the frame is not decoded.
                if (Convert.ToInt16(binaryString.Substring(0, 3), 2) != 1)
                    return sensorData;
                if (!TryGetSensorId(binaryString, out strSensorId))
                    return sensorData;
                if (!TryGetPressureValue(binaryString, out strPressure))
                    return sensorData;
                if (!TryGetRssiValue(binaryString, out rssi))
                    return sensorData;
            }
            catch (Exception)
            {
            }

            // Also reached when a step threw inside the try; a record is built only if an ID was
            // read, with whatever pressure and RSSI were read by then.
            if (!string.IsNullOrEmpty(strSensorId))
                sensorData = new SensorData
                {
                    SensorId = strSensorId,
                    Pressure = strPressure,
                    RSSI = rssi
                };
            return sensorData;
        }

        private static bool TryGetRssiValue(string binaryString, out int? rssi)
        {
            rssi = null;
            if (binaryString.Length <= 100) return false;
            // Bits 74–79 must hold 28 before the 10-bit value at bits 90–99 is read.
            var num = Convert.ToInt16(binaryString.Substring(74, 6), 2);
            if (num != 28) return false;

            var num1 = Convert.ToInt16(binaryString.Substring(90, 10), 2);
            // Integer arithmetic truncates: a raw value of 7 gives 7 * 322 = 2254, then 2254 / 100
            // = 22.
            rssi = num1 * rssiNoiseConst / 100;
            return true;
        }

        private bool TryGetPressureValue(string binaryString, out string strPressure)
        {
            strPressure = null;
            if (binaryString.Length <= 54) return false;
            // Bits 38–43 must hold 12 before the 10-bit value at bits 44–53 is read.
            var num1 = Convert.ToInt16(binaryString.Substring(38, 6), 2);
            if (num1 != 12) return false;

            // For example, a raw value of 200 gives (200 * 26 - 4990) / 1000.0 = 0.21; the text
            // uses the current culture's decimal separator.
            var num2 = (Convert.ToInt16(binaryString.Substring(44, 10), 2) * pressureMultiConst - pressureSubConst) /
                       1000.0;
            strPressure = num2.ToString();
            return true;
        }

        private bool TryGetSensorId(string binaryString, out string strSensorId)
        {
            strSensorId = null;
            if (binaryString.Length <= 35) return false;
            // Bits 3–34 are read as an unsigned 32-bit number and written as 8 upper-case hex
            // digits, e.g. 255 becomes 000000FF.
            var value = Convert.ToUInt32(binaryString.Substring(3, 32), 2);
            strSensorId = Convert.ToString(value, 16).PadLeft(8, '0').ToUpper();
            return true;
        }

        private static string GetBinaryString(string dataFromSensor, string pattern)
        {
            var strResult = Regex.Matches(dataFromSensor, pattern).Cast<Match>().Select(m => m.Value).ToArray();
            var strList = new List<string>();
            string binaryString = null;
            try
            {
                for (var index = 0; index < strResult.Length; ++index)
                {
                    var intData = strResult[index];
                    // FE followed by 01 becomes FF, and FE followed by 00 stays FE; in both cases
                    // the second byte is consumed. FE before any other byte, or as the last byte,
                    // passes through unchanged.
                    if (intData == "FE" && index < strResult.Length - 1)
                    {
                        var dataString1 = strResult[index + 1];
                        if (dataString1 == "01")
                        {
                            intData = "FF";
                            ++index;
                        }
                        else if (dataString1 == "00")
                        {
                            ++index;
                        }
                    }

                    // Each byte becomes 8 bits, most significant first, e.g. 0A gives 00001010.
                    var dataString2 = Convert.ToString(Convert.ToInt32(intData, 16), 2).PadLeft(8, '0');
                    strList.Add(dataString2);
                }

                binaryString = string.Join("", strList);
            }
            catch (Exception)
            {
            }

            // A non-hex pair makes the conversion throw, which leaves the result null.
            return binaryString;
        }
    }
}
