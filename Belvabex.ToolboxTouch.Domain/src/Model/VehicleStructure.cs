/*
 * Ties a chassis string to a vehicle layout by VehicleLayoutId. It adds an active flag, plus who
 * created and last updated the record and when.
 */
using System;
using Belvabex.ToolboxTouch.Domain.Validation;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class VehicleStructure : ValidatableBindableBase
    {
        public int Id { get; set; }
        public int VehicleLayoutId { get; set; }
        public string Chassis { get; set; }
        public bool IsActive { get; set; }

        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
    }
}
