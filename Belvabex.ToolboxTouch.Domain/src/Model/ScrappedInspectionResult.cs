/*
 * Gives scrapped inspection operations a distinct result type that adds nothing to Result.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class ScrappedInspectionResult : Result
    {
    }
}
