/*
 * Selection screen that closes as soon as an item is chosen: every assignment to SelectedItem,
 * including a tap that toggles the current item off, runs SaveCommand without awaiting it.
 */
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Navigation;

namespace Belvabex.Common.App.Core.ViewModels.Selection
{
    public class SingleSelectionViewModel : BaseSelectionViewModel
    {
        public SingleSelectionViewModel(IMvxNavigationService navigationService,
                                        IResourceLoader resourceLoader) : base(navigationService, resourceLoader)
        {
            // Prepare later overwrites this from the navigation arguments.
            IsDoneVisible = false;
        }

        public override ISelectable SelectedItem
        {
            get => base.SelectedItem;
            set
            {
                base.SelectedItem = value;
                SaveCommand.ExecuteAsync();
            }
        }
    }
}
