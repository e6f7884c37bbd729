/*
 * A SQLite row tracking a photo's file name, module, status and transaction surrogate id, keyed by
 * a caller-supplied string Id.
 */
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class PhotoUploadLog
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string FileName { get; set; }
        public string Module { get; set; }
        public string Status { get; set; }
        public string TransactionSurrogateId { get; set; }
    }
}
