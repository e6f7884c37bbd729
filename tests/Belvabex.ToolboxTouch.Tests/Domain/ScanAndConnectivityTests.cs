using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Model;
using Xunit;

namespace Belvabex.ToolboxTouch.Tests.Domain
{
    public class ScanAndConnectivityTests
    {
        // GS1's SGTIN-96 example: urn:epc:tag:sgtin-96:3.0614141.812345.6789 (partition 5).
        private const string Gs1Sgtin96 = "3074257BF7194E4000001A85";

        /// <summary>
        /// Scanned text to tyre number / sensor id: a sensor is "00" + 6 characters or
        /// "ID:..,PN:..,PD:.."; a tyre is a SGTIN-96 tag (its serial) or a laser code whose part
        /// after the dash is the tyre number. Anything else is a failed scan.
        /// </summary>
        [Theory]
        [InlineData("00AB12CD", QRScanRequestType.ScanTirematicsSensor, "00AB12CD")]
        [InlineData("01AB12CD", QRScanRequestType.ScanTirematicsSensor, null)]
        [InlineData("ID:7F3A21,PN:100,PD:2020", QRScanRequestType.ScanTirematicsSensor, "7F3A21")]
        [InlineData("ID:7F3A21,PN:100", QRScanRequestType.ScanTirematicsSensor, null)]
        [InlineData(Gs1Sgtin96, QRScanRequestType.ScanTrackedTireNumber, "6789")]
        [InlineData("090588500703RAX62003UCG2W7-95G2410011", QRScanRequestType.ScanTrackedTireNumber, "95G2410011")]
        [InlineData("3074257BF7194E4000001A8Z", QRScanRequestType.ScanTrackedTireNumber, null)]
        [InlineData("", QRScanRequestType.ScanTirematicsSensor, null)]
        public void QrScanResult_ReadsSensorIdOrTyreNumber(string code, QRScanRequestType type, string expected)
        {
            var result = new QRScanResultModel(code, type);

            Assert.Equal(expected != null, result.IsScanSuccessful);
            if (expected != null)
                Assert.Equal(expected, result.ScanResult);
        }

        /// <summary>
        /// An RFID tag's SGTIN-96 fields (company, item, serial) are stored with the scrapped
        /// inspection's scanner code; they must be cut at the partition's bit lengths.
        /// </summary>
        [Fact]
        public void Sgtin96_DecodesCompanyItemAndSerial()
        {
            var sgtin = SgtinHelper.ParseSGTIN(Gs1Sgtin96);

            Assert.True(sgtin.IsValid);
            Assert.Equal(0x30, sgtin.Header);
            Assert.Equal(3, sgtin.Filter);
            Assert.Equal(5, sgtin.Partition);
            Assert.Equal(614141, sgtin.CompanyCode);
            Assert.Equal(812345, sgtin.ItemCode);
            Assert.Equal(6789L, sgtin.SerialNumber);

            // Partition 0: a 12-digit company prefix in 40 bits, item reference 7.
            sgtin = SgtinHelper.ParseSGTIN("30223BF69FE505C000001A85");
            Assert.True(sgtin.IsValid);
            Assert.Equal((0, 614141000001L, 7, 6789L), (sgtin.Partition, sgtin.CompanyCode, sgtin.ItemCode, sgtin.SerialNumber));
        }

        public static TheoryData<Exception, bool> ConnectivityFailures => new TheoryData<Exception, bool>
        {
            { new HttpRequestException("refused", new SocketException((int)SocketError.ConnectionRefused)), true },
            { new WebException("no response"), true },
            { new AggregateException(new NoInternetConnectionException()), true },
            { new HttpRequestException("server error", null, HttpStatusCode.InternalServerError), false },
            { new InvalidOperationException("bug", new IOException("disk")), false },
        };

        /// <summary>
        /// The HTTP repositories turn an unreachable server into NoInternetConnectionException
        /// (offline handling); a reply from the server with an error status is not that.
        /// </summary>
        [Theory]
        [MemberData(nameof(ConnectivityFailures))]
        public void IsExceptionRelatedToNoInternet_OnlyForUnreachableServer(Exception exception, bool expected)
        {
            Assert.Equal(expected, exception.IsExceptionRelatedToNoInternet());
        }
    }
}
