/*
 * Shows a fleet's tracked tires as a filtered list that stays empty until the user sets at least
 * one criterion: search text, a depot, or a status other than All. Initialize uses the fleetId
 * stored by Prepare to load the user's QR setting, the fleet's statuses, its depots and its tires,
 * and then preselects the user's default depot when it belongs to this fleet. Each criterion
 * setter re-runs RefreshTireListForCriteriaChange against the cached allTrackedTires list, and
 * assigning TrackedTiresToDisplay raises notifications for every label and flag derived from it. A
 * QR scan either opens the matching tire's card or offers to register the scanned number and then
 * reloads the cache.
 */
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.Command;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker;
using Belvabex.ToolboxTouch.Domain.Attributes;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class TrackedTireDatabaseViewModel : BaseViewModel, IMvxViewModel<TrackedTireDatabaseNavigationParameter>
    {
        private readonly IAccountService accountService;
        private readonly ITrackedTireService trackedTireService;
        private readonly IFleetService fleetService;
        private readonly IAnalyticsService analyticsService;
        private readonly IMvxNavigationService navigationService;
        private readonly ISelectableObjectFactory selectableObjectFactory;
        private readonly IDialogManager dialogManager;
        private readonly IMediaService mediaService;
        private int fleetId;
        /// <summary>
        /// Full cached tire list for the fleet, sorted by LoadTrackedTires; filtering never calls
        /// the service, so new tires only appear after LoadTrackedTires runs again.
        /// </summary>
        private IReadOnlyCollection<TrackedTireView> allTrackedTires;
        private IReadOnlyCollection<Depot> depots;
        private Depot selectedDepot;
        private TrackedTireStatus[] tireTypes;
        private TrackedTireStatus? selectedTireType;
        private string tireSearchText;
        private List<TrackedTireView> trackedTiresToDisplay;
        private bool useQrCode;

        public IMvxAsyncCommand<TrackedTireView> TrackedTireNavigationCommand { get; set; }
        public IMvxAsyncCommand DepotSelectCommand { get; set; }
        public IMvxAsyncCommand ScanCommand { get; set; }

        public Depot SelectedDepot
        {
            get => selectedDepot;
            set
            {
                SetProperty(ref selectedDepot, value);
                RefreshTireListForCriteriaChange();
            }
        }

        public TrackedTireStatus[] TireTypes
        {
            get => tireTypes;
            set => SetProperty(ref tireTypes, value);
        }

        public TrackedTireStatus? SelectedTireType
        {
            get => selectedTireType;
            set
            {
                SetProperty(ref selectedTireType, value);
                RefreshTireListForCriteriaChange();
            }
        }

        public string TireSearchText
        {
            get => this.tireSearchText;
            set
            {
                SetProperty(ref this.tireSearchText, value);
                RefreshTireListForCriteriaChange();
            }
        }

        public List<TrackedTireView> TrackedTiresToDisplay
        {
            get => trackedTiresToDisplay;
            set
            {
                // SetProperty only notifies for the list itself, so the four properties that read
                // the list are raised here; without these calls the count and message bindings
                // would keep showing values for the old list.
                SetProperty(ref trackedTiresToDisplay, value);
                RaisePropertyChanged(nameof(TireCount));
                RaisePropertyChanged(nameof(HasTiresToDisplay));
                RaisePropertyChanged(nameof(this.DisplayInstructions));
                RaisePropertyChanged(nameof(this.DisplayNoResults));
            }
        }

        /// <summary>
        /// TrackedTiresToDisplay must never be null for this to work; the constructor assigns an
        /// empty list before any binding reads it.
        /// </summary>
        public bool HasTiresToDisplay => TrackedTiresToDisplay.Count > 0;

        public bool DisplayInstructions => !HasSearchCriteria;

        /// <summary>
        /// Together with DisplayInstructions this gives three states: no criteria shows
        /// instructions, criteria with matches shows the list, and criteria with no matches shows
        /// the no-results text.
        /// </summary>
        public bool DisplayNoResults => HasSearchCriteria && !HasTiresToDisplay;

        public string InstructionText => ResourceLoader.GetString("SearchForTiresToViewResults");

        public string NoResultsText => ResourceLoader.GetString("NoResults");

        /// <summary>
        /// For example, 3 tires gives "(3)" and 0 tires gives an empty string, so TireCount becomes
        /// the label followed by a trailing space.
        /// </summary>
        private string TireCountDisplay => !HasTiresToDisplay ? "" : $"({TrackedTiresToDisplay.Count})";

        public string TireCount => ResourceLoader.GetString("Tires") + " " + TireCountDisplay;

        public string TireInventoryLabel => ResourceLoader.GetString("TireInventory");

        public string DepotLabel => ResourceLoader.GetString("Depot");

        public string StatusLabel => ResourceLoader.GetString("Status");

        public string SearchTiresLabel => ResourceLoader.GetString("SearchTyres");

        /// <summary>
        /// Depot Id 0 and TrackedTireStatus.All both count as no criterion. A null
        /// SelectedTireType differs from All, so it counts as a criterion and would make the
        /// status filter in RefreshTireListForCriteriaChange throw on .Value.
        /// </summary>
        private bool HasSearchCriteria => !string.IsNullOrEmpty(TireSearchText)
                                          || (SelectedDepot != null && selectedDepot.Id != 0)
                                          || SelectedTireType != TrackedTireStatus.All;

        public bool UseQrCode
        {
            get => useQrCode;
            set => SetProperty(ref useQrCode, value);
        }

        public TrackedTireDatabaseViewModel(
            IAccountService accountService,
            IResourceLoader resourceLoader,
            ITrackedTireService trackedTireService,
            IFleetService fleetService,
            IAnalyticsService analyticsService,
            IMvxNavigationService navigationService,
            ISelectableObjectFactory selectableObjectFactory,
            IDialogManager dialogManager,
            IMediaService mediaService
            )
        {
            this.accountService = accountService;
            this.ResourceLoader = resourceLoader;
            this.trackedTireService = trackedTireService;
            this.fleetService = fleetService;
            this.analyticsService = analyticsService;
            this.navigationService = navigationService;
            this.selectableObjectFactory = selectableObjectFactory;
            this.dialogManager = dialogManager;
            this.mediaService = mediaService;
            this.GoBackCommand = new TrackerTrackedMvxAsyncCommand(this.DoGoBackCommand);
            this.TrackedTireNavigationCommand = new TrackerTrackedMvxAsyncCommand<TrackedTireView>(this.DoTrackedTireNavigation);
            this.ScanCommand = new TrackerTrackedMvxAsyncCommand(DoScanCommand);
            this.DepotSelectCommand = new TrackerTrackedMvxAsyncCommand(DoDepotSelectCommand);
            // Assigned through the property so the derived notifications fire and
            // HasTiresToDisplay has a list to count from the start.
            TrackedTiresToDisplay = new List<TrackedTireView>();
        }

        public void Prepare(TrackedTireDatabaseNavigationParameter parameter)
        {
            base.Prepare();
            this.fleetId = parameter.FleetId;
        }

        public async override Task Initialize()
        {
            await base.Initialize();

            try
            {
                IsLoading = true;

                // The user's UseQRCode flag is exposed to the view through UseQrCode.
                UseQrCode = (await accountService.GetUserAsync()).UseQRCode;

                TireTypes = (await fleetService.GetTrackedTireStatusesByFleetIdAsync(fleetId)).ToArray();

                // Setting All refilters while allTrackedTires is still null; this is harmless
                // only because All is not a criterion and the search text is still empty.
                SelectedTireType = TrackedTireStatus.All;

                // Depots are loaded before CheckForExclusiveDepot, which looks the default depot
                // up in this list.
                depots = await fleetService.GetDepotsAsync(fleetId);

                await LoadTrackedTires();
                // Runs after LoadTrackedTires because choosing a depot with a non-zero Id
                // refilters, and the filter enumerates allTrackedTires.
                await this.CheckForExclusiveDepot();
            }
            catch (Exception e)
            {
                // A failed load is reported to analytics, and anything not yet loaded is left
                // empty, so the screen stays usable with whatever data was loaded before the failure.
                analyticsService.TrackError(e);
                allTrackedTires = allTrackedTires ?? new List<TrackedTireView>();
                depots = depots ?? new List<Depot>();
            }
            finally
            {
                IsLoading = false;
            }
        }

        private async Task DoDepotSelectCommand()
        {
            // A deferred query, so each enumeration, including the FirstOrDefault below, calls
            // Build again for every depot.
            IEnumerable<Common.App.Core.ViewModels.Selection.Models.ISelectable> selectables = depots.Select(d => selectableObjectFactory.Build(d));

            BaseSelectionArgs selectionArgs = BaseSelectionArgs.Create(
                selectables,
                (SelectedDepot != null)
                    ? selectables?.FirstOrDefault(s => s.Id == SelectedDepot.Id)
                    : null,
                title: ResourceLoader.GetString("Depots"));

            BaseSelectionResult selectedDepotResult = await navigationService.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(selectionArgs);
            // A null result leaves the current depot unchanged.
            if (selectedDepotResult != null)
            {
                // If nothing was chosen or the Id matches no depot, SelectedDepot becomes null,
                // which removes the depot filter.
                SelectedDepot = depots.FirstOrDefault(d => d.Id == selectedDepotResult.SelectedItem?.Id);
            }
        }

        private async Task DoScanCommand()
        {
            QRScanResultModel scannedImageResult = await mediaService.ScanQRImage(QRScanRequestType.TrackerTire);

            if (scannedImageResult.IsScanSuccessful)
            {
                string TrackedTireNumber = scannedImageResult.ScanResult;
                // Setting the search text refilters the visible list to tires whose numbers
                // contain the scanned value.
                this.TireSearchText = TrackedTireNumber;

                // Exact, case-sensitive match on the whole number, unlike the case-insensitive
                // substring match used by the search filter.
                TrackedTireView foundTrackedTire = allTrackedTires.FirstOrDefault(a => a.TireNumber == TrackedTireNumber);

                if (foundTrackedTire != null)
                {
                    // Opens the found tire's card and skips the registration prompt.
                    this.TrackedTireNavigationCommand.Execute(foundTrackedTire);
                    return;
                }

                Dictionary<DialogResponse, string> buttonTexts = new Dictionary<DialogResponse, string>()
                {
                    { DialogResponse.Cancel, ResourceLoader.GetString("Cancel") },
                    { DialogResponse.Ok, ResourceLoader.GetString("RegisterTire") },
                };

                DialogResult TireNotRegisteredModalResult = await dialogManager.ShowMessageAsync(ResourceLoader.GetString("TireNotRegistered"), "", DialogButton.OkCancel, buttonTexts);

                if (TireNotRegisteredModalResult.Response == DialogResponse.Ok)
                {
                    // The registration page is prefilled with the fleet, the current depot (null
                    // when none is selected) and the scanned number.
                    Domain.Model.TrackedTire trackedTireRegisteredResult = await navigationService.Navigate<RegisterTrackedTireViewModel, RegisterTrackedTireArgs, Domain.Model.TrackedTire>(
                                                new RegisterTrackedTireArgs(fleetId, SelectedDepot?.Id, TrackedTireNumber, false));

                    if (trackedTireRegisteredResult != null)
                    {
                        // Refresh is needed after the reload because filtering only reads the
                        // cache; the search text still holds the scanned number, so the new tire
                        // shows up.
                        await LoadTrackedTires();
                        RefreshTireListForCriteriaChange();
                    }
                }
            }
            else
            {
                // An unsuccessful scan only shows a message and leaves the search text unchanged.
                await this.dialogManager.ShowMessageAsync(ResourceLoader.GetString("InvalidUID"), string.Empty);
            }
        }


        private async Task DoTrackedTireNavigation(TrackedTireView trackedTireView)
        {
            await navigationService.Navigate<TrackerTireCardViewModel, TrackerTireCardNavigationParameter>(new TrackerTireCardNavigationParameter(trackedTireView.Id));
        }

        /// <summary>
        /// Filters are combined with AND on the sorted cache, so the order from LoadTrackedTires
        /// holds. For example, text "12" with depot Id 5 keeps only tires whose number contains
        /// "12" in any case and whose FleetDepotId is 5.
        /// </summary>
        private void RefreshTireListForCriteriaChange()
        {
            // With no criteria the result stays empty, so the screen shows instructions rather
            // than the whole fleet.
            IEnumerable<TrackedTireView> tireSearchResults = Enumerable.Empty<TrackedTireView>();

            if (HasSearchCriteria)
            {
                tireSearchResults = allTrackedTires;

                if (!String.IsNullOrEmpty(TireSearchText))
                {
                    tireSearchResults = tireSearchResults.Where(x => x.TireNumber.IndexOf(TireSearchText, StringComparison.CurrentCultureIgnoreCase) >= 0);
                }

                if (SelectedDepot != null && SelectedDepot.Id != 0)
                {
                    tireSearchResults = tireSearchResults.Where(a => a.FleetDepotId == SelectedDepot.Id);
                }

                if (SelectedTireType != TrackedTireStatus.All)
                {
                    // The view holds the status as a number, so the enum value is cast to byte
                    // before comparing.
                    tireSearchResults = tireSearchResults.Where(x => x.TrackedTireStatus == (byte)SelectedTireType.Value);
                }
            }

            // ToList runs the query once, so the displayed list does not change if allTrackedTires
            // or the criteria change later.
            TrackedTiresToDisplay = tireSearchResults.ToList();
        }

        private async Task LoadTrackedTires()
        {
            List<TrackedTireView> trackedTires = await trackedTireService.GetTrackedTireViewsWithoutUnknownTiresByFleetIdAsync(fleetId);
            // Sorted first by the status's SortAttribute order, then newest CreatedDateTime first,
            // then TireNumber descending to break ties.
            allTrackedTires = trackedTires
                                .OrderBy(t => SortAttribute.GetSortOrder(t.TrackedTireStatusEnum))
                                .ThenByDescending(t => t.CreatedDateTime)
                                .ThenByDescending(x => x.TireNumber)
                                .ToList();
        }

        private async Task CheckForExclusiveDepot()
        {
            // The depot is selected only if this Id is among the fleet's depots and that depot's
            // FleetId equals fleetId; an unknown Id gives a null fleet Id, which never equals
            // fleetId, so the selection stays as it was.
            int? depotId = await this.accountService.RetrieveDefaultLocationIdForUser();

            if (depotId != null)
            {
                Depot exclusiveFleetDepot = depots.FirstOrDefault(depot => depot.Id == depotId);
                int? exclusiveDepotFleetId = exclusiveFleetDepot?.FleetId;
                if (exclusiveDepotFleetId == fleetId)
                {
                    this.SelectedDepot = exclusiveFleetDepot;
                }
            }
        }

        private async Task DoGoBackCommand()
        {
            await navigationService.Close(this);
        }
    }
}
