/*
 * Severity levels with explicit values: Normal 0, Warning 1 and Critical 2.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum ToolboxSeverity
    {
        Normal = 0,

        Warning = 1,

        Critical = 2
    }
}
