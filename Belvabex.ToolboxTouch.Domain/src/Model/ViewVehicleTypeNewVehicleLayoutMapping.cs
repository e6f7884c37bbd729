using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// One row of the server view that maps vehicle types (with chassis type and wheel count) to vehicle layouts, per language.
    /// </summary>
    public class ViewVehicleTypeNewVehicleLayoutMapping : IHasDeleteFlag
    {
        public int? VehicleTypeNewId { get; set; }
        public string VehicleType { get; set; }
        public bool VehicleTypeNewIsTractor { get; set; }
        public string VehicleTypeNewLanguageCode { get; set; }
        public int VehicleLayoutId { get; set; }
        public int? ChasisTypeId { get; set; }
        public string ChassisType { get; set; }
        public string Chassis { get; set; }
        public string ChassisTypeLanguageCode { get; set; }
        public int? WheelCountId { get; set; }
        public string WheelCount { get; set; }
        public string WheelCountLanguageCode { get; set; }
        public bool VehicleStructureIsTractor { get; set; }
        public int? GroupId { get; set; }
        public bool IsDeleted { get; set; }
    }
}
