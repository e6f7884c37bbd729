/*
 * Drives the tracked tyre registration form and its queue. Prepare stores the navigation
 * arguments. Initialize then loads the fleet, depots, casings and retread products and picks the
 * starting depot, so the pickers and validation work on loaded data. Every form input goes through
 * SetProperty, whose override refreshes CanSaveRegistrations and the command states, while the DOT
 * setters parse their text into week and year fields that IsFormValid and the builders read.
 * Saving turns each item into a TrackedTire with its own negative id, stores retread histories
 * only for the tyres that saved, and closes with the first saved tyre unless all failed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Dialogs;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.Command;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.App.Core.Messages.Tracker.Registration;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Registration;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// Registers tracked tyres into a fleet's stock: tyre id (typed or scanned), depot, purchase
    /// type, casing, DOT, stock tread depths and an optional retread. In multiple mode each filled
    /// form is queued with Add and Save stores the whole queue; in single mode Save stores the
    /// form. The tyres are saved locally (pending upload) with a stock movement entry, and the
    /// first one saved is handed back to the caller (null when closed without saving).
    /// </summary>
    public class RegisterTrackedTireViewModel : BaseViewModel, IMvxViewModel<RegisterTrackedTireArgs, TrackedTire>
    {
        /// <summary>
        /// Shown as the DOT input hint; it is not translated.
        /// </summary>
        private const string DotAgePlaceholderText = "WWYY";

        private readonly IMvxNavigationService navigationService;
        private readonly ITrackedTireService trackedTireService;
        private readonly IFleetService fleetService;
        private readonly IAccountService accountService;
        private readonly IMediaService mediaService;
        private readonly IDotHelper dotHelper;
        private readonly IDialogManager dialogManager;
        private readonly IAnalyticsService analyticsService;
        private readonly IMvxMessenger messenger;
        /// <summary>
        /// Set in Initialize and cleared in ViewDestroy, so the item action handler is subscribed
        /// only while the screen lives.
        /// </summary>
        private MvxSubscriptionToken moreActionsToken;

        /// <summary>
        /// Set in Prepare and used by Initialize and the save, so Prepare must run first.
        /// </summary>
        private int fleetId;
        private int? requestedDepotId;
        private Fleet fleet;
        /// <summary>
        /// The lookup lists start empty, so the pickers and EditQueuedTire still work before
        /// Initialize has loaded them.
        /// </summary>
        private IReadOnlyCollection<Depot> depots = new List<Depot>();
        private List<FleetNewTire> fleetNewTires = new List<FleetNewTire>();
        private List<FleetRetread> fleetRetreads = new List<FleetRetread>();

        private string tireId;
        private string tireIdError;
        private Depot selectedDepot;
        private Selectable selectedPurchaseCategory;
        private int? existingMileage;
        private int? existingHours;
        private FleetNewTire selectedFleetNewTire;
        private string dotAge;
        private string dotAgeError;
        private double? currentStockRTD1;
        private double? currentStockRTD2;
        private bool isRetread;
        private int? timesRetreaded;
        private FleetRetread selectedFleetRetreadProduct;
        private string retreadDotAge;
        private string retreadDotAgeError;
        private bool useQRCode;
        private bool isRegisteringMultipleTires;
        private bool isSaving;
        /// <summary>
        /// Parsed parts of the DOT inputs, written by ParseDot through out parameters; the year is
        /// the two-digit part, widened by 2000 only when the tyre records are built.
        /// </summary>
        private int? dotWeek;
        private int? dotYear;
        private int? retreadDotWeek;
        private int? retreadDotYear;

        /// <summary>
        /// Raised when a queued tyre is taken back into the form for editing.
        /// </summary>
        public event EventHandler OnTireEdit;

        public RegisterTrackedTireViewModel(IMvxNavigationService navigationService,
            ITrackedTireService trackedTireService,
            IFleetService fleetService,
            IAccountService accountService,
            IMediaService mediaService,
            IDotHelper dotHelper,
            IDialogManager dialogManager,
            IAnalyticsService analyticsService,
            IMvxMessenger messenger,
            IResourceLoader resourceLoader)
        {
            this.navigationService = navigationService;
            this.trackedTireService = trackedTireService;
            this.fleetService = fleetService;
            this.accountService = accountService;
            this.mediaService = mediaService;
            this.dotHelper = dotHelper;
            this.dialogManager = dialogManager;
            this.analyticsService = analyticsService;
            this.messenger = messenger;
            ResourceLoader = resourceLoader;

            GoBackCommand = new TrackerTrackedMvxAsyncCommand(DoGoBack);
            // Save is enabled only while CanSaveRegistrations holds; SetProperty and the queue
            // handler below keep its state current.
            SaveNewTireCommand = new TrackerTrackedMvxAsyncCommand(DoSaveNewTires, () => CanSaveRegistrations);
            AddNewTireIDCommand = new TrackerTrackedMvxAsyncCommand(DoAddNewTireId);
            ScanCommand = new TrackerTrackedMvxAsyncCommand(DoScan);
            SelectDepotCommand = new TrackerTrackedMvxAsyncCommand(DoSelectDepot);
            SelectCasingCommand = new TrackerTrackedMvxAsyncCommand(DoSelectCasing);
            // The retread product picker is enabled only while the tyre is marked as a retread.
            SelectRetreadProductCommand = new TrackerTrackedMvxAsyncCommand(DoSelectRetreadProduct, () => IsRetread);
            TrackedTireSelectedCommand = new TrackerTrackedMvxCommand<TrackedTireToRegisterItemModel>(EditQueuedTire);

            // Adding, removing or editing queued tyres changes the header count and whether the
            // queue can be saved, which no SetProperty call would announce.
            TiresToRegister.CollectionChanged += (s, e) =>
            {
                RaisePropertyChanged(nameof(HasNewTires));
                RaisePropertyChanged(nameof(TiresToRegisterHeaderText));
                RaisePropertyChanged(nameof(CanSaveRegistrations));
            };
        }

        #region Commands
        public IMvxAsyncCommand SaveNewTireCommand { get; private set; }
        public IMvxAsyncCommand AddNewTireIDCommand { get; private set; }
        public IMvxAsyncCommand ScanCommand { get; private set; }
        public IMvxAsyncCommand SelectDepotCommand { get; private set; }
        public IMvxAsyncCommand SelectCasingCommand { get; private set; }
        public IMvxAsyncCommand SelectRetreadProductCommand { get; private set; }
        public IMvxCommand<TrackedTireToRegisterItemModel> TrackedTireSelectedCommand { get; private set; }
        #endregion

        #region Labels
        public string RegisterTireLabel => ResourceLoader.GetString("RegisterTire");
        public string SaveLabel => ResourceLoader.GetString("Save");
        public string AddToRegistrationButtonText => ResourceLoader.GetString("Add");
        public string TireIdLabel => ResourceLoader.GetString("TireID");
        public string DepotLabel => ResourceLoader.GetString("Depot");
        public string PurchaseTypeLabel => ResourceLoader.GetString("PurchaseType");
        public string ExistingMileageLabel => ResourceLoader.GetString("ExistingMileage");
        public string ExistingHoursLabel => ResourceLoader.GetString("ExistingHours");
        public string CasingLabel => ResourceLoader.GetString("Casing");
        public string DotAgeLabel => ResourceLoader.GetString("DotAge");
        public string DotAgePlaceholder => DotAgePlaceholderText;
        public string Rtd1Label => ResourceLoader.GetString("RTD1");
        public string Rtd2Label => ResourceLoader.GetString("RTD2");
        /// <summary>
        /// Units without a resource code show no hint instead of looking up a null key.
        /// </summary>
        public string RtdPlaceholder => TreadDepthUnit.GetResourceCode() == null ? string.Empty : ResourceLoader.GetString(TreadDepthUnit.GetResourceCode());
        public string RetreadLabel => ResourceLoader.GetString("Retread");
        public string RetreadTimesLabel => ResourceLoader.GetString("TimesRetreaded");
        /// <summary>
        /// Matches the value the IsRetread setter fills in when retread is switched on.
        /// </summary>
        public string RetreadTimesPlaceholder => "1";
        public string RetreadProductLabel => ResourceLoader.GetString("RetreadProduct");
        public string RetreadDotLabel => ResourceLoader.GetString("RetreadDot");
        /// <summary>
        /// For example, with three queued tyres this reads as the translated header followed by "
        /// (3)".
        /// </summary>
        public string TiresToRegisterHeaderText => $"{ResourceLoader.GetString("TiresToRegister")} ({TiresToRegister.Count})";
        #endregion

        #region Properties
        public bool IsRegisteringMultipleTires
        {
            get => isRegisteringMultipleTires;
            private set => SetProperty(ref isRegisteringMultipleTires, value);
        }

        public bool UseQRCode
        {
            get => useQRCode;
            private set => SetProperty(ref useQRCode, value);
        }

        /// <summary>
        /// Without a signed-in user, the enum's default unit is used.
        /// </summary>
        public TreadDepthUnit TreadDepthUnit => accountService.CurrentUser?.TreadDepthEnum ?? default(TreadDepthUnit);

        public CultureInfo UserCultureInfo => accountService.CurrentUserCultureInfo;

        public string TireId
        {
            get => tireId;
            // Ids are stored trimmed, so " A12 " and "A12" are the same id for validation and the
            // queue.
            set => SetProperty(ref tireId, value?.Trim());
        }

        public string TireIdError
        {
            get => tireIdError;
            set => SetProperty(ref tireIdError, value);
        }

        public Depot SelectedDepot
        {
            get => selectedDepot;
            set => SetProperty(ref selectedDepot, value);
        }

        public MvxObservableCollection<Selectable> PurchaseCategories { get; } = new MvxObservableCollection<Selectable>();

        public Selectable SelectedPurchaseCategory
        {
            get => selectedPurchaseCategory;
            set
            {
                SetProperty(ref selectedPurchaseCategory, value);
                // IsPurchaseCategoryUsed depends on this selection, so it is announced here.
                RaisePropertyChanged(nameof(IsPurchaseCategoryUsed));
            }
        }

        /// <summary>
        /// A used tyre comes with the mileage and hours it has already run.
        /// </summary>
        public bool IsPurchaseCategoryUsed => SelectedPurchaseCategoryValue == PurchaseCategory.UsedTires;

        public int? ExistingMileage
        {
            get => existingMileage;
            set => SetProperty(ref existingMileage, value);
        }

        public int? ExistingHours
        {
            get => existingHours;
            set => SetProperty(ref existingHours, value);
        }

        public FleetNewTire SelectedFleetNewTire
        {
            get => selectedFleetNewTire;
            set => SetProperty(ref selectedFleetNewTire, value);
        }

        public string DotAge
        {
            get => dotAge;
            set
            {
                SetProperty(ref dotAge, value);
                // Parsing writes dotWeek and dotYear; the casing DOT is required only when the
                // fleet demands it.
                DotAgeError = ParseDot(DotAge, IsCasingDotRequired, out dotWeek, out dotYear);

                // The retread DOT is compared with the casing DOT.
                RevalidateRetreadDot();
            }
        }

        public string DotAgeError
        {
            get => dotAgeError;
            set => SetProperty(ref dotAgeError, value);
        }

        public double? CurrentStockRTD1
        {
            get => currentStockRTD1;
            set => SetProperty(ref currentStockRTD1, value);
        }

        public double? CurrentStockRTD2
        {
            get => currentStockRTD2;
            set => SetProperty(ref currentStockRTD2, value);
        }

        public bool IsRetread
        {
            get => isRetread;
            set
            {
                SetProperty(ref isRetread, value);

                // Turning retread off clears the retread inputs; turning it on starts at the first
                // retread.
                if (!isRetread)
                {
                    // Clearing these inputs also refreshes validation through SetProperty, so an
                    // unfinished retread stops blocking the save.
                    SelectedFleetRetreadProduct = null;
                    TimesRetreaded = null;
                    RetreadDotAge = string.Empty;
                }
                else if (TimesRetreaded == null)
                {
                    TimesRetreaded = 1;
                }
            }
        }

        public int? TimesRetreaded
        {
            get => timesRetreaded;
            set
            {
                if (value.HasValue)
                {
                    // The value round-trips through its string form to RetreadTimesHelper, which
                    // decides the number stored.
                    value = RetreadTimesHelper.GetFormattedRetreadTimes(value.ToString());
                }

                SetProperty(ref timesRetreaded, value);
            }
        }

        public FleetRetread SelectedFleetRetreadProduct
        {
            get => selectedFleetRetreadProduct;
            set => SetProperty(ref selectedFleetRetreadProduct, value);
        }

        public string RetreadDotAge
        {
            get => retreadDotAge;
            set
            {
                SetProperty(ref retreadDotAge, value);
                // The retread DOT is required only when the tyre is a retread and the fleet
                // requires DOT.
                RetreadDotAgeError = ParseDot(RetreadDotAge, IsRetreadDotRequired, out retreadDotWeek, out retreadDotYear);

                // The parse error is set first, so RevalidateRetreadDot skips its comparison when
                // the text itself is invalid.
                RevalidateRetreadDot();
            }
        }

        public string RetreadDotAgeError
        {
            get => retreadDotAgeError;
            set => SetProperty(ref retreadDotAgeError, value);
        }

        public MvxObservableCollection<TrackedTireToRegisterItemModel> TiresToRegister { get; } = new MvxObservableCollection<TrackedTireToRegisterItemModel>();

        public bool HasNewTires => TiresToRegister.Any();

        /// <summary>
        /// Multiple mode saves the queue (plus a filled form); single mode saves the form.
        /// </summary>
        public bool CanSaveRegistrations => !isSaving &&
            (IsRegisteringMultipleTires
                ? (HasNewTires && (IsFormEmpty || IsFormValid)) || (!HasNewTires && IsFormValid)
                : IsFormValid);
        #endregion

        /// <summary>
        /// A missing selection or id counts as a new purchase, so the builders never see a null
        /// category.
        /// </summary>
        private PurchaseCategory SelectedPurchaseCategoryValue =>
            SelectedPurchaseCategory?.Id == null ? PurchaseCategory.NewPurchase : (PurchaseCategory)SelectedPurchaseCategory.Id.Value;

        /// <summary>
        /// A fleet that is not yet loaded counts as not requiring DOT.
        /// </summary>
        private bool IsCasingDotRequired => fleet?.RequireDOT ?? false;

        private bool IsRetreadDotRequired => IsRetread && IsCasingDotRequired;

        /// <summary>
        /// Only the id decides emptiness, so a form with other inputs filled but no id counts as
        /// empty. For example, in multiple mode two queued tyres with a blank id can be saved. Two
        /// queued tyres with an id but no casing cannot be saved. An empty queue needs a valid
        /// form.
        /// </summary>
        private bool IsFormEmpty => string.IsNullOrWhiteSpace(TireId);

        /// <summary>
        /// TimesRetreaded &gt; 0 is false for null, so a retread needs an explicit count; a
        /// required DOT needs both parsed parts, not merely the absence of an error.
        /// </summary>
        private bool IsFormValid =>
            !string.IsNullOrWhiteSpace(TireId) &&
            string.IsNullOrEmpty(TireIdError) &&
            SelectedDepot != null &&
            SelectedFleetNewTire != null &&
            string.IsNullOrEmpty(DotAgeError) &&
            (!IsCasingDotRequired || (dotWeek.HasValue && dotYear.HasValue)) &&
            (!IsRetread ||
                (TimesRetreaded > 0 &&
                 SelectedFleetRetreadProduct != null &&
                 string.IsNullOrEmpty(RetreadDotAgeError) &&
                 (!IsRetreadDotRequired || (retreadDotWeek.HasValue && retreadDotYear.HasValue))));

        public void Prepare(RegisterTrackedTireArgs parameter)
        {
            // tireId is written to the field, not the property, so no notifications fire before
            // the view exists; Initialize validates it later.
            fleetId = parameter.FleetId;
            requestedDepotId = parameter.DepotId;
            tireId = parameter.TireName?.Trim();
            IsRegisteringMultipleTires = parameter.IsRegisteringMultipleTires;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Subscribed outside the try, so the subscription exists whether or not loading
            // succeeds.
            moreActionsToken = messenger.Subscribe<TrackedTireToRegisterMoreActionsSelectedMessage>(OnMoreActionsSelected);

            try
            {
                IsLoading = true;

                fleet = await fleetService.GetFleetByIdAsync(fleetId);
                // Null lists from the service are replaced with empty ones, so the pickers and
                // lookups below never see null.
                depots = await fleetService.GetDepotsAsync(fleetId) ?? new List<Depot>();
                fleetNewTires = (await fleetService.GetFleetNewTiresWithoutUnknownCasingAsync(fleetId) ?? new List<FleetNewTire>()).OrderBy(x => x.ProductName).ToList();
                fleetRetreads = (await fleetService.GetFleetRetreadsAsync(fleetId) ?? new List<FleetRetread>()).OrderBy(x => x.ProductName).ToList();
                UseQRCode = accountService.CurrentUser?.UseQRCode ?? false;

                // One entry per enum value, in enum order, and the first becomes the default
                // selection.
                foreach (PurchaseCategory category in Enum.GetValues(typeof(PurchaseCategory)))
                {
                    PurchaseCategories.Add(new Selectable { Id = (int)category, DisplayText = ResourceLoader.GetString(category.GetResourceCode()) });
                }
                SelectedPurchaseCategory = PurchaseCategories.FirstOrDefault();

                // The depot asked for wins; otherwise the user's default location when it belongs
                // to this fleet.
                var depotId = requestedDepotId ?? await accountService.RetrieveDefaultLocationIdForUser();
                // Stays null when the id matches none of this fleet's depots, leaving the depot
                // for the user to pick.
                SelectedDepot = depots.FirstOrDefault(depot => depot.Id == depotId);

                if (!string.IsNullOrEmpty(TireId))
                {
                    // A tyre id handed in by the caller is checked for duplicates the same way as
                    // a typed one.
                    await OnTireIdChanged(TireId);
                }

                // These depend on the account rather than on a backing field, so they are raised
                // by hand once loading is done.
                RaisePropertyChanged(nameof(TreadDepthUnit));
                RaisePropertyChanged(nameof(RtdPlaceholder));
                RaisePropertyChanged(nameof(UserCultureInfo));
            }
            catch (Exception exception)
            {
                analyticsService.TrackError(exception);
            }
            finally
            {
                IsLoading = false;
            }
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Only a finishing view drops the subscription; a view destroyed for re-creation keeps
            // it.
            if (viewFinishing && moreActionsToken != null)
            {
                messenger.Unsubscribe<TrackedTireToRegisterMoreActionsSelectedMessage>(moreActionsToken);
                moreActionsToken = null;
            }

            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// Checks a typed id against the tyres already stored and those already queued.
        /// </summary>
        public async Task OnTireIdChanged(string text)
        {
            // Assigning through the property trims the text before it is checked.
            TireId = text;

            // A blank id is not looked up, and its error is cleared, so an empty form shows no
            // duplicate warning.
            if (string.IsNullOrWhiteSpace(TireId))
            {
                TireIdError = null;
                return;
            }

            TireIdError = await IsTireIdInUse(TireId) ? ResourceLoader.GetString("UniqueIdAlreadyInUse") : null;
        }

        /// <summary>
        /// Every input that feeds CanSaveRegistrations refreshes it and the save command.
        /// </summary>
        protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            var didSet = base.SetProperty(ref storage, value, propertyName);
            // The switch runs even when base.SetProperty found the value unchanged, so command
            // states are refreshed on every assignment of these inputs.
            switch (propertyName)
            {
                case nameof(TireId):
                case nameof(TireIdError):
                case nameof(SelectedDepot):
                case nameof(SelectedFleetNewTire):
                case nameof(DotAge):
                case nameof(DotAgeError):
                case nameof(IsRetread):
                case nameof(TimesRetreaded):
                case nameof(SelectedFleetRetreadProduct):
                case nameof(RetreadDotAge):
                case nameof(RetreadDotAgeError):
                case nameof(IsRegisteringMultipleTires):
                    RaisePropertyChanged(nameof(CanSaveRegistrations));
                    SaveNewTireCommand?.RaiseCanExecuteChanged();
                    SelectRetreadProductCommand?.RaiseCanExecuteChanged();
                    break;
            }

            return didSet;
        }

        private async Task<bool> IsTireIdInUse(string number)
        {
            // The queue is checked first and without regard to case, which avoids a service call
            // for an id already queued.
            if (TiresToRegister.Any(tire => string.Equals(tire.TireNumber, number, StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }

            var existing = await trackedTireService.GetTrackedTireByTireNumberAsync(number);
            // A stored tyre that is marked deleted does not block its number from being used
            // again.
            return existing != null && !existing.IsDeleted;
        }

        private async Task DoAddNewTireId()
        {
            // ValidateForm shows the reason itself, so a failed add just stops here.
            if (!await ValidateForm())
            {
                return;
            }

            TiresToRegister.Add(BuildItemFromForm());

            // The next tyre usually shares depot, type, casing and DOT, so only the id is cleared.
            TireId = string.Empty;
            TireIdError = null;
        }

        private async Task DoSaveNewTires()
        {
            // Guards against a second tap while the first save is still awaiting the service.
            if (isSaving)
            {
                return;
            }

            // Works on a copy, so the form's tyre joins only the copy and the queue can change
            // without affecting the list being saved.
            var items = TiresToRegister.ToList();
            // Single mode always validates and saves the form; multiple mode adds the form only
            // when an id has been typed.
            if (!IsFormEmpty || !IsRegisteringMultipleTires)
            {
                if (!await ValidateForm())
                {
                    return;
                }

                items.Add(BuildItemFromForm());
            }

            // Reached only in multiple mode with an empty queue and a blank form; nothing is
            // saved.
            if (!items.Any())
            {
                return;
            }

            // The flag is set before the first await, so CanSaveRegistrations turns false and the
            // button stays disabled for the whole save.
            isSaving = true;
            RaisePropertyChanged(nameof(CanSaveRegistrations));
            try
            {
                IsLoading = true;

                var trackedTires = new List<TrackedTire>();
                // For example, a starting id of -5 gives -5, -6 and -7 to three tyres; a starting
                // id of 0 or above is used once, and the next tyres get -1, -2 and so on.
                var nextId = await trackedTireService.GetNextNewTrackedTireIdAsync();
                foreach (var item in items)
                {
                    trackedTires.Add(BuildTrackedTire(item, nextId));
                    // Ids handed out by the service are negative and count down, so each tyre of
                    // one save gets its own.
                    nextId = nextId < 0 ? nextId - 1 : -1;
                }

                // Each tyre's result is keyed by the id it was saved with.
                var results = await trackedTireService.SaveTrackedTiresAsync(fleetId, trackedTires);
                // A tyre counts as saved only when the result for its id is "0"; a missing result
                // counts as a failure.
                var savedTires = trackedTires.Where(tire => results.TryGetValue(tire.Id, out var result) && result == "0").ToList();

                var retreadHistories = new List<TrackedTireRetreadHistory>();
                // Retread histories are stored only for saved tyres, once their ids are known, and
                // they get their own negative ids counting down the same way.
                var nextRetreadId = await trackedTireService.GetNextNewTrackedTireRetreadHistoryIdAsync();
                foreach (var tire in savedTires)
                {
                    // trackedTires was built from items in the same order, so the same index finds
                    // the form data of each saved tyre.
                    var item = items[trackedTires.IndexOf(tire)];
                    if (item.IsRetread && item.RetreadHistory != null)
                    {
                        item.RetreadHistory.Id = nextRetreadId;
                        item.RetreadHistory.TrackedTireId = tire.Id;
                        retreadHistories.Add(item.RetreadHistory);
                        nextRetreadId = nextRetreadId < 0 ? nextRetreadId - 1 : -1;
                    }
                }

                if (retreadHistories.Any())
                {
                    await trackedTireService.SaveTrackedTireRetreadHistoriesAsync(retreadHistories);
                }

                // The loading state ends before any message is shown.
                IsLoading = false;

                var failedNumbers = trackedTires.Except(savedTires).Select(tire => tire.TireNumber).ToList();
                if (failedNumbers.Any())
                {
                    // The saved ones leave the queue; the failed ones stay for another try.
                    foreach (var item in items.Where(item => !failedNumbers.Contains(item.TireNumber)).ToList())
                    {
                        TiresToRegister.Remove(item);
                    }

                    // A single DuplicateRecord result picks the duplicate message for the whole
                    // list of failed numbers.
                    var isDuplicate = results.Values.Contains("DuplicateRecord");
                    await dialogManager.ShowMessageAsync(ResourceLoader.GetString(isDuplicate ? "UniqueIdAlreadyInUse" : "ErrorSavingData") + Environment.NewLine + string.Join(", ", failedNumbers), string.Empty);
                    // With no tyre saved the screen stays open; with some saved it closes after
                    // the message.
                    if (!savedTires.Any())
                    {
                        return;
                    }
                }

                // The first saved tyre in queue order is the result, even when several were saved.
                await navigationService.Close(this, savedTires.First());
            }
            catch (Exception exception)
            {
                analyticsService.TrackError(exception);
                IsLoading = false;
                // Any exception ends in a generic error message, and the catch itself removes
                // nothing from the queue.
                await dialogManager.ShowMessageAsync(ResourceLoader.GetString("ErrorSavingData"), string.Empty);
            }
            finally
            {
                // Runs on every path, including the early return after a fully failed save, so the
                // button is enabled again.
                isSaving = false;
                RaisePropertyChanged(nameof(CanSaveRegistrations));
            }
        }

        private async Task<bool> ValidateForm()
        {
            // The id is checked again against the store and the queue, since the earlier check may
            // be out of date.
            await OnTireIdChanged(TireId);

            if (IsFormValid)
            {
                return true;
            }

            // Only one message is shown, picked in this order: id error, casing DOT error, retread
            // DOT error, then a generic missing-fields message.
            var message = !string.IsNullOrEmpty(TireIdError) ? TireIdError
                : !string.IsNullOrEmpty(DotAgeError) ? DotAgeError
                : !string.IsNullOrEmpty(RetreadDotAgeError) ? RetreadDotAgeError
                : ResourceLoader.GetString("PleaseFillRequiredFields");
            await dialogManager.ShowMessageAsync(message, string.Empty);
            return false;
        }

        private TrackedTireToRegisterItemModel BuildItemFromForm()
        {
            var category = SelectedPurchaseCategoryValue;
            // Callers validate first, so SelectedDepot is not null here, nor is
            // SelectedFleetRetreadProduct when retread is on. Mileage and hours are kept only for
            // used tyres, and the retread DOT parts only for retreads, so values left in hidden
            // inputs are dropped. The item keeps the two-digit DOT year parts for editing, while
            // the retread history already holds the full year. For example, a year part of 21
            // becomes 2021.
            return new TrackedTireToRegisterItemModel(ResourceLoader, messenger)
            {
                TireNumber = TireId,
                FleetDepotId = SelectedDepot.Id,
                PurchaseCategory = category,
                IsPurchasedAsNewTire = category != PurchaseCategory.UsedTires,
                ExistingMileage = category == PurchaseCategory.UsedTires ? ExistingMileage : null,
                ExistingHours = category == PurchaseCategory.UsedTires ? ExistingHours : null,
                Casing = SelectedFleetNewTire,
                DOTWeek = dotWeek,
                DOTYear = dotYear,
                StockRtd1 = CurrentStockRTD1,
                StockRtd2 = CurrentStockRTD2,
                IsRetread = IsRetread,
                DOTRetreadWeek = IsRetread ? retreadDotWeek : null,
                DOTRetreadYear = IsRetread ? retreadDotYear : null,
                StockDateTime = DateTime.UtcNow,
                RetreadHistory = IsRetread
                    ? new TrackedTireRetreadHistory
                    {
                        FleetRetreadId = SelectedFleetRetreadProduct.Id,
                        Life = (byte?)TimesRetreaded,
                        DOTWeek = retreadDotWeek,
                        // Stored as 2000 plus the two-digit year part, as the casing DOT is.
                        DOTYear = retreadDotYear == null ? (int?)null : 2000 + retreadDotYear.Value,
                        IsStockRetread = true,
                        RetreadDateTime = DateTime.UtcNow
                    }
                    : null
            };
        }

        private TrackedTire BuildTrackedTire(TrackedTireToRegisterItemModel item, int id)
        {
            // Creation and last update share one timestamp.
            var now = DateTime.UtcNow;
            // The tyre starts in stock, with its current stock date and depths equal to the
            // initial ones and the two-digit DOT years widened by 2000.
            return new TrackedTire
            {
                Id = id,
                TireNumber = item.TireNumber,
                FleetNewTireId = item.Casing.Id,
                FleetNewTire = item.Casing,
                FleetDepotId = item.FleetDepotId,
                Status = (byte)TrackedTireStatus.InStock,
                IsUnknownTire = false,
                IsPurchasedAsNewTire = item.IsPurchasedAsNewTire,
                DOTWeek = item.DOTWeek,
                DOTYear = item.DOTYear == null ? (int?)null : 2000 + item.DOTYear.Value,
                LastRetreadDOTWeek = item.IsRetread ? item.DOTRetreadWeek : null,
                LastRetreadDOTYear = item.IsRetread && item.DOTRetreadYear != null ? 2000 + item.DOTRetreadYear.Value : (int?)null,
                InitialStockDateTime = item.StockDateTime,
                InitialStockRtd1 = item.StockRtd1,
                InitialStockRtd2 = item.StockRtd2,
                StockDateTime = item.StockDateTime,
                StockRtd1 = item.StockRtd1,
                StockRtd2 = item.StockRtd2,
                ActualMileage = item.ExistingMileage,
                ActualHours = item.ExistingHours,
                CreatedDateTime = now,
                LastUpdateDateTime = now
            };
        }

        /// <summary>
        /// Takes a queued tyre back into the form; it leaves the queue until added again.
        /// </summary>
        private void EditQueuedTire(TrackedTireToRegisterItemModel item)
        {
            if (item == null)
            {
                return;
            }

            // Removing the item first keeps IsTireIdInUse from flagging the tyre's own id when it
            // is added again.
            TiresToRegister.Remove(item);

            TireId = item.TireNumber;
            TireIdError = null;
            SelectedDepot = depots.FirstOrDefault(depot => depot.Id == item.FleetDepotId);
            SelectedPurchaseCategory = PurchaseCategories.FirstOrDefault(category => category.Id == (int)item.PurchaseCategory);
            ExistingMileage = item.ExistingMileage;
            ExistingHours = item.ExistingHours;
            SelectedFleetNewTire = item.Casing;
            // The DOT texts are rebuilt from the stored parts by dotHelper; setting them reparses
            // and revalidates as if they were typed.
            DotAge = dotHelper.GetDisplayStringForDateParts(item.DOTWeek, item.DOTYear);
            CurrentStockRTD1 = item.StockRtd1;
            CurrentStockRTD2 = item.StockRtd2;
            // IsRetread is set before the retread fields. Switching it on fills TimesRetreaded
            // with 1, which the history value then replaces; switching it off clears them.
            IsRetread = item.IsRetread;
            if (item.IsRetread && item.RetreadHistory != null)
            {
                TimesRetreaded = item.RetreadHistory.Life;
                SelectedFleetRetreadProduct = fleetRetreads.FirstOrDefault(retread => retread.Id == item.RetreadHistory.FleetRetreadId);
                // The retread DOT is set after the casing DOT, so its comparison uses the casing
                // being restored.
                RetreadDotAge = dotHelper.GetDisplayStringForDateParts(item.DOTRetreadWeek, item.DOTRetreadYear);
            }

            // Raised only after every input has been restored.
            OnTireEdit?.Invoke(this, EventArgs.Empty);
        }

        private async void OnMoreActionsSelected(TrackedTireToRegisterMoreActionsSelectedMessage message)
        {
            var item = message.TrackedTireToRegisterItemModel;
            // Messages for items that are no longer queued are ignored.
            if (item == null || !TiresToRegister.Contains(item))
            {
                return;
            }

            var responses = new Dictionary<DialogResponse, string>
            {
                { DialogResponse.Edit, ResourceLoader.GetString("Edit") },
                { DialogResponse.Remove, ResourceLoader.GetString("Remove") },
                { DialogResponse.Cancel, ResourceLoader.GetString("Cancel") }
            };

            var result = await dialogManager.ShowMessageAsync(item.TireNumber, string.Empty, DialogButton.EditRemoveCancel, responses);
            // Cancel, or any other response, leaves the queue as it is.
            if (result.Response == DialogResponse.Edit)
            {
                EditQueuedTire(item);
            }
            else if (result.Response == DialogResponse.Remove)
            {
                TiresToRegister.Remove(item);
            }
        }

        private async Task DoScan()
        {
            var scanResult = await mediaService.ScanQRImage(QRScanRequestType.CreateTrackedTire);
            // A successful scan goes through the same duplicate check as a typed id.
            if (scanResult.IsScanSuccessful)
            {
                await OnTireIdChanged(scanResult.ScanResult);
            }
            else
            {
                await dialogManager.ShowMessageAsync(ResourceLoader.GetString("InvalidUID"), string.Empty);
            }
        }

        private async Task DoSelectDepot()
        {
            // The picker opens with the current depot selected; closing it without a pick leaves
            // the selection unchanged.
            var id = await PickIdAsync(depots.Select(depot => (depot.Id, depot.DisplayName)), SelectedDepot?.Id, ResourceLoader.GetString("Depots"));
            if (id != null)
            {
                SelectedDepot = depots.FirstOrDefault(depot => depot.Id == id);
            }
        }

        private async Task DoSelectCasing()
        {
            // The casings offered are the list loaded without the unknown casing, sorted by
            // product name.
            var id = await PickIdAsync(fleetNewTires.Select(casing => (casing.Id, casing.ProductName)), SelectedFleetNewTire?.Id, ResourceLoader.GetString("Casing"), ResourceLoader.GetString("SearchForACasing"));
            if (id != null)
            {
                SelectedFleetNewTire = fleetNewTires.FirstOrDefault(casing => casing.Id == id);
            }
        }

        private async Task DoSelectRetreadProduct()
        {
            var id = await PickIdAsync(fleetRetreads.Select(product => (product.Id, product.ProductName)), SelectedFleetRetreadProduct?.Id, ResourceLoader.GetString("RetreadProduct"), ResourceLoader.GetString("SearchForARetread"));
            if (id != null)
            {
                SelectedFleetRetreadProduct = fleetRetreads.FirstOrDefault(product => product.Id == id);
            }
        }

        /// <summary>
        /// Opens the single-selection list on the given entries; returns the id picked, or null
        /// when the list is closed without a pick.
        /// </summary>
        private async Task<int?> PickIdAsync(IEnumerable<(int Id, string DisplayText)> entries, int? currentId, string title, string searchPlaceholder = null)
        {
            // currentSelection is null when currentId is null or not in the list, since every
            // entry here has an id.
            var items = entries.Select(entry => (ISelectable)new Selectable { Id = entry.Id, DisplayText = entry.DisplayText }).ToList();
            var args = BaseSelectionArgs.Create(
                availableItems: items,
                currentSelection: items.FirstOrDefault(item => item.Id == currentId),
                title: title,
                searchPlaceholder: searchPlaceholder);

            var selection = await navigationService.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);
            // Either a null result or a result without a selected item gives null.
            return selection?.SelectedItem?.Id;
        }

        /// <summary>
        /// Splits a typed DOT (WWYY) into its week and year parts; returns the parse error, if any.
        /// </summary>
        private string ParseDot(string text, bool isRequired, out int? week, out int? year)
        {
            // The out parameters are always assigned, so a failed parse overwrites the previous
            // week and year.
            var parsed = dotHelper.ParseDotStringAsDateParts(text, isRequired);
            week = parsed.WeekPart;
            year = parsed.YearPart;
            return parsed.ErrorMessage;
        }

        private void RevalidateRetreadDot()
        {
            // A parse error already shown for the retread DOT is kept.
            if (!string.IsNullOrEmpty(RetreadDotAgeError) || !IsRetread)
            {
                return;
            }

            // Both DOT texts and both required flags go to dotHelper, which decides whether the
            // retread DOT may stand.
            if (!dotHelper.IsRetreadDotValid(DotAge, RetreadDotAge, IsCasingDotRequired, IsRetreadDotRequired))
            {
                RetreadDotAgeError = ResourceLoader.GetString("RetreadCannotBeNewerThanCasing");
            }
        }

        /// <summary>
        /// Leaving with queued tyres asks first, so a queue is not lost by accident.
        /// </summary>
        private async Task DoGoBack()
        {
            // With an empty queue the screen closes at once; otherwise any answer but Discard
            // keeps it open.
            if (HasNewTires && (await new ShowDiscardKeepEditingDialog(dialogManager, ResourceLoader).ExecuteAsync()).Response != DialogResponse.Discard)
            {
                return;
            }

            // A null TrackedTire tells the caller that nothing was saved.
            await navigationService.Close(this, (TrackedTire)null);
        }
    }
}
