// Stand-in for ZXing.Net.Mobile's camera scanner (ZXing.Mobile.MobileBarcodeScanner). There is no
// camera here, so a scan ends at once with no result (null), as when the user cancels.
using System.Threading.Tasks;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public bool UseCustomOverlay { get; set; }

        public Task<Result> Scan() => Task.FromResult<Result>(null);
    }
}
