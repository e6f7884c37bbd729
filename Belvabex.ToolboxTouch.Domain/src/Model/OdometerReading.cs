using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Odometer (distance) and, for vehicles tracked by hours, hour-meter reading of a vehicle at a time. An estimated old reading records what the replaced or damaged meter showed.
    /// </summary>
    public class OdometerReading : ValidatableBindableBase, IHasId, IIsUpdated, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int IndividualVehicleId { get; set; }
        public DateTime DateTime { get; set; }
        public double? Odometer { get; set; }
        public double? EstimatedOldReading { get; set; }
        public bool? IsReplaced { get; set; }
        public bool? IsDamaged { get; set; }
        public double? OdometerByHours { get; set; }
        public double? EstimatedOldReadingByHours { get; set; }
        public bool? isReplacedByHours { get; set; }
        public bool? isDamagedByHours { get; set; }
        public bool IsVehicleTrackedByHours { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsUpdated { get; set; }
        [MaxLength(50)]
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        [MaxLength(50)]
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        [Ignore]
        public string DateTimeString { get; set; }
    }
}
