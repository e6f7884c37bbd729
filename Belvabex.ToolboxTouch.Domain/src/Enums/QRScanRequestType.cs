namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// What a QR or barcode scan was started for; decides how the scanned text is read
    /// (QRScanResultModel reads a tracked tyre number or a Tirematics sensor id). The screens name
    /// the tyre and sensor scans in several ways: those names are the same two kinds.
    /// </summary>
    public enum QRScanRequestType
    {
        ScanTrackedTireNumber,
        ScanTirematicsSensor,
        TireScan,
        TireTread,
        TreadScan,
        TireOnly = ScanTrackedTireNumber,
        TrackerTire = ScanTrackedTireNumber,
        CreateTrackedTire = ScanTrackedTireNumber,
        SensorQrCode = ScanTirematicsSensor
    }
}
