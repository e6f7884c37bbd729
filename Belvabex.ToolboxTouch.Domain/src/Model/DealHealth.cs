/*
 * Pairs each deal health value from 1 to 4 with a resource code and a Color name, from Gray for
 * Neutral to Red for Negative; 0 has no member.
 */
using Belvabex.ToolboxTouch.Domain.Attributes;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum DealHealth
    {
        [Description(ResourceCode = "DealHealthNeutral")]
        [Color("Gray")]
        Neutral = 1,

        [Description(ResourceCode = "DealHealthPositive")]
        [Color("Green")]
        Positive = 2,

        [Description(ResourceCode = "DealHealthIssues")]
        [Color("Orange")]
        Issues = 3,

        [Description(ResourceCode = "DealHealthNegative")]
        [Color("Red")]
        Negative = 4
    }
}
