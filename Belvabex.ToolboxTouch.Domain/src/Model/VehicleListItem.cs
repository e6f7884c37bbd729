/*
 * Flat row for a vehicle list: identity, maker and type names, last inspection time with
 * preformatted text, light and dark theme photo paths, the image to show, and whether deletion is
 * allowed. It satisfies ILastInspectionDateTime through LastInspectionDateTime.
 */
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class VehicleListItem : ILastInspectionDateTime
    {
        public int Id { get; set; }
        public string Number { get; set; }
        public string MakerName { get; set; }
        public string VehicleTypeName { get; set; }
        public DateTime? LastInspectionDateTime { get; set; }
        public int? CreatedDuringInspectionId { get; set; }
        public string Photopath { get; set; }
        public string PhotoPathDarkTheme { get; set; }
        public bool IsVehicleEligibleForDelete { get; set; }
        public string LastInspectionDateTimeText { get; set; }
        public string ImageSource { get; set; }
    }
}
