/*
 * Inspection outcomes with explicit values 0 to 4 that don't depend on member order.
 */
namespace Belvabex.Common.App.Core
{
    public enum InspectionStatus
    {
        NotInspectedOrIncomplete = 0,
        CompleteWithNoCondition = 1,
        Warning = 2,
        Critical = 3,
        Spare = 4,
    }
}
