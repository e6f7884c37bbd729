/*
 * Presents a searchable list of ISelectable items and returns the user's choice to the caller
 * through MvvmCross navigation. Prepare copies the navigation arguments into properties,
 * Initialize fills FilteredItems, and every SearchText assignment refilters it. Selection works as
 * a toggle: choosing the current item again clears it, and UpdateSelectedStatus keeps each item's
 * IsSelected flag in step with SelectedItem. The save, back, header and footer commands each close
 * the view with a BaseSelectionResult that carries the current search text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.Common.App.Core.ViewModels.Selection
{
    public class BaseSelectionViewModel : MvxViewModel<BaseSelectionArgs, BaseSelectionResult>
    {
        protected readonly IMvxNavigationService NavigationService;
        protected readonly IResourceLoader ResourceLoader;

        private ISelectable selectedItem;
        private string title;
        private string searchText;
        private string subtitle;
        private string searchPlaceholder;
        private string headerActionButtonText;
        private string footerActionButtonText;
        private bool isListHiddenUntilFiltered;
        private bool showHeaderActionButton;
        private bool showFooterActionButton;
        /// <summary>
        /// Optional check run before the header action closes the view; when it returns false the
        /// view stays open.
        /// </summary>
        protected Func<Task<bool>> canReturnHeaderButton;

        /// <summary>
        /// Filter rebuilds this collection in place with Clear and AddRange rather than assigning a
        /// new one.
        /// </summary>
        public MvxObservableCollection<ISelectable> FilteredItems { get; set; } = new MvxObservableCollection<ISelectable>();

        public BaseSelectionViewModel(IMvxNavigationService navigationService,
                                      IResourceLoader resourceLoader)
        {
            NavigationService = navigationService;
            ResourceLoader = resourceLoader;

            SaveCommand = new MvxAsyncCommand(async () => await HandleSave());
            GoBackCommand = new MvxAsyncCommand(async () => await HandleGoBack());
            ItemClickAndSaveCommand = new MvxAsyncCommand<ISelectable>(async (selectable) => await HandleClickAndSave(selectable));
            ItemSelectedCommand = new MvxAsyncCommand<ISelectable>(async (selectable) => await HandleItemSelected(selectable));
            HeaderActionButtonCommand = new MvxAsyncCommand(async () => await HandleHeaderActionButton());
            FooterActionButtonCommand = new MvxAsyncCommand(async () => await HandleFooterActionButton());
        }

        public IMvxAsyncCommand SaveCommand { get; set; }
        public IMvxAsyncCommand GoBackCommand { get; set; }
        public IMvxAsyncCommand<ISelectable> ItemClickAndSaveCommand { get; set; }
        public IMvxAsyncCommand<ISelectable> ItemSelectedCommand { get; set; }
        public IMvxAsyncCommand HeaderActionButtonCommand { get; set; }
        public IMvxAsyncCommand FooterActionButtonCommand { get; set; }
        public string DoneText => ResourceLoader.GetString("Done");
        public string NoResultsText => ResourceLoader.GetString("NoResults");
        public virtual bool IsDoneVisible { get; protected set; }
        /// <summary>
        /// Filter raises the change for this computed property itself, since nothing else notifies
        /// it when FilteredItems changes.
        /// </summary>
        public bool HasSelectableItems => FilteredItems.Count > 0;
        public virtual ISelectable SelectedItem
        {
            get => selectedItem;
            set
            {
                // Flags are updated before the comparison, so choosing the current item again
                // first marks it and then the null update below clears every flag. Example: with
                // Id 5 selected, tapping Id 5 again leaves SelectedItem null and no item selected.
                UpdateSelectedStatus(value);

                // Null also counts as the same item, so assigning null takes this branch and
                // clears the selection.
                if (IsSelectedItemSameAsCurrent(value))
                {
                    SetProperty(ref selectedItem, null);
                    UpdateSelectedStatus(null);
                }
                else
                {
                    SetProperty(ref selectedItem, value);
                }
            }
        }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public string Subtitle
        {
            get => subtitle;
            set => SetProperty(ref subtitle, value);
        }

        public string SearchPlaceholder
        {
            get => searchPlaceholder;
            set => SetProperty(ref searchPlaceholder, value);
        }

        public string SearchText
        {
            get => searchText;
            set
            {
                // The refilter runs on every assignment, even when the value is unchanged.
                SetProperty(ref searchText, value);
                HandleSearchTextChanged();
            }
        }

        public bool ShowHeaderActionButton
        {
            get => showHeaderActionButton;
            set => SetProperty(ref showHeaderActionButton, value);
        }

        public bool ShowFooterActionButton
        {
            get => showFooterActionButton;
            set => SetProperty(ref showFooterActionButton, value);
        }

        public string HeaderActionButtonText
        {
            get => headerActionButtonText;
            set => SetProperty(ref headerActionButtonText, value);
        }

        public string FooterActionButtonText
        {
            get => footerActionButtonText;
            set => SetProperty(ref footerActionButtonText, value);
        }

        public bool IsAllowLandscapeMode { get; protected set; }

        protected ICollection<ISelectable> AvailableItems { get; set; }

        public override void Prepare(BaseSelectionArgs parameter)
        {
            Title = parameter.Title;
            Subtitle = parameter.Subtitle;
            // AvailableItems must be set before SelectedItem, because the SelectedItem setter
            // iterates AvailableItems to update the IsSelected flags.
            AvailableItems = parameter.AvailableItems;
            SelectedItem = parameter.CurrentSelection;
            SearchPlaceholder = parameter.SearchPlaceholder;
            ShowHeaderActionButton = parameter.ShouldShowHeaderActionButton;
            ShowFooterActionButton = parameter.ShouldShowFooterActionButton;
            HeaderActionButtonText = parameter.HeaderActionButtonText;
            FooterActionButtonText = parameter.FooterActionButtonText;
            IsDoneVisible = parameter.ShouldShowDoneButton;
            canReturnHeaderButton = parameter.CanReturnHeaderButton;
            IsAllowLandscapeMode = parameter.IsAllowLandscapeMode;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // Fills FilteredItems for the first time; Prepare only stores AvailableItems and does
            // not filter.
            Filter();
        }

        protected virtual async Task HandleSave()
        {
            // MadeSelection is true even when SelectedItem is null, as after toggling the current
            // item off.
            BaseSelectionResult result = new BaseSelectionResult
            {
                SelectedItem = this.SelectedItem,
                SearchText = this.SearchText,
                MadeSelection = true
            };
            await NavigationService.Close(this, result);
        }

        protected virtual async Task HandleClickAndSave(ISelectable selectable)
        {
            SelectedItem = selectable;
            await HandleSave();
        }

        /// <summary>
        /// Unlike HandleClickAndSave, this only changes the selection and leaves the view open.
        /// </summary>
        protected virtual async Task HandleItemSelected(ISelectable selectable)
        {
            SelectedItem = selectable;
        }

        protected virtual async Task HandleGoBack()
        {
            // Cancelling still passes back the current search text.
            await NavigationService.Close(this, BaseSelectionResult.CancelledSelectionResult(this.SearchText));
        }

        protected virtual void HandleSearchTextChanged()
        {
            Filter();
        }

        protected virtual void Filter()
        {
            // Cleared first, so an empty search with the list hidden leaves it empty and
            // HasSelectableItems false.
            FilteredItems.Clear();

            if (string.IsNullOrEmpty(SearchText))
            {
                if (!isListHiddenUntilFiltered)
                {
                    FilteredItems.AddRange(AvailableItems);
                }
            }
            else
            {
                // Placeholder items are kept whatever the search text and are listed before any
                // matches.
                FilteredItems.AddRange(AvailableItems.Where(i => i is PlaceholderSelectable));
                // Case-insensitive substring match on DisplayText; an item with null DisplayText
                // yields a null comparison and is dropped. Example: searching "ab" keeps "Cabin"
                // and "ABC" but not "Door".
                FilteredItems.AddRange(AvailableItems.Where(i => !(i is PlaceholderSelectable) &&
                                                                 (i.DisplayText?.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0)));
            }

            RaisePropertyChanged(nameof(HasSelectableItems));
        }

        /// <summary>
        /// Items count as the same when both Ids are present and equal, or when their DisplayText
        /// is non-empty and equal; either one is enough.
        /// </summary>
        protected bool IsSelectedItemSameAsCurrent(ISelectable selectable)
        {
            var hasSameId = IsSameId(selectable);
            var hasSameDisplayText = IsSameDisplayText(selectable);

            return selectable == null || hasSameId || hasSameDisplayText;
        }

        protected virtual async Task HandleHeaderActionButton()
        {
            if (canReturnHeaderButton != null)
            {
                // When the callback returns false the method returns early; with no callback the
                // header action always closes the view.
                var canReturn = await canReturnHeaderButton();

                if (!canReturn && canReturnHeaderButton != null)
                {
                    return;
                }
            }

            var result = new BaseSelectionResult
            {
                DidSelectHeaderButtonAction = true,
                SearchText = this.SearchText
            };

            await NavigationService.Close(this, result);
        }

        protected virtual async Task HandleFooterActionButton()
        {
            var result = new BaseSelectionResult
            {
                DidSelectFooterButtonAction = true,
                SearchText = this.SearchText
            };

            await NavigationService.Close(this, result);
        }

        private void UpdateSelectedStatus(ISelectable selected)
        {
            if (selected == null)
            {
                // ToList iterates a snapshot; each item's IsSelected setter raises its own change
                // notification.
                AvailableItems.ToList().ForEach(a => a.IsSelected = false);
            }
            else
            {
                AvailableItems.ToList().ForEach(selectable =>
                {
                    // When the chosen item has an Id, only Ids are compared; otherwise DisplayText
                    // decides, so every item with the same text is flagged.
                    if (selected.Id != null)
                    {
                        selectable.IsSelected = selected.Id == selectable.Id;
                    }
                    else
                    {
                        selectable.IsSelected = selected.DisplayText == selectable.DisplayText;
                    }
                });
            }
        }

        private bool IsSameDisplayText(ISelectable value)
        {
            // Null or empty text never counts as a match, so two unnamed items are not treated as
            // the same.
            return !string.IsNullOrEmpty(value?.DisplayText) && value.DisplayText == SelectedItem?.DisplayText;
        }

        private bool IsSameId(ISelectable value)
        {
            // Null Ids never match, so items without Ids fall back to the DisplayText comparison.
            return value != null && value.Id != null && value.Id == SelectedItem?.Id;
        }
    }
}
