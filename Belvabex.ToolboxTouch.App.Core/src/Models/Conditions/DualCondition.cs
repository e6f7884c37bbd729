/*
 * Base for conditions compared against a paired dual reading, exposing mismatch.
 */
namespace Belvabex.ToolboxTouch.App.Core.Models.Conditions
{
    public abstract class DualCondition : InspectionCondition
    {
        public abstract bool HasMismatch { get; }
    }
}
