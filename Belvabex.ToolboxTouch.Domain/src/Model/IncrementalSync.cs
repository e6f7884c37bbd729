/*
 * Records download progress for one table. It keeps a row id, a last-download marker held as a
 * string, batch and total counts held as doubles, and a Guid. SQLite assigns Id.
 */
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class IncrementalSync : ValidatableBindableBase
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string TableName { get; set; }
        public string BasedOn { get; set; }
        public int RowId { get; set; }
        public string LastDownload { get; set; } 
        public double BatchNumber { get; set; }
        public double TotalRecords { get; set; }
        public Guid GuidNumber { get; set; }
    }

}
