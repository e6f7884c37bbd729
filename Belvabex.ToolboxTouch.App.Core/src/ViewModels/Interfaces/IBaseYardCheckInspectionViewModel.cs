/*
 * Contract for yard check inspection screens. It returns the fleet ID asynchronously, tells
 * whether the inspection is editable, and holds the replaceable collection of displayed inspection
 * detail cells.
 */
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.ViewModels.OdometerCreation;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.InspectionDetail;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Interfaces
{
    public interface IBaseYardCheckInspectionViewModel
    {
        Task<int> GetFleetId();

        bool IsEditable { get; }

        MvxObservableCollection<InspectionDetailCellViewModel> DisplayedInspections { get; set; }
    }
}
