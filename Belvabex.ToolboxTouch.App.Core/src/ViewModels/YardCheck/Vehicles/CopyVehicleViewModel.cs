/*
 * A read-only list item that shows one fixed line of text, set when the item is created.
 */
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Vehicles
{
    public class CopyVehicleViewModel : MvxNotifyPropertyChanged, IListItem
    {
        public CopyVehicleViewModel(string text) => MainText = text;
        public string MainText { get; }
     }
}
