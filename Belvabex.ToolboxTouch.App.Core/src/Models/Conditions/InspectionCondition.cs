/*
 * Base contract for conditions reporting warning and critical counts, which may be fractional.
 */
namespace Belvabex.ToolboxTouch.App.Core.Models.Conditions
{
    public abstract class InspectionCondition
    {
        public abstract double WarningConditionCount { get; }
        public abstract double CriticalConditionCount { get; }
    }
}
