/*
 * Two kinds of untracked inspection group, numbered from 1.
 */
namespace Belvabex.ToolboxTouch.Domain.Enums
{
    public enum UntrackedInspectionGroupType
    {
        YardCheck = 1,
        InService = 2
    }
}
