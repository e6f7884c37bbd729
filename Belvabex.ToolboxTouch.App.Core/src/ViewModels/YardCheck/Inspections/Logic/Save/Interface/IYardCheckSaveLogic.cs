/*
 * Saves a yard check inspection. It exposes the selected untracked inspection and its detail cell
 * view models, and SaveInspection reports its outcome as a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.InspectionDetail;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.Logic.Save.Interface
{
    public interface IYardCheckSaveLogic
    {
        UntrackedInspection SelectedInspection { get; }

        IEnumerable<InspectionDetailCellViewModel> InspectionDetails { get; }

        Task<bool> SaveInspection();
    }
}
