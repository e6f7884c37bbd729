namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// What a QR or barcode scan was started for; decides how the scanned text is read.
    /// </summary>
    public enum QRScanRequestType
    {
        TireOnly,
        TireScan,
        TireTread,
        TreadScan,
        TrackerTire,
        CreateTrackedTire,
        ScanTrackedTireNumber,
        SensorQrCode,
        ScanTirematicsSensor
    }
}
