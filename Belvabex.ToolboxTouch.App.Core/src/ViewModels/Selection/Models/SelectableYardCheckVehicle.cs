/*
 * Shows a yard-check vehicle in a selection list, using the vehicle's image as the placeholder and
 * a label of MainText plus layout name, e.g. MainText "12" and layout "6x4" give "12 : 6x4".
 */
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Vehicles;
using Belvabex.ToolboxTouch.Domain.Enums;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableYardCheckVehicle : Selectable
    {
        readonly YardCheckVehicleViewModel vehicle;

        public SelectableYardCheckVehicle(YardCheckVehicleViewModel vehicle)
        {
            this.vehicle = vehicle;
        }

        public override string ImagePlaceholder => vehicle.Vehicle.ImageSource;

        public override string DisplayText => vehicle.MainText + " : " + vehicle.Vehicle.VehicleLayoutName;

        /// <summary>
        /// Never assigned here, so vehicle rows carry no secondary text.
        /// </summary>
        public override string AdditionalText { get; }

        public override int? Id => vehicle.Vehicle.Id;
    }
}
