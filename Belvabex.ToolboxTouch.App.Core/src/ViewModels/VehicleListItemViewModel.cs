/*
 * Lets a Vehicle be used where an IListItem is expected, adding only a parameterless constructor.
 */
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class VehicleListItemViewModel : Vehicle, IListItem
    {
        public VehicleListItemViewModel(): base() { }
    }
}
