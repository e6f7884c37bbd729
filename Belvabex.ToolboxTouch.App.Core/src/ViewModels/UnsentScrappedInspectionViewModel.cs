/*
 * Lists one depot's scrapped-inspection groups, newest first, each with a count of its
 * inspections, and navigates either to a page that adds a group or to the page for a chosen group.
 * Prepare stores the depot Id, Initialize loads the Depot whose FleetId the add page needs, and
 * ViewAppearing rebuilds the list each time the view appears, so changes made on pages opened from
 * here show when the user returns.
 */
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Models.ScrappedInspection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class UnsentScrappedInspectionViewModel : BaseViewModel, IMvxViewModel<DepotNavigationArgs>
    {
        public IMvxAsyncCommand AddNewCommand { get; private set; }
        public IMvxAsyncCommand<UnsentScrappedInspectionItem> NavigateToScrappedInspectionCommand { get; private set; }
        /// <summary>
        /// The same collection instance is cleared and refilled rather than replaced, so bound
        /// views receive collection-change notifications.
        /// </summary>
        public MvxObservableCollection<UnsentScrappedInspectionItem> ScrappedInspections { get; set; } = new MvxObservableCollection<UnsentScrappedInspectionItem>();
        private readonly IFleetService fleetService;
        private readonly IMvxNavigationService navigationService;
        private readonly IResourceLoader resourceLoader;
        private readonly IScrappedInspectionService scrappedInspectionService;
        private int depotId;
        private Depot depot;

        public UnsentScrappedInspectionViewModel(IFleetService fleetService, IMvxNavigationService navigationService, IResourceLoader resourceLoader, IScrappedInspectionService scrappedInspectionService)
        {
            this.fleetService = fleetService;
            this.navigationService = navigationService;
            this.resourceLoader = resourceLoader;
            this.scrappedInspectionService = scrappedInspectionService;
            GoBackCommand = new MvxCommand(GoBack);
            AddNewCommand = new MvxAsyncCommand(NavigateToAddScrappedInspectionGroupPage);
            NavigateToScrappedInspectionCommand = new MvxAsyncCommand<UnsentScrappedInspectionItem>(NavigateToScrappedInspectionPage);
        }

        public string PageTitle => resourceLoader.GetString("OutOfServiceAudit");

        public string NewButtonText => resourceLoader.GetString("New");

        public string UnsentScrappedInspectionsText => resourceLoader.GetString("UnsentScrappedInspections");

        public Depot Depot
        {
            get => depot;
            set => SetProperty(ref depot, value);
        }

        public void Prepare(DepotNavigationArgs parameter)
        {
            // DepotId must have a value; Nullable.Value throws InvalidOperationException when it
            // is null.
            depotId = parameter.DepotId.Value;
        }

        public async override Task Initialize()
        {
            await base.Initialize();
            Depot = await fleetService.GetDepotAsync(depotId);
        }

        /// <summary>
        /// Runs on every appearance, not only the first, so returning from a child page reloads the
        /// groups.
        /// </summary>
        public async override void ViewAppearing()
        {
            base.ViewAppearing();
            await PopulateScrappedInspections();
        }

        private async Task PopulateScrappedInspections()
        {
            var inspections = await scrappedInspectionService.GetScrappedInspectionGroupsAsync(depotId);

            var inspectionsOrderedByDateDescending = inspections.OrderByDescending(group => group.Date);

            // Fetches the inspections for each group concurrently; Task.WhenAll returns the
            // results in input order, so the newest-first order is kept.
            var unsentInspections = await Task.WhenAll(inspectionsOrderedByDateDescending.Select(ConvertToUnsetScrappedInspectionItem));

            // The collection is cleared only after all loads finish, so the old items stay visible
            // while loading.
            ScrappedInspections.Clear();
            ScrappedInspections.AddRange(unsentInspections);
        }

        /// <summary>
        /// Builds one list item per group; for example, a group with 3 inspections gets the
        /// localized InspectedTires text followed by ": 3".
        /// </summary>
        private async Task<UnsentScrappedInspectionItem> ConvertToUnsetScrappedInspectionItem(ScrappedInspectionGroup inspectionGroup)
        {
            var inspections = await scrappedInspectionService.GetScrappedInspectionsByGroupAsync(inspectionGroup);
            return new UnsentScrappedInspectionItem
            {
                ScrappedInspectionGroup = inspectionGroup,
                ScrappedInspections = inspections,
                SubtitleText = $"{resourceLoader.GetString("InspectedTires")}: {inspections.Count}"
            };
        }

        private async Task NavigateToAddScrappedInspectionGroupPage()
        {
            // Reads Depot.FleetId, so Initialize must have loaded Depot before this command runs.
            var args = new AddScrappedInspectionGroupArgs(depotId, Depot.FleetId);
            await navigationService.Navigate<AddScrappedInspectionGroupPageViewModel, AddScrappedInspectionGroupArgs>(args);
        }

        private async Task NavigateToScrappedInspectionPage(UnsentScrappedInspectionItem unsentScrappedInspectionItem)
        {
            var args = new ScrappedInspectionArgs
            {
                DepotId = depotId,
                ScrappedInspectionGroup = unsentScrappedInspectionItem.ScrappedInspectionGroup,
            };
            await navigationService.Navigate<ScrappedInspectionsPageViewModel, ScrappedInspectionArgs>(args);
        }

        private void GoBack()
        {
            // GoBackCommand is a synchronous MvxCommand, so the Close task is started and not
            // awaited.
            navigationService.Close(this);
        }
    }
}
