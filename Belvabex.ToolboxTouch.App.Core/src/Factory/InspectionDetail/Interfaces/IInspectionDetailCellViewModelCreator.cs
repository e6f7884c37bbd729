/*
 * Produces AxleViewModelCreationResult items for an inspection detail screen. SetArgs carries the
 * vehicle, the inspection group and the parent view model, which the argument-less
 * CreateViewModels has no parameters for.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Results;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Interfaces
{
    public interface IInspectionDetailCellViewModelCreator
    {
        Task<IEnumerable<AxleViewModelCreationResult>> CreateViewModels();

        void SetArgs(Vehicle vehicle, UntrackedVehicleInspectionGroup inspectionGroup, BaseYardCheckInspectionViewModel parentViewModel);
    }
}
