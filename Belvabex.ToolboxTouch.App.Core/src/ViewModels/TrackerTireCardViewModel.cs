/*
 * Drives the tire card screen. The constructor builds five section models from its own injected
 * services and groups each one under a localized heading in SubViewModels. Prepare stores the tire
 * id from navigation, and Initialize loads that tire and then initializes the sections one after
 * another. The same TrackedTire object goes to the performance summary, the casing details and the
 * retread history. The first two write values onto it before retread history receives it, so the
 * call order matters.
 */
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.TireCard;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.App.Core.Command;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class TrackerTireCardViewModel : BaseViewModel, IMvxViewModel<TrackerTireCardNavigationParameter>
    {

        public IMvxAsyncCommand GoBackCommand { get; private set; }

        /// <summary>
        /// Assigned once in the constructor with the section instances themselves. After loading,
        /// only a property-changed notification is raised; the collection is not rebuilt.
        /// </summary>
        public MvxObservableCollection<SelectableListItemGroup> SubViewModels { get; private set; }

        private readonly ITrackedTireService _trackedTireService;
        private readonly IAnalyticsService analyticsService;
        private readonly IMvxNavigationService navigationService;
        private readonly TrackerTireCardPerformanceSummaryModel PerformanceSummary;
        private readonly TrackerTireCardCasingDetailsModel CasingDetails;
        private readonly TrackerInstallHistoryCollectionModel InstallHistory;
        private readonly TrackerServiceHistoryCollectionModel ServiceHistory;
        private readonly TrackerRetreadHistoryCollectionModel RetreadHistory;

        /// <summary>
        /// Set by Prepare, which MvvmCross calls before Initialize; it stays zero until then.
        /// </summary>
        private int trackedTireId;

        public TrackerTireCardViewModel(
            IAccountService accountService,
            IResourceLoader resourceLoader,
            IMasterService masterService,
            ITrackedTireService trackedTireService,
            IFleetService fleetService,
            IAnalyticsService analyticsService,
            IMvxNavigationService navigationService,
            IDotHelper dotHelper,
            IMaintenancePolicyService maintenancePolicyService,
            IVehicleService vehicleService)
        {
            ResourceLoader = resourceLoader;

            _trackedTireService = trackedTireService;

            this.analyticsService = analyticsService;
            this.navigationService = navigationService;

            GoBackCommand = new TrackerTrackedMvxAsyncCommand(DoGoBack);

            // The sections are created directly with this view model's services rather than
            // resolved separately.
            PerformanceSummary = new TrackerTireCardPerformanceSummaryModel(resourceLoader, masterService, vehicleService, maintenancePolicyService, fleetService, trackedTireService);
            CasingDetails = new TrackerTireCardCasingDetailsModel(resourceLoader, trackedTireService, fleetService, dotHelper);
            InstallHistory = new TrackerInstallHistoryCollectionModel(resourceLoader, accountService, trackedTireService);
            ServiceHistory = new TrackerServiceHistoryCollectionModel(resourceLoader, trackedTireService);
            RetreadHistory = new TrackerRetreadHistoryCollectionModel(resourceLoader, trackedTireService, fleetService);

            // Must run after all section fields are assigned, because each group captures the
            // instance it is given at this point.
            InitializeSubViewModels();
        }

        public void Prepare(TrackerTireCardNavigationParameter parameter)
        {
            trackedTireId = parameter.TrackedTireId;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            try
            {
                // IsLoading is reset in the finally block, so it clears whether loading succeeds,
                // throws or finds no tire.
                IsLoading = true;

                var trackedTire = await _trackedTireService.GetTrackedTireByIdAsync(trackedTireId);

                // A missing tire leaves the title and all sections unfilled, without an error.
                if (trackedTire != null)
                {
                    Title = trackedTire.TireNumber;

                    // The performance summary runs first and overwrites LastInspectionAvgRTD on
                    // the tire. Casing details then writes the retread DOT fields and OTD onto it.
                    // Install and service history take only the id.
                    await PerformanceSummary.Initialize(trackedTire);
                    await CasingDetails.Initialize(trackedTire);
                    await InstallHistory.Initialize(trackedTireId);
                    await ServiceHistory.Initialize(trackedTireId);
                    await RetreadHistory.Initialize(trackedTire);

                    // The collection instance is unchanged, so this notification is what makes
                    // bindings re-read the sections now that they hold data.
                    await RaisePropertyChanged(nameof(SubViewModels));
                }
            }
            catch (System.Exception ex)
            {
                // A failure in any section stops the remaining sections from loading. The error is
                // sent to analytics and not rethrown, so the screen shows whatever had loaded.
                analyticsService.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private async Task DoGoBack()
        {
            await navigationService.Close(this);
        }

        /// <summary>
        /// Headings are resource lookups. The service history section appears under the "OtherCost"
        /// key.
        /// </summary>
        private void InitializeSubViewModels()
        {
            var viewsList = new MvxObservableCollection<SelectableListItemGroup>
            {
                new SelectableListItemGroup(new List<Belvabex.Common.App.Core.ViewModels.Interfaces.IListItem> {
                    PerformanceSummary
                }, ResourceLoader.GetString("PerformanceSummary")),
                new SelectableListItemGroup(new List<Belvabex.Common.App.Core.ViewModels.Interfaces.IListItem> {
                    CasingDetails
                }, ResourceLoader.GetString("CasingDetails")),
                new SelectableListItemGroup(new List<Belvabex.Common.App.Core.ViewModels.Interfaces.IListItem> {
                    InstallHistory
                }, ResourceLoader.GetString("InstallHistory")),
                new SelectableListItemGroup(new List<Belvabex.Common.App.Core.ViewModels.Interfaces.IListItem> {
                    ServiceHistory
                }, ResourceLoader.GetString("OtherCost")),
                new SelectableListItemGroup(new List<Belvabex.Common.App.Core.ViewModels.Interfaces.IListItem> {
                    RetreadHistory
                }, ResourceLoader.GetString("RetreadHistory"))
            };

            SubViewModels = viewsList;
        }
    }
}
