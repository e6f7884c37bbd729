/*
 * Pairs a maker id with a byte category, plus a deleted flag.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class VehicleManufacturerCategory
    {
        public int PSRMakerId { get; set; }
        public byte Category { get; set; }
        public bool IsDeleted { get; set; }
    }
}
