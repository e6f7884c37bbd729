/*
 * Standard for one axle code: optional pullpoint, pressure and minimum PSI, and whether retreads
 * are allowed.
 */
namespace Belvabex.ToolboxTouch.Domain.Model.Interfaces
{
    public interface IVehicleStandard
    {
        string AxleCode { get; set; }
        double? Pullpoint { get; set; }
        double? Pressure { get; set; }
        double? MinPSI { get; set; }
        bool AllowRetread { get; set; }
    }
}
