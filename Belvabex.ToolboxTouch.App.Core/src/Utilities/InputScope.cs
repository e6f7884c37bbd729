/*
 * Input kinds from Default through NumericPin, numbered 0 to 5 in declaration order.
 */
namespace Belvabex.ToolboxTouch.App.Core.Utilities
{
    public enum InputScope
    {
        Default,

        Url,

        Number,

        Text,

        EmailNameOrAddress,

        NumericPin
    }
}
