/*
 * One axle's output from CreateViewModels: the layout axle, its deferred sequence of cell view
 * models, and the inspection and defaults shared by all axles in the same run.
 */
using System.Collections.Generic;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Results
{
    public class AxleViewModelCreationResult
    {
        public IVehicleDefaults Defaults { get; set; }
        
        public UntrackedInspection Inspection { get; set; }

        public VehicleLayoutAxle VehicleLayoutAxle { get; set; }
        
        public IEnumerable<InspectionDetailCellViewModel> ViewModels { get; set; }
    }
}
