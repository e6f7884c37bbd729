/*
 * Asynchronously returns an IInspectionDetailCellViewModelCreator for a vehicle, an untracked
 * inspection group and a parent yard check view model. These are the same three inputs that the
 * creator's SetArgs takes.
 */
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Interfaces
{
    public interface IInspectionDetailCellViewModelFactory
    {
        Task<IInspectionDetailCellViewModelCreator> GetViewModelCreator(Vehicle vehicle, UntrackedVehicleInspectionGroup untrackedVehicleInspectionGroup, BaseYardCheckInspectionViewModel parentViewModel);
    }
}
