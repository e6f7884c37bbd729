/*
 * Stores one odometer reading for a vehicle at a date and time, tied to a test instruction and an
 * inspection number. The reading, delta, damage and replacement markers and estimated old reading
 * each have a parallel ByHours column. OdodmeterWithUOM is marked Ignore and is not stored.
 */
using SQLite;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TestOdometerReading
    {
        [PrimaryKey]
        public int Id { get; set; }

        public int IndividualVehicleId { get; set; }

        public DateTime DateTime { get; set; }

        public long? Odometer { get; set; }

        public long? Delta { get; set; }

        /// <summary>
        /// IsDamaged and IsReplaced are nullable longs, not booleans.
        /// </summary>
        public long? IsDamaged { get; set; }

        public long? IsReplaced { get; set; }

        public long? EstimatedOldReading { get; set; }

        public bool IsDeleted { get; set; }

        public string CreatedBy { get; set; }

        public DateTime CreatedDateTime { get; set; }

        public string LastUpdateBy { get; set; }

        public DateTime LastUpdateDateTime { get; set; }

        public int InspectionNumber { get; set; }

        public int TestInstructionId { get; set; }

        public long? OdometerByHours { get; set; }

        public long? DeltaByHours { get; set; }

        public long? EstimatedOldReadingByHours { get; set; }

        public long? IsDamagedByHours { get; set; }

        public long? IsReplacedByHours { get; set; }

        public byte? Status { get; set; }

        [Ignore]
        public string OdodmeterWithUOM { get; set; }
    }
}
