/*
 * Parses a query string returned by the scanning app. A regex pulls out a result code and a UID.
 * The code is Base64-decoded as UTF-8 into QrResult, and the UID picks the scan request type. When
 * the string does not match, both properties keep their defaults.
 */
using System.Text;
using System.Text.RegularExpressions;
using Belvabex.ToolboxTouch.Domain.Enums;

namespace Belvabex.ToolboxTouch.App.Core.Models
{
	public class ScannectResponse
	{
		private const string SCANNECT_RESULT_TYPE = "scannectResultType";
		private const string SCANNECT_RESULT_CODE = "scannectResultCode";
		private const string SCANNECT_UID = "scannectUid";

		public ScannectResponse(string sentApplicationQueryString)
		{
			// Doubled braces escape interpolation, so each {{3}} becomes the quantifier {3}. The
			// greedy (.+) runs up to the last "&scannectUid=" that is followed by three digits.
			var regex = new Regex($@"{SCANNECT_RESULT_TYPE}=(\d{{3}})&{SCANNECT_RESULT_CODE}=(.+)&{SCANNECT_UID}=(\d{{3}})");
			var matchResult= regex.Match(sentApplicationQueryString);
			if (matchResult.Success && matchResult.Groups.Count == 4)
			{
				QrResult = GetQRCode(matchResult.Groups[2].Value);

				// A UID above 255 fails to parse and leaves 0, which takes the tread branch.
				byte.TryParse(matchResult.Groups[3].Value, out byte scannectUid);

				if (scannectUid == 120) // Sidewall
				{
					ScannectRequestType = QRScanRequestType.TireScan;
				}
				else // Tread
				{
					ScannectRequestType = QRScanRequestType.TreadScan;
				}
			}
		}

		public QRScanRequestType ScannectRequestType { get; private set; }

		public string QrResult { get; private set; }

		private string GetQRCode(string resultCodeInBase64)
		{
			// A code that is not valid Base64 makes FromBase64String throw FormatException out of
			// the constructor.
			var base64EncodedBytes = System.Convert.FromBase64String(resultCodeInBase64);
			return Encoding.UTF8.GetString(base64EncodedBytes, 0, base64EncodedBytes.Length);
		}
	}
}
