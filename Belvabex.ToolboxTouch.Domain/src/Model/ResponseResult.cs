/*
 * Outcome fields that the per-record response types inherit: success, duplicate flag, local record
 * id and message.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class ResponseResult
    {
        public bool IsSuccess { get; set; }

        public bool IsDuplicate { get; set; }

        public int LocalRecordId { get; set; }

        public string Message { get; set; }

    }
}
