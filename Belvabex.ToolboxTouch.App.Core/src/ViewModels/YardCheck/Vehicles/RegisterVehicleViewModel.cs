/*
 * A list item that pairs a fixed display text, set at construction, with a SearchValue that
 * callers may set and read.
 */
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Vehicles
{
    public class RegisterVehicleViewModel : MvxNotifyPropertyChanged, IListItem
    {
        public RegisterVehicleViewModel(string text) => MainText = text;

        public string MainText { get; }
        public string SearchValue { get; set; }
    }
}
