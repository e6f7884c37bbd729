/*
 * Runs a selection screen in two stages inside one view model. Prepare stores the first list and
 * the second-stage callback from BaseDualSelectionArgs. When an item is picked, HandleItemSelected
 * routes it by whether the saved first list contains it. A first-list pick becomes SelectedItem,
 * and the callback's items replace AvailableItems while the title, header text and search text
 * switch to the second stage. A pick from the second list closes the screen with a
 * BaseSelectionResult holding both items and the search text. Prepare must run before any
 * selection, since routing and loading depend on the state it sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Navigation;

namespace Belvabex.Common.App.Core.ViewModels.Selection
{
    public class BaseDualSelectionViewModel : BaseSelectionViewModel
    {
        ISelectable secondSelectedItem;
        string secondTitle;
        string secondHeaderActionButtonText;

        public BaseDualSelectionViewModel(IMvxNavigationService navigationService, IResourceLoader resourceLoader)
            : base(navigationService, resourceLoader)
        {
        }

        public ISelectable SecondSelectedItem
        {
            get => secondSelectedItem;
            set => SetProperty(ref secondSelectedItem, value);
        }

        /// <summary>
        /// Keeps a separate copy of the first list, so picks can still be told apart after
        /// AvailableItems has been replaced by the second list.
        /// </summary>
        protected List<ISelectable> firstListItems { get; set; }

        protected virtual Func<ISelectable, Task<IList<ISelectable>>> getItemsForSecondListTask { get; set; }

        public override void Prepare(BaseSelectionArgs parameter)
        {
            // Any other argument type is rejected, because the second-stage callback and texts
            // exist only on BaseDualSelectionArgs.
            if (!(parameter is BaseDualSelectionArgs baseSelectionArgs))
            {
                throw new ArgumentException("Parameters must be BaseDualSelectionArgs");
            }

            base.Prepare(parameter);

            getItemsForSecondListTask = baseSelectionArgs.GetItemsForSecondListTask;
            firstListItems = baseSelectionArgs.AvailableItems.ToList();

            secondTitle = baseSelectionArgs.SecondTitle;
            ShowHeaderActionButton = baseSelectionArgs.ShouldShowHeaderActionButton;
            secondHeaderActionButtonText = baseSelectionArgs.SecondHeaderActionButtonText;
        }

        protected override async Task HandleItemSelected(ISelectable selectable)
        {
            if (selectable == null)
            {
                SelectedItem = null;
                return;
            }

            // Contains uses equality, so a second-list item equal to a first-list item is handled
            // as a first-stage pick.
            if (firstListItems.Contains(selectable))
            {
                await HandleFirstItemSelection(selectable);
            }
            else
            {
                await HandleSecondItemSelection(selectable);
            }
        }

        async Task HandleFirstItemSelection(ISelectable selectable)
        {
            SelectedItem = selectable;

            if (SelectedItem == null)
            {
                return;
            }

            // The screen stays on the first list until this task completes. If the task faults,
            // the exception leaves HandleItemSelected before AvailableItems or Title change.
            var result = await getItemsForSecondListTask(SelectedItem);
            AvailableItems = result.ToList();
            Title = secondTitle;
            HeaderActionButtonText = secondHeaderActionButtonText;
            // Clearing the search before Filter keeps text typed against the first list from
            // narrowing the second list.
            SearchText = string.Empty;

            Filter();
        }

        async Task HandleSecondItemSelection(ISelectable selectable)
        {
            SecondSelectedItem = selectable;

            // MadeSelection is left false here. SearchText holds whatever was typed during the
            // second stage.
            var result = new BaseSelectionResult
            {
                SelectedItem = SelectedItem,
                SecondarySelectedItem = SecondSelectedItem,
                SearchText = SearchText,
            };

            await NavigationService.Close(this, result);
        }
    }
}
