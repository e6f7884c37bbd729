/*
 * Multi-select screen built on the base selection view model. Prepare stores the prior selections,
 * and Initialize marks the matching items once the base has filled AvailableItems. Each assignment
 * to SelectedItem flips one item's IsSelected instead of storing it. Every exit path closes
 * navigation with a BaseMultiSelectionResult that carries the search text: a save with all
 * selected items, header or footer flags, or a cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection
{
    public class BaseMultiSelectionViewModel : BaseSelectionViewModel, IMvxViewModel<BaseMultiSelectionArgs, BaseMultiSelectionResult>
    {
        public BaseMultiSelectionViewModel(IMvxNavigationService navigationService, IResourceLoader resourceLoader) : base(navigationService, resourceLoader)
        {
        }

        protected List<ISelectable> CurrentSelections { get; set; }

        /// <summary>
        /// The getter always returns null and the setter toggles instead of storing, so assigning
        /// the same item twice selects it and then deselects it.
        /// </summary>
        public override ISelectable SelectedItem
        {
            get => null;
            set => UpdateSelectedStatus(value);
        }

        /// <summary>
        /// Hides the base Prepare with `new`; a null argument throws before the base sees it.
        /// </summary>
        public new void Prepare(BaseMultiSelectionArgs parameter)
        {
            if (parameter == null)
                throw new ArgumentException("Parameters must be BaseMultiSelectionArgs");

            base.Prepare(parameter);

            // ToList takes a snapshot of the incoming sequence; a null sequence stays null, and
            // Initialize then skips the matching step.
            CurrentSelections = parameter.CurrentSelections?.ToList();
            IsAllowLandscapeMode = parameter.IsAllowLandscapeMode;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // Runs after base.Initialize so AvailableItems is populated; prior selections are
            // matched by Id, or by DisplayText when they have no Id, and ones no longer offered are dropped.
            CurrentSelections?.ForEach(s => 
            {
                var viewItem = s.Id.HasValue
                    ? AvailableItems.FirstOrDefault(i => i.Id == s.Id)
                    : AvailableItems.FirstOrDefault(i => i.DisplayText == s.DisplayText);
                if (viewItem != null)
                {
                    viewItem.IsSelected = true;
                }
            });
        }

        protected override async Task HandleSave()
        {
            // SelectedItems is a deferred Where query, so it reads IsSelected when the receiver
            // enumerates it; it is null when AvailableItems is null.
            var navigateHomeResult = new BaseMultiSelectionResult
            {
                SelectedItems = AvailableItems?.Where(i => i.IsSelected),
                SearchText = SearchText,
                MadeSelection = true
            };

            await NavigationService.Close(this, navigateHomeResult);
        }

        protected override async Task HandleItemSelected(ISelectable selectable)
        {
            // Goes through the property setter so a tap toggles the item rather than replacing a
            // single selection.
            SelectedItem = selectable;
        }

        protected override async Task HandleHeaderActionButton()
        {
            // The screen closes only when no guard delegate is set or the guard returns true;
            // otherwise it stays open with nothing changed.
            if (canReturnHeaderButton == null || await canReturnHeaderButton())
            {
                var result = new BaseMultiSelectionResult {DidSelectHeaderButtonAction = true, SearchText = SearchText};
                await NavigationService.Close(this, result);
            }
        }

        protected override async Task HandleFooterActionButton()
        {
            var result = new BaseMultiSelectionResult {DidSelectFooterButtonAction = true, SearchText = SearchText};
            await NavigationService.Close(this, result);
        }

        protected override async Task HandleGoBack()
        {
            await NavigationService.Close(this, BaseMultiSelectionResult.CancelledSelectionResult(SearchText));
        }

        /// <summary>
        /// Uses the same rule as Initialize: match by Id when the item has one, else by
        /// DisplayText. The flag is flipped on the matching entry in AvailableItems, not on the
        /// passed object. A null argument or no match changes nothing; for example, an unselected
        /// item assigned twice ends unselected.
        /// </summary>
        private void UpdateSelectedStatus(ISelectable selected)
        {
            if (selected == null) return;

            ISelectable selectable = null;

            if (selected.Id.HasValue)
            {
                selectable = AvailableItems?.FirstOrDefault(i => i.Id == selected.Id);
            }
            else
            {
                selectable = AvailableItems?.FirstOrDefault(i => i.DisplayText == selected.DisplayText);
            }

            if (selectable != null)
            {
                selectable.IsSelected = !selectable.IsSelected;
            }
        }
    }
}
