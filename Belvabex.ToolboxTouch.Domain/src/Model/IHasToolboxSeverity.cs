/*
 * Exposes a get-only severity both as a nullable int and as ToolboxSeverity.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public interface IHasToolboxSeverity
    {
        int? Severity { get; }

        ToolboxSeverity SeverityEnum { get; }
    }
}
