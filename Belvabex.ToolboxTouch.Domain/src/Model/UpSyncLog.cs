/*
 * Sync log row keyed by a Guid that the caller sets. Response carries Ignore, so it is never saved
 * to SQLite.
 */
using SQLite;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class UpSyncLog
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public string FileName { get; set; }
        public string Status { get; set; }
        public DateTime LastSyncInitiated { get; set; }

        [Ignore]
        public string Response { get; set; }
    }
}
