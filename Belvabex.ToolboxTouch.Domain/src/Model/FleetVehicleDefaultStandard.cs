/*
 * Holds one per-axle standard under a FleetVehicleDefault, linked through FleetVehicleDefaultId
 * and identified by AxleCode. Pressure, pull point and minimum PSI are nullable, and SQLite
 * assigns Id on insert.
 */
using SQLite;
using System;

using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetVehicleDefaultStandard : ValidatableBindableBase, IVehicleStandard
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int FleetVehicleDefaultId { get; set; }
        public string AxleCode { get; set; }
        public double? Pressure { get; set; }
        public double? Pullpoint { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        public double? MinPSI { get; set; }
        public bool AllowRetread { get; set; }
    }
}
