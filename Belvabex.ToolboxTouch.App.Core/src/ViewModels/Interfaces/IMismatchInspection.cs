/*
 * Mismatch text and flags; only the pressure flag can be set from outside.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Interfaces
{
    public interface IMismatchInspection
    {
        string MismatchText { get; }
        
        bool HasPressureMismatch { get; set; }
        
        bool HasTreadDepthMismatch { get; }
    }
}
