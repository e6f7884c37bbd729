/*
 * Product categories with explicit codes 1, 2 and 4 to 8; no member has the value 3.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum SizeProductCategory
    {
        TB = 1,
        PS = 2,
        LT = 4,
        OTR = 5,
        ID = 6,
        AG = 7,
        AC = 8
    }
}
