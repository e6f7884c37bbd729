/*
 * Contract supplying default, maximum and minimum mismatch values as doubles for validation.
 */
namespace Belvabex.ToolboxTouch.Domain.Model.Interfaces
{
    public interface IMismatchValidation
    {
        double GetMismatchDefaultValue();
        double GetMismatchMaximumValue();
        double GetMismatchMinimumValue();
    }
}
