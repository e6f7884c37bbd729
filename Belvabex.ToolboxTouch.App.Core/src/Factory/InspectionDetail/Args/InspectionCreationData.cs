/*
 * Carries everything one inspection-detail cell needs. GetInspectionData in the base creator fills
 * it for a single mounting position on an axle, and CreateViewModelFromData copies it onto the new
 * view model.
 */
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Args
{
    public class InspectionCreationData
    {
        public VehicleLayoutMountingPosition LayoutMountingPosition { get; set; }

        public VehicleLayoutAxle LayoutAxle { get; set; } 
        
        public UntrackedVehicleInspectionGroup InspectionGroup { get; set; }
        
        public UntrackedInspectionDetail InspectionDetail { get; set; }

        public IVehicleStandard Standard { get; set; }
        
        public IVehicleDefaults Defaults { get; set; } 

        public Damage Damage { get; set; }
        
        public VehicleAxleDetail AxleDetails { get; set; }
        
        /// <summary>
        /// Holds the position's preferred description, a space, then the side word (left/right) or
        /// the inner/outer word.
        /// </summary>
        public string MountingPositionLabel { get; set; }
        
        public string PermittedTireSizeLabel { get; set; }
        
        public BaseYardCheckInspectionViewModel ParentViewModel {get;set;}

    }
}
