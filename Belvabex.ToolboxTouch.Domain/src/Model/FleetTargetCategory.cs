/*
 * Three target categories with implicit values: NewTires 0, Retreads 1 and Services 2.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum FleetTargetCategory
    {
        NewTires,
        Retreads,
        Services
    }
}
