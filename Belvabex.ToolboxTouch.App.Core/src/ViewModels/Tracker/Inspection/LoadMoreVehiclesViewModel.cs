/*
 * A list item that carries only a read-only caption. The caption is set once from the constructor
 * argument and exposed as MainText for binding.
 */
using MvvmCross.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Interfaces;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection
{
    public class LoadMoreVehiclesViewModel : MvxNotifyPropertyChanged, IListItem
    {
        public string MainText { get; }
        
        public LoadMoreVehiclesViewModel(string text)
        {
            this.MainText = text;
        }
        
    }
}
