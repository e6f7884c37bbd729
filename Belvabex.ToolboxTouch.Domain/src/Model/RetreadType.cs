/*
 * Two retread kinds with implicit values: COC 0 and StockRetread 1.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum RetreadType
    {
        COC,

        StockRetread
    }
}
