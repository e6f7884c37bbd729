/*
 * Extends Result with a single OriginalId integer and nothing else.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackedTireResultModel : Result
    {
        public int OriginalId { get; set; }
    }
}
