using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// One shop a tracker inspection can send a tyre to: a fleet acting as a shop. The tracker
    /// inspection keeps the selectable shops as a list of these.
    /// </summary>
    public class ShopFleetViewModel : MvxNotifyPropertyChanged
    {
        public ShopFleetViewModel(FleetModel fleetModel)
        {
            FleetModel = fleetModel;
        }

        public FleetModel FleetModel { get; }
    }
}
