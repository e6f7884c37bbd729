/*
 * Enumerates two categories, Standard (0) and Advanced (1), with explicit numeric values.
 */
namespace Belvabex.ToolboxTouch.Domain.Model.Enums
{
    public enum DamageCategory
    {
        Standard = 0,
        Advanced = 1
    }
}
