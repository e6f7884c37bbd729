/*
 * Grouped damage picker that closes with one SelectableDamage or null. Prepare fills the
 * observable collection and keeps the unfiltered group list. Each search-text change rebuilds the
 * collection from that list through each group's FilterDamages, then raises HasSelectableItems and
 * OnFilterUpdate. A non-null selection made after initialization triggers save and close. After
 * every selection change, the IsSelected flags on damages and groups are recomputed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Essentials;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection
{
    public class DamageSelectionViewModel : MvxViewModel<DamageSelectionArgs, SelectableDamage>
    {
        private readonly IMvxNavigationService navigationService;
        private readonly IResourceLoader resourceLoader;
        private string searchPlaceholder;
        private string searchText;
        private SelectableDamage selectedItem;
        private string title;
        /// <summary>
        /// Unfiltered groups from Prepare; FilterItems always rebuilds from this list, not from the
        /// filtered collection.
        /// </summary>
        private System.Collections.Generic.IList<SelectableDamageGroup> allDamageGroups;

        public DamageSelectionViewModel(IMvxNavigationService navigationService, IResourceLoader resourceLoader)
        {
            this.navigationService = navigationService;
            this.resourceLoader = resourceLoader;
            SaveCommand = new MvxAsyncCommand(DoSave);
            ItemClick = new MvxCommand(ItemClicked);
            DontFireClick = false;
            AvailableItems = new MvxObservableCollection<SelectableDamageGroup>();
        }

        public event EventHandler OnFilterUpdate;

        public string NoResultsText => resourceLoader.GetString("NoResults");

        public string DoneText => resourceLoader.GetString("Done");

        /// <summary>
        /// True when at least one group has at least one damage; an empty group list gives false.
        /// </summary>
        public bool HasSelectableItems => AvailableItems.Any(a => a.Any());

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
                SetProperty(ref searchText, value); 
                FilterItems(); 
            }
        }

        public SelectableDamage SelectedItem
        {
            get => selectedItem;
            set
            {
                // Assigning the current item again clears the selection and blocks the ItemClick
                // save path.
                if (value == selectedItem)
                {
                    SetProperty(ref selectedItem, null);
                    DontFireClick = true;
                }
                else
                {
                    // Moving from one item to another also blocks the ItemClick save path.
                    if (selectedItem != null)
                    {
                        DontFireClick = true;
                    }
                    SetProperty(ref selectedItem, value);
                }

                // InitializeTask is still unfinished or null during Prepare, so the preselection
                // passed in does not close the screen at once; ExecuteAsync is not awaited here.
                if (InitializeTask?.IsCompleted == true && value != null)
                {
                    SaveCommand.ExecuteAsync();
                }
                NegateNonSelectedItems();
            }
        }

        private bool DontFireClick { get; set; }

        public MvxCommand ItemClick { get; set; }

        public MvxObservableCollection<SelectableDamageGroup> AvailableItems { get; }

        public IMvxAsyncCommand SaveCommand { get; set; }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        /// <summary>
        /// Runs before initialization, so assigning SelectedItem here only sets the flags and does
        /// not save.
        /// </summary>
        public override void Prepare(DamageSelectionArgs parameter)
        {
            Title = parameter.Title;
            AvailableItems.AddRange(parameter.AvailableItems);
            allDamageGroups = parameter.AvailableItems;
            SelectedItem = parameter.CurrentSelection;
            SearchPlaceholder = parameter.SearchPlaceholder;
        }

        private async Task DoSave()
        {
            await navigationService.Close(this, SelectedItem);
        }

        private void FilterItems()
        {
            AvailableItems.Clear();
            // ToList copies only the list, so RemoveAll below leaves allDamageGroups whole; the
            // group objects themselves are shared.
            var damageGroups = allDamageGroups.ToList();

            damageGroups.ForEach(a => a.FilterDamages(SearchText));

            // With empty search text, every group stays, even one with no damages; with text,
            // groups left empty drop out.
            if (!string.IsNullOrEmpty(SearchText))
            {
                damageGroups.RemoveAll(c => !c.Any());
            }

            AvailableItems.AddRange(damageGroups);
            // HasSelectableItems is computed, so binding listeners need an explicit notification
            // after the rebuild.
            RaisePropertyChanged(nameof(HasSelectableItems));

            OnFilterUpdate?.Invoke(this, null);
        }

        private void ItemClicked()
        {
            // When no blocking selection change has happened, a click clears the backing field
            // without running the setter, so the screen closes with a null result.
            if (!DontFireClick)
            {
                selectedItem = null;
                SaveCommand.ExecuteAsync();
                NegateNonSelectedItems();
            }
        }

        private void NegateNonSelectedItems()
        {
            SetIsSelectedStatuses();
            SetIsSelectedForDamageGroups();
        }

        private void SetIsSelectedForDamageGroups()
        {
            AvailableItems
                .OfType<SelectableDamageGroup>()
                .ToList()
                .ForEach(x => x.IsSelected = x.DamageGroupId == SelectedItem?.Damage.DamageLocationId);
        }

        private void SetIsSelectedStatuses()
        {
            AvailableItems
                .OfType<SelectableDamageGroup>()
                .SelectMany(x => x)
                .ToList()
                .ForEach(x => x.IsSelected = x == SelectedItem);
        }
    }
}
