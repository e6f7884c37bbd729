/*
 * Each new instance gets a fresh Guid primary key in its constructor, so a caller need not assign
 * one. The other fields are plain, and null marks an unknown tire id, retread flag or life.
 */
using System;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class UntrackedInspectionInfo
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public UntrackedInspectionInfo()
        {
            this.Id = Guid.NewGuid();
        }

        public int FleetId { get; set; }
        public int VehicleId { get; set; }
        public int? FleetNewTireId { get; set; }
        public int? FleetRetreadId { get; set; }
        public string MountingPositionCode { get; set; }
        public bool? IsRetread { get; set; }
        public byte? Life { get; set; }
    }
}
