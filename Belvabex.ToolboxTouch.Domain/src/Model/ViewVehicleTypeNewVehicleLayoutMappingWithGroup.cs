/*
 * A second name for the base mapping type that adds no members.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class ViewVehicleTypeNewVehicleLayoutMappingWithGroup : ViewVehicleTypeNewVehicleLayoutMapping
    {
    }
}
