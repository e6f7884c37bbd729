/*
 * SQLite row with an auto-incremented key that ties an image file path to a record id in a named
 * table, plus an updated flag and a creation time.
 */
using static Belvabex.ToolboxTouch.Domain.Data.Constants;
using SQLite;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class UnSyncPhoto
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public TableName TableName { get; set; }
        public string RecordId { get; set; }
        public string ImagePath { get; set; }
        public bool IsUpdated { get; set; }
        public DateTime CreateDateTime { get; set; }
    }
}
