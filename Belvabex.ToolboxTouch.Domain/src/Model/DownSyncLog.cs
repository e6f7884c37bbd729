/*
 * SQLite log row with an auto-incremented Id recording when a table or module was last downloaded
 * for a fleet and vehicle, kept both as a DateTime and as text.
 */
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class DownSyncLog : ValidatableBindableBase
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string TableName { get; set; }

        public string Module { get; set; }

        public string BasedOn { get; set; }

        public int FleetId { get; set; }

        public int VehicleId { get; set; }

        public DateTime LastDownload { get; set; }

        public string LastDownloadString { get; set; }
    }
}
