/*
 * Contract pairing a mounting position code with an optional axle number.
 */
namespace Belvabex.ToolboxTouch.Domain.Model.Interfaces
{
    public interface IHasMountingPositionCode
    {
        string MountingPositionCode { get; set; }
        int? AxleNumber { get; set; }
    }
}
