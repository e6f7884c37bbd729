/*
 * Wraps one layout axle for binding: it exposes the axle's id, its number and a localized label,
 * plus the tire size picked for that axle. UpdateSelectedSize and ClearSelectedSize always set
 * Size and TireSizeText together, so HasSelection and the shown text agree.
 */
using System;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.ViewModels;

namespace Belvabex.Common.App.Core.ViewModels
{
    public class FleetVehicleAxleWithTires : MvxNotifyPropertyChanged
    {
        private readonly VehicleLayoutAxle vehicleLayoutAxle;
        private readonly IResourceLoader resourceLoader;
        private string tireSizeText;

        public FleetVehicleAxleWithTires(VehicleLayoutAxle vehicleLayoutAxle, IResourceLoader resourceLoader)
        {
            this.vehicleLayoutAxle = vehicleLayoutAxle;
            this.resourceLoader = resourceLoader;
        }

        public int AxleID => vehicleLayoutAxle.Id;
        public int AxleCode => vehicleLayoutAxle.AxleNumber;
        /// <summary>
        /// The localized "Axle" resource followed by a space and the number; axle number 2 gives
        /// that text plus " 2".
        /// </summary>
        public string AxleNumberText => $"{resourceLoader.GetString("Axle")} {vehicleLayoutAxle.AxleNumber}";

        public bool HasSelection => Size != null;

        public string TireSizeText
        {
            get => tireSizeText;

            // SetProperty stores the value and raises change notification for bindings.
            set => SetProperty(ref tireSizeText, value);
        }

        public Size Size { get; set; }

        /// <summary>
        /// The size must be non-null, since its Name is read for the label.
        /// </summary>
        public void UpdateSelectedSize(Size size)
        {
            this.Size = size;
            this.TireSizeText = size.Name;
        }

        /// <summary>
        /// After this, HasSelection is false and the label is the empty string.
        /// </summary>
        public void ClearSelectedSize()
        {
            Size = null;
            TireSizeText = String.Empty;
        }
    }
}
