/*
 * Stores one sales target for a fleet as a SQLite row, as units sold, revenue with its currency,
 * and a from/to window. Each of these values is nullable, so a row may hold only part of a target.
 */
using System;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetTargetRevenue : ValidatableBindableBase 
    {
       
        /// <summary>
        /// With both attributes, SQLite assigns Id on insert, so a new row leaves it at 0 until it
        /// is saved.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }
        public int FleetId { get; set; }
        public byte TargetCategory { get; set; }
        public int? UnitsSold { get; set; }
        public int? Revenue { get; set; }
        public int? RevenueCurrencyId { get; set; }
        public DateTime? FromDateTime { get; set; }
        public DateTime? ToDateTime { get; set; }
        [MaxLength(50)]
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        [MaxLength(50)]
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        
    }
}
