/*
 * Inspection group row stored in SQLite. Although it derives from ValidatableBindableBase, each
 * property is a plain auto-property, so none goes through SetProperty.
 */
using Belvabex.ToolboxTouch.Domain.Validation;
using System;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class UntrackedVehicleInspectionGroup:ValidatableBindableBase
    {
        /// <summary>
        /// There is no AutoIncrement, so the caller supplies a unique Id; the nullable depot and
        /// share ids stay null until set.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        public DateTime Date { get; set; }
        public string Participant { get; set; }
       
        public bool PressureCheckNeeded { get; set; }
        public bool PullPointCheckNeeded { get; set; }
        public byte InspectionTypeId { get; set; }
        public bool IsDeleted { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        public int? FleetDepotId { get; set; }
        public bool IsUpdated { get; set; }

        public int CreatedByCompanyId { get; set; }

        public int? ShareWithCompanyId { get; set; }
        public string SurrogateId { get; set; }

    }
}
