/*
 * Chooses which creator builds a vehicle's inspection cells. If an inspection already exists for
 * the vehicle in the group, it uses the existing-inspection creator; otherwise it uses the
 * new-inspection creator. The chosen creator is built through the MvvmCross container and given
 * its arguments, so callers only need to await CreateViewModels on it.
 */
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Creators;
using Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Interfaces;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross;

namespace Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail
{
    public class InspectionDetailCellViewModelFactory : IInspectionDetailCellViewModelFactory
    {
        private readonly IUntrackedInspectionService inspectionService;

        public InspectionDetailCellViewModelFactory(IUntrackedInspectionService inspectionService)
        {
            this.inspectionService = inspectionService;
        }

        public async Task<IInspectionDetailCellViewModelCreator> GetViewModelCreator(
            Vehicle vehicle,
            UntrackedVehicleInspectionGroup untrackedVehicleInspectionGroup,
            BaseYardCheckInspectionViewModel parentViewModel)
        {
            IInspectionDetailCellViewModelCreator creator;

            // A null result means this vehicle has no inspection in the group yet.
            var untrackedInspection = await inspectionService.GetVehicleInspectionByGroup(vehicle.Id, untrackedVehicleInspectionGroup.Id);

            if (untrackedInspection != null)
            {
                creator = Mvx.IoCConstruct<ExistingInspectionViewModelCreator>();
            }
            else
            {
                creator = Mvx.IoCConstruct<NewInspectionDetailCellViewModelCreator>();
            }

            creator.SetArgs(vehicle, untrackedVehicleInspectionGroup, parentViewModel);

            return creator;
        }
    }
}
