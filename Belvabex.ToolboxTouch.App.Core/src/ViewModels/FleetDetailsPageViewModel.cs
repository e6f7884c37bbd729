/*
 * Backs the screen that edits one fleet's details. MvvmCross hands in a fleet through Prepare, and
 * Initialize then reloads that fleet by its Id, fills the lookup lists (billing types, routes,
 * companies, segments, users) and resolves each stored Id into the description text the page
 * shows. Picker pages are filled by SourceList, and each selection is written into Fleet in
 * OnSelectedMessage by matching the chosen name against the same lists. On the Windows platform
 * that selection arrives through a messenger subscription held in a static token. Saving validates
 * the name, syncs the photo, persists the fleet and closes with it as the result; going back first
 * compares against a fresh copy from the service.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.Common.App.Core.Messages;
using Belvabex.Common.App.Core.Utilities;
using System.Linq;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Data;
using MvvmCross.Navigation;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// Takes a Fleet as navigation parameter and returns a Fleet as close result: SaveFleet closes
    /// with the saved fleet, while DoGoBack closes with null.
    /// </summary>
    public class FleetDetailsPageViewModel : BaseViewModel, IMvxViewModel<Fleet, Fleet>
    {
        #region Constants
        public const int MAX_NO_VEHICLES_LENGTH = 6;
        public const int MAX_INT_LENGTH = 9;
        #endregion

        /// <summary>
        /// Raised once at the end of Initialize(int) with null sender and args, whether or not the
        /// fleet was found, so views can react after loading finishes.
        /// </summary>
        public event EventHandler onLoaded;

        #region Dependency Injection
        private readonly IFleetService _fleetService;

        private readonly IMasterService _masterService;
        private readonly IAnalyticsService analyticsService;
        private readonly IMediaService mediaService;
        private readonly IDialogManager dialogManager;
        private readonly IPlatformService platformService;
        private readonly IMvxNavigationService mvxNavigationService;

        private readonly ISessionService _sessionService;

        private bool _isPhotoAvailable;
        private double? _newTireBsShare;
        private double? _retreadBdgShare;
        private bool _isPhotoLoading;
        #endregion

        #region Variable Declaration
        /// <summary>
        /// Static, so the token is shared by every instance of this view model; subscribing from a
        /// new instance first drops the previous instance's subscription, and only the latest page
        /// receives selections.
        /// </summary>
        protected static MvxSubscriptionToken _searchToken;
        private IMvxMessenger _messenger;
        private List<FinancialCondition> _financialCondition;
        private Fleet _fleet;
        private List<Fleet> _fleets;
        private List<BillingType> _billingTypes;
        private string _selectedBillingTypeString;
        private string _selectedPurchasingRouteString;
        private string _selectedMainSegmentString;
        private string _selectedFinancialConditionString;
        private string _selectedCompanyString;
        private List<PurchasingRoute> _purchasingRoutes;
        private List<Company> _companies;
        private List<TransportType> _transportTypes;
        private List<OperatingSegment> _operatingSegments;
        public bool IsFirstLoad;
        private string _selectedaccountmanagerFE = "";
        private string _selectedaccountmanager = "";
        private List<CompanyUsers> _accountmanagerFE;
        private List<CompanyUsers> _accountmanager;
        #endregion

        #region Command Declaration
        public MvxAsyncCommand SaveFleetCommand { get; set; }
        public IMvxCommand TakePhotoCommand { get; private set; }
        public IMvxCommand SelectPhotoCommand { get; private set; }
        public IMvxCommand RemovePhotoCommand { get; private set; }
        /// <summary>
        /// Bound as a plain action rather than a command; the view passes the selected list item,
        /// which AccountManagerFESelectedIndexChange casts to CompanyUsers.
        /// </summary>
        public System.Action<Object> AccountManagerFESelectedAction { get; private set; }
        #endregion

        #region Properties
        public int FleetId { get; set; }
        public IMvxCommand SearchCommand { get; set; }
        public bool IsPhotoAvailable
        {
            get => _isPhotoAvailable;
            set
            {
                _isPhotoAvailable = value;
                RaisePropertyChanged(nameof(IsPhotoAvailable));
            }
        }

        /// <summary>
        /// Percentage bound to the view as a double and mirrored into the byte-typed
        /// Fleet.NewTireBsShare; Fleet must be non-null when this is set, which the constructor
        /// ensures with an empty fleet.
        /// </summary>
        public double? NewTireBsShare
        {
            get
            {
                return _newTireBsShare;
            }
            set
            {
                _newTireBsShare = value;

                // Convert.ToByte rounds to the nearest integer with ties to even (12.5 gives 12,
                // 13.5 gives 14) and throws OverflowException outside 0 to 255.
                if (_newTireBsShare.HasValue)
                    Fleet.NewTireBsShare = Convert.ToByte(_newTireBsShare.Value);
                else
                    Fleet.NewTireBsShare = null;

                RaisePropertyChanged(() => NewTireBsShare);
            }
        }

        /// <summary>
        /// Same double-to-byte mirroring as NewTireBsShare, here into Fleet.RetreadBdgShare;
        /// clearing the value writes null back into the fleet.
        /// </summary>
        public double? RetreadBdgShare
        {
            get
            {
                return _retreadBdgShare;
            }
            set
            {
                _retreadBdgShare = value;

                if (_retreadBdgShare.HasValue)
                    Fleet.RetreadBdgShare = Convert.ToByte(_retreadBdgShare.Value);
                else
                    Fleet.RetreadBdgShare = null;

                RaisePropertyChanged(() => RetreadBdgShare);
            }
        }
        public bool IsPhotoLoading
        {
            get => _isPhotoLoading;
            set
            {
                _isPhotoLoading = value;
                RaisePropertyChanged(nameof(IsPhotoLoading));
            }
        }
        #endregion

        #region Constructor(s)
        /// <summary>
        /// All dependencies are injected; ResourceLoader is assigned first because the financial
        /// condition labels below are read through it.
        /// </summary>
        public FleetDetailsPageViewModel(
            IMvxMessenger messenger,
            ISessionService sessionService,
            IResourceLoader resourceLoader,
            IFleetService fleetService,
            IMasterService masterService,
            IAnalyticsService analyticsService,
            IDialogManager dialogManager,
            IMediaService mediaService,
            IPlatformService platformService,
            IMvxNavigationService mvxNavigationService
        )
        {
            _messenger = messenger;
            _sessionService = sessionService;

            ResourceLoader = resourceLoader;
            _fleetService = fleetService;
            _masterService = masterService;
            this.analyticsService = analyticsService;
            this.dialogManager = dialogManager;
            this.mediaService = mediaService;
            this.platformService = platformService;
            this.mvxNavigationService = mvxNavigationService;

            IsFirstLoad = true;
            // An empty fleet stands in until Prepare supplies the navigated one, so the share
            // setters and bindings never see a null Fleet.
            _fleet = new Fleet();

            // Lists start empty so SourceList and OnSelectedMessage can enumerate them before
            // Initialize has loaded the real data, or when the fleet is not found.
            BillingTypes = new List<BillingType>();
            PurchasingRoutes = new List<PurchasingRoute>();
            Companies = new List<Company>();
            TransportTypes = new List<TransportType>();
            OperatingSegments = new List<OperatingSegment>();
            GoBackCommand = new MvxCommand(DoGoBack);
            AccountManagerFESelectedAction = new Action<object>(AccountManagerFESelectedIndexChange);
            SaveFleetCommand = new MvxAsyncCommand(SaveFleet);
            TakePhotoCommand = new MvxAsyncCommand(HandleTakePhotoCommand, CanExecutePhotoCommand);
            SelectPhotoCommand = new MvxAsyncCommand(HandleSelectPhotoCommand, CanExecutePhotoCommand);
            RemovePhotoCommand = new MvxCommand(HandleRemovePhotoCommand, CanExecutePhotoCommand);
            // Ids 0 to 3 equal the list positions; Initialize depends on this when it indexes the
            // list with the stored byte, so a stored 2 shows the "OK" label.
            this.FinancialCondition = new List<FinancialCondition>()
            {
                new FinancialCondition() { Id = 0, Condition = ResourceLoader.GetString("Unknown")},
                new FinancialCondition() { Id = 1, Condition = ResourceLoader.GetString("Poor") },
                new FinancialCondition() { Id = 2, Condition = ResourceLoader.GetString("OK") },
                new FinancialCondition() { Id = 3, Condition = ResourceLoader.GetString("VeryGood") }
            };
            // Search runs fire-and-forget: GoSearchCommand is async void, so its exceptions do not
            // reach the command.
            SearchCommand = new MvxCommand<string>((param) => { GoSearchCommand(param); });

            // Only Windows returns picker selections over the messenger; on other platforms
            // GoSearchCommand navigates to SearchViewModel instead.
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Windows)
			{
                SubscribeSearchOptionSelectedMessage();
            }
        }

        /// <summary>
        /// Always ends with a fresh subscription: the unsubscribe call first clears any token left
        /// by an earlier instance, so the null check then passes.
        /// </summary>
        private void SubscribeSearchOptionSelectedMessage()
        {
            UnsubscribeSearchOptionSelectedMessage();

            if (_searchToken is null)
            {
                _searchToken = _messenger.Subscribe<SearchOptionSelectedMessage>(OnSelectedMessage);
            }
        }
        /// <summary>
        /// Clears both the messenger subscription and the static token, so a later subscribe starts
        /// from scratch.
        /// </summary>
        private void UnsubscribeSearchOptionSelectedMessage()
        {
            if (_searchToken is not null)
            {
                _messenger.Unsubscribe<SearchOptionSelectedMessage>(_searchToken);
                _searchToken = null;
            }
        }
        /// <summary>
        /// Releases the shared subscription when the view is torn down so selections stop reaching
        /// this instance.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            UnsubscribeSearchOptionSelectedMessage();
            base.ViewDestroy(viewFinishing);
        }

        #endregion

        /// <summary>
        /// The message key is the same upper-case key that SourceList stamped on each item, and the
        /// value is the item's display name, matched against the loaded lists by equality; the
        /// first match wins, and no match leaves Fleet unchanged.
        /// </summary>
        public void OnSelectedMessage(SearchOptionSelectedMessage selectedMessage)
        {
            if (selectedMessage.Helper is not null)
            {
                // ToUpper makes the key match case-insensitive, so "BillingType" and "BILLINGTYPE"
                // take the same branch.
                switch (selectedMessage.Helper.Key.ToUpper())
                {
                    case "BUSINESSTYPE":
                        var businessType = OperatingSegments.Where(a => a.Name == selectedMessage.Helper.Value).FirstOrDefault();
                        if (businessType is not null)
                        {
                            Fleet.OperatingSegmentDescription = businessType.Name;
                            Fleet.OperatingSegmentId = businessType.Id;
                        }
                        break;

                    case "BILLINGTYPE":
                        var billingType = BillingTypes.Where(a => a.Name == selectedMessage.Helper.Value).FirstOrDefault();
                        if (billingType is not null)
                        {
                            // Chained assignment updates both the fleet's description and the
                            // bound selection text with the chosen name.
                            Fleet.BillingTypeDescription = SelectedBillingTypeString = billingType.Name;
                            Fleet.BillingTypeId = billingType.Id;
                        }
                        break;

                    case "ASSIGNEDCOMPANY":
                        var assignedCompany = Companies.Where(a => a.Name == selectedMessage.Helper.Value).FirstOrDefault();
                        if (assignedCompany is not null)
                        {
                            Fleet.CompanyName = SelectedCompanyString = assignedCompany.Name;
                            Fleet.CompanyId = assignedCompany.Id;
                        }
                        break;

                    case "FINANCIALCONDITION":
                        // Financial conditions are matched on their localized label, since that is
                        // the Value SourceList put on each item.
                        var financialCondition = FinancialCondition.Where(a => a.Condition == selectedMessage.Helper.Value).FirstOrDefault();
                        if (financialCondition is not null)
                        {
                            SelectedFinancialConditionString = financialCondition.Condition;
                            // The list Id becomes the stored byte, which Initialize later uses as
                            // a list index.
                            Fleet.FinancialCondition = (byte)financialCondition.Id;
                        }
                        break;

                    case "MAINSEGMENT":
                        var mainSegment = TransportTypes.Where(a => a.Name == selectedMessage.Helper.Value).FirstOrDefault();
                        if (mainSegment is not null)
                        {
                            Fleet.TranportTypeDescription = mainSegment.Name;
                            Fleet.TransportTypeId = mainSegment.Id;
                        }
                        break;

                    case "PURCHASINGROUTE":
                        var purchasingRoute = PurchasingRoutes.Where(a => a.Name == selectedMessage.Helper.Value).FirstOrDefault();
                        if (purchasingRoute is not null)
                        {
                            Fleet.PurchasingRouteDescription = SelectedPurchasingRouteString = purchasingRoute.Name;
                            Fleet.PurchasingRouteId = purchasingRoute.Id;
                        }
                        break;

                    // No lookup here: the picked text, in the "Last First(Code)" form built by
                    // SourceList, is stored verbatim as the fleet's FE account manager.
                    case "FEACCOUNTMANAGER":
                        {
                            Fleet.AccountManagerFE = selectedMessage.Helper.Value;
                            SelectedAccountManagerFE = selectedMessage.Helper.Value;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the picker items for the given key and opens the search page, passing either the
        /// plain list or, on Windows, a wrapper that also carries the key as PageType.
        /// </summary>
        public async void GoSearchCommand(string param)
        {
            var ItemSource = await SourceList(param);

            // Guard only; SourceList returns an empty list rather than null for an unknown key.
            if (ItemSource == null)
            {
                return;
            }

			if (ApplicationHelper.SelectedPlatform != ApplicationHelper.ApplicationPlatform.Windows)
			{
                await mvxNavigationService.Navigate<SearchViewModel, List<SearchViewHelper>>(ItemSource);
            }
            else
            {
                var localSearchViewPageParameter = new SearchViewWithPageTypeHelper();

                localSearchViewPageParameter.SearchViewHelperList = ItemSource;
                localSearchViewPageParameter.PageType = param;

                // For "CITY" (any case) the wrapper is parked in the session service under a fixed
                // key and only that key string is passed in navigation, which the search page must
                // use to read it back.
                if (param.Equals("CITY", StringComparison.CurrentCultureIgnoreCase))
                {
                    await _sessionService.Set<SearchViewWithPageTypeHelper>("SEARCH_CITY_KEY", localSearchViewPageParameter);
                    await mvxNavigationService.Navigate<SearchWithAddViewModel, string>("SEARCH_CITY_KEY");
                }
                else
                {
                    await mvxNavigationService.Navigate<SearchWithAddViewModel, SearchViewWithPageTypeHelper>(localSearchViewPageParameter);
                }
            }
        }

        #region Properties
        public List<FinancialCondition> FinancialCondition
        {
            get
            {
                return _financialCondition;
            }
            private set
            {
                _financialCondition = value;
                RaisePropertyChanged(() => FinancialCondition);
            }
        }

        /// <summary>
        /// Replacing the fleet also sets the page title to its name.
        /// </summary>
        public Fleet Fleet
        {
            get
            {
                return _fleet;
            }
            private set
            {
                _fleet = value;
                this.Title = _fleet.Name;
                RaisePropertyChanged(() => Fleet);
            }
        }

        public List<Fleet> Fleets
        {
            get
            {
                return _fleets;
            }
            private set
            {
                _fleets = value;
                RaisePropertyChanged(() => Fleets);
            }
        }

        public List<BillingType> BillingTypes
        {
            get
            {
                return _billingTypes;
            }
            private set
            {
                _billingTypes = value;
                RaisePropertyChanged(() => BillingTypes);
            }
        }

        public string SelectedBillingTypeString
        {
            get
            {
                return _selectedBillingTypeString;
            }
            set
            {
                _selectedBillingTypeString = value;
                RaisePropertyChanged(() => SelectedBillingTypeString);
            }
        }

        public string SelectedPurchasingRouteString
        {
            get
            {
                return _selectedPurchasingRouteString;
            }
            set
            {
                _selectedPurchasingRouteString = value;
                RaisePropertyChanged(() => SelectedPurchasingRouteString);
            }
        }

        public string SelectedMainSegmentString
        {
            get
            {
                return _selectedMainSegmentString;
            }
            set
            {
                _selectedMainSegmentString = value;
                RaisePropertyChanged(() => SelectedMainSegmentString);
            }
        }

        public string SelectedFinancialConditionString
        {
            get
            {
                return _selectedFinancialConditionString;
            }
            set
            {
                _selectedFinancialConditionString = value;
                RaisePropertyChanged(() => SelectedFinancialConditionString);
            }
        }

        /// <summary>
        /// Returns an empty string rather than null so text bindings always get a value;
        /// SelectedAccountManagerFE and SelectedAccountManager follow the same rule.
        /// </summary>
        public string SelectedCompanyString
        {
            get
            {
                if (_selectedCompanyString is null)
                    return "";

                return _selectedCompanyString;
            }
            set
            {
                _selectedCompanyString = value;
                RaisePropertyChanged(() => SelectedCompanyString);
            }
        }

        public List<PurchasingRoute> PurchasingRoutes
        {
            get
            {
                return _purchasingRoutes;
            }
            private set
            {
                _purchasingRoutes = value;
                RaisePropertyChanged(() => PurchasingRoutes);
            }
        }

        public List<Company> Companies
        {
            get
            {
                return _companies;
            }
            private set
            {
                _companies = value;
                RaisePropertyChanged(() => Companies);
            }
        }

        public List<TransportType> TransportTypes
        {
            get
            {
                return _transportTypes;
            }
            private set
            {
                _transportTypes = value;
                RaisePropertyChanged(() => TransportTypes);
            }
        }

        public List<OperatingSegment> OperatingSegments
        {
            get
            {
                return _operatingSegments;
            }
            private set
            {
                _operatingSegments = value;
                RaisePropertyChanged(() => OperatingSegments);
            }
        }

        public List<CompanyUsers> AccountManagerFE
        {
            get
            {
                return _accountmanagerFE;
            }
            private set
            {
                _accountmanagerFE = value;
                RaisePropertyChanged(() => AccountManagerFE);
            }
        }

        public string SelectedAccountManagerFE
        {
            get
            {
                if (_selectedaccountmanagerFE == null)
                    return "";

                return _selectedaccountmanagerFE;
            }
            set
            {
                _selectedaccountmanagerFE = value;
                RaisePropertyChanged(() => SelectedAccountManagerFE);
            }
        }

        public List<CompanyUsers> AccountManager
        {
            get
            {
                return _accountmanager;
            }
            private set
            {
                _accountmanager = value;
                RaisePropertyChanged(() => AccountManager);
            }
        }

        public string SelectedAccountManager
        {
            get
            {
                if (_selectedaccountmanager == null)
                    return "";

                return _selectedaccountmanager;
            }
            set
            {
                _selectedaccountmanager = value;
                RaisePropertyChanged(() => SelectedAccountManager);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Called with the item picked in the FE account manager list; a null item is ignored, and
        /// an item that is not a CompanyUsers makes the cast throw InvalidCastException.
        /// </summary>
        public void AccountManagerFESelectedIndexChange(Object parameter)
        {
            var localSelectedItem = (CompanyUsers)parameter;
            if (localSelectedItem is not null)
            {
                // Stores FullName, whereas Initialize displays FullNameWithCompany for a matched
                // user; both forms are recognised by that match on the next load.
                SelectedAccountManagerFE = localSelectedItem.FullName;
                Fleet.AccountManagerFE = localSelectedItem.FullName;
            }
        }
        /// <summary>
        /// MvvmCross calls this after Prepare; the fleet load is started without being awaited, so
        /// base.Initialize completes before the data arrives and onLoaded marks the real end.
        /// </summary>
        public override Task Initialize()
        {
            if (_fleet is not null)
            {
                Initialize(_fleet.Id);
            }

            return base.Initialize();
        }
        /// <summary>
        /// Loads everything for the fleet with the given Id: the fleet itself, every lookup list,
        /// the photo, and the descriptions for each stored Id. If the fleet is not found, the lists
        /// stay empty and only the loading flag and onLoaded are handled.
        /// </summary>
        public async void Initialize(int navigationParameter)
        {
            IsLoading = true;
            IsPhotoLoading = false;
            // Registers the required-name rule that SaveFleet checks through
            // ValidateAllProperties.
            ConfigureValidationRules();
            FleetId = navigationParameter;

            // The navigated fleet supplies only its Id; the copy from the service replaces it
            // below.
            var fleetResult = await _fleetService.GetFleetByIdAsync(FleetId);
            if (fleetResult is not null)
            {
                BillingTypes = await _masterService.GetBillingTypesAsync();
                PurchasingRoutes = await _masterService.GetPurchasingRoutesAsync();
                Companies = await _masterService.GetCompaniesAsync();
                TransportTypes = await _masterService.GetTransportTypesAsync();
                OperatingSegments = await _masterService.GetOperatingSegmentsAsync();
                // Both account manager lists come from the same local users call, one for the FE
                // picker and one for the account manager picker.
                AccountManagerFE = await _masterService.GetUserLocallyAsync(false);
                AccountManager = await _masterService.GetUserLocallyAsync(false);

                // A failed photo download is reported to analytics and does not stop the rest of
                // the load.
                try
                {
                    fleetResult.Image = await _fleetService.DownloadFleetPhotosAsync(fleetResult.Id);
                    // Any result other than an empty string marks a photo as available, which
                    // shows the photo buttons.
                    if (fleetResult.Image != string.Empty)
                        IsPhotoAvailable = true;
                }
                catch (Exception ex)
                {
                    analyticsService.TrackError(ex);
                }

                // Assigned only after the photo is attached so the replacing fleet already carries
                // its image, and the title updates here.
                Fleet = fleetResult;

                SelectedAccountManager = Fleet.FleetAccountManagers.GetAccountManagersName();
                SelectedAccountManagerFE = Fleet.AccountManagerFE;

                // Routed through the share properties to fill their double values; the setters
                // write the same values back into Fleet.
                RetreadBdgShare = Fleet.RetreadBdgShare;
                NewTireBsShare = Fleet.NewTireBsShare;

                // Each nullable Id is resolved to its name only when set; an unknown Id yields a
                // null description through the null-conditional.
                if (Fleet.TransportTypeId.HasValue)
                {
                    var transportType = await _masterService.GetTransportTypeAsync(Fleet.TransportTypeId.Value);
                    Fleet.TranportTypeDescription = transportType?.Name;
                }

                if (Fleet.BillingTypeId.HasValue)
                {
                    var billingType = await _masterService.GetBillingTypeAsync(Fleet.BillingTypeId.Value);
                    Fleet.BillingTypeDescription = billingType?.Name;
                }

                // OperatingSegmentId is looked up without a HasValue check, unlike the other Ids.
                var selectedOperatingSegement = await _masterService.GetOperatingSegmentAsync(Fleet.OperatingSegmentId);
                Fleet.OperatingSegmentDescription = selectedOperatingSegement?.Name;

                if (Fleet.PurchasingRouteId.HasValue)
                {
                    var selectedPurchasingRoute = await _masterService.GetPurchasingRouteAsync(Fleet.PurchasingRouteId.Value);
                    Fleet.PurchasingRouteDescription = selectedPurchasingRoute?.Name;
                }

                if (Fleet.CountryId >= 0)
                {
                    var selectedCountry = await _masterService.GetCountryAsync(Fleet.CountryId);
                    if (selectedCountry is not null)
                        Fleet.CountryString = selectedCountry.Name;
                }
                
                // Picks the label by using the stored byte as a list position, so a stored value
                // must lie within 0 to 3, matching the four entries built in the constructor.
                if (Fleet.FinancialCondition >= (byte)0)
                {
                    SelectedFinancialConditionString = FinancialCondition[(int)Fleet.FinancialCondition].Condition;
                }

                SelectedAccountManager = Fleet.FleetAccountManagers.GetAccountManagersName();
                if (Fleet.AccountManagerFE != null)
                {
                    // The stored value is compared case-insensitively against user name, full name
                    // and full name with company, so "jdoe", a full name or its with-company form
                    // all match the same user, which is then shown in with-company form.
                    var selectedaccountmanagerfe = AccountManagerFE.Where(x => x.UserName.ToLower() == Fleet.AccountManagerFE.ToLower() || x.FullName.ToLower() == Fleet.AccountManagerFE.ToLower() || x.FullNameWithCompany.ToLower() == Fleet.AccountManagerFE.ToLower()).FirstOrDefault();
                    if (selectedaccountmanagerfe != null)
                        SelectedAccountManagerFE = selectedaccountmanagerfe.FullNameWithCompany;
                    else
                        SelectedAccountManagerFE = Fleet.AccountManagerFE;
                }
            }

            // Reached on both the found and the not-found path, so the page never stays in the
            // loading state after a completed load.
            IsLoading = false;
            if (onLoaded != null)
            {
                onLoaded(null, null);
            }
        }
        /// <summary>
        /// Maps the lookup list for the given key into picker items, each stamped with that key so
        /// OnSelectedMessage can route the selection back. An unknown key gives an empty list, and
        /// a null key throws from ToUpper.
        /// </summary>
        public async Task<List<SearchViewHelper>> SourceList(string source)
        {
            var ItemSourceList = new List<SearchViewHelper>();

            switch (source.ToUpper())
            {
                case "BILLINGTYPE":
                    if (BillingTypes != null)
                    {
                        foreach (BillingType type in BillingTypes)
                        {
                            ItemSourceList.Add(new SearchViewHelper { Id = type.Id, Value = type.Name, Key = "BILLINGTYPE" });
                        }
                    }
                    break;

                case "BUSINESSTYPE":
                    if (OperatingSegments != null)
                    {
                        foreach (OperatingSegment type in OperatingSegments)
                        {
                            ItemSourceList.Add(new SearchViewHelper { Id = type.Id, Value = type.Name, Key = "BUSINESSTYPE" });
                        }
                    }
                    break;

                case "ASSIGNEDCOMPANY":
                    if (Companies != null)
                    {
                        foreach (Company type in Companies)
                        {
                            ItemSourceList.Add(new SearchViewHelper { Id = type.Id, Value = type.Name, Key = "ASSIGNEDCOMPANY" });
                        }
                    }
                    break;

                case "FINANCIALCONDITION":
                    if (FinancialCondition != null)
                    {
                        foreach (FinancialCondition type in FinancialCondition)
                        {
                            ItemSourceList.Add(new SearchViewHelper { Id = type.Id, Value = type.Condition, Key = "FINANCIALCONDITION" });
                        }
                    }
                    break;

                case "PURCHASINGROUTE":
                    if (PurchasingRoutes != null)
                    {
                        foreach (PurchasingRoute type in PurchasingRoutes)
                        {
                            ItemSourceList.Add(new SearchViewHelper { Id = type.Id, Value = type.Name, Key = "PURCHASINGROUTE" });
                        }
                    }
                    break;

                // User items carry Id -1 and a "Last First(Code)" display value, so the picker has
                // no Id to return for them, only this text.
                case "ACCOUNTMANAGER":
                    if (AccountManager != null)
                    {
                        foreach (CompanyUsers type in AccountManager)
                        {
                            ItemSourceList.Add(new SearchViewHelper { Id = -1, Value = type.LastName + " " + type.FirstName + "(" + type.CompanyCode + ")", Key = "ACCOUNTMANAGER" });
                        }
                    }
                    break;

                case "FEACCOUNTMANAGER":
                    if (AccountManagerFE != null)
                    {
                        foreach (CompanyUsers type in AccountManagerFE)
                        {
                            ItemSourceList.Add(new SearchViewHelper { Id = -1, Value = type.LastName + " " + type.FirstName + "(" + type.CompanyCode + ")", Key = "FEACCOUNTMANAGER" });
                        }
                    }
                    break;

                case "MAINSEGMENT":
                    if (TransportTypes != null)
                    {
                        foreach (TransportType type in TransportTypes)
                        {
                            ItemSourceList.Add(new SearchViewHelper { Id = type.Id, Value = type.Name, Key = "MAINSEGMENT" });
                        }
                    }
                    break;
            }

            return ItemSourceList;
        }

        /// <summary>
        /// Closes the page, but asks first when CanSave reports edits: the No button (labelled
        /// Discard) closes without saving, while the Yes button (Keep editing) leaves the page
        /// open.
        /// </summary>
        private async void DoGoBack()
        {
            if (await CanSave() == true)
            {
                var buttons = new Dictionary<DialogResponse, string>
                {
                    { DialogResponse.No, ResourceLoader.GetString("Discard") },
                    { DialogResponse.Yes, ResourceLoader.GetString("KeepEditing") }
                };
                var messageResult = await dialogManager.ShowMessageAsync(ResourceLoader.GetString("WarningFleetNotSave"), Fleet.Name, DialogButton.YesNo, buttons);
                if (messageResult.Response == DialogResponse.No)
                {
                    // The subscription is dropped before closing so this page no longer receives
                    // picker selections.
                    unsubscribeSearchMessage();
                    await mvxNavigationService.Close(this, null);
                }
            }
            else
            {
                unsubscribeSearchMessage();
                await mvxNavigationService.Close(this, null);
            }
        }

        /// <summary>
        /// Despite the name, returns whether the edited fleet differs from a fresh copy from the
        /// service. Only the fifteen fields compared below count; a change to the photo or
        /// financial condition alone lets the page close without a prompt.
        /// </summary>
        private async Task<bool> CanSave()
        {
            bool isModified = false;

            // Re-reads the stored fleet on each call, so the comparison reflects what the service
            // holds now, not what was loaded.
            var oldFleet = await _fleetService.GetFleetByIdAsync(FleetId);
            // Nullable Ids and shares compare with lifted equality, so null equals null and null
            // differs from any value.
            if (oldFleet.Name == Fleet.Name
             && oldFleet.CountryId == Fleet.CountryId
             && oldFleet.BillingTypeId == Fleet.BillingTypeId
             && oldFleet.PurchasingRouteId == Fleet.PurchasingRouteId
             && oldFleet.CompanyId == Fleet.CompanyId
             && oldFleet.DealHealth == Fleet.DealHealth
             && oldFleet.TransportTypeId == Fleet.TransportTypeId
             && oldFleet.OperatingSegmentId == Fleet.OperatingSegmentId
             && oldFleet.TotalNoOfUnits == Fleet.TotalNoOfUnits
             && oldFleet.NewTireYearlyDemand == Fleet.NewTireYearlyDemand
             && oldFleet.NewTireBsShare == Fleet.NewTireBsShare
             && oldFleet.RetreadYearlyDemand == Fleet.RetreadYearlyDemand
             && oldFleet.RetreadBdgShare == Fleet.RetreadBdgShare
             && oldFleet.IsContractualBusiness == Fleet.IsContractualBusiness
             && oldFleet.AccountManagerFE == Fleet.AccountManagerFE)
            {

            }
            else
                isModified = true;

            return isModified;
        }

        /// <summary>
        /// Unsubscribes but, unlike UnsubscribeSearchOptionSelectedMessage, leaves _searchToken
        /// set; ViewDestroy or the next instance's subscribe call clears it afterwards.
        /// </summary>
        private void unsubscribeSearchMessage()
        {

            if (_searchToken is not null)
            {
                _messenger.Unsubscribe<SearchOptionSelectedMessage>(_searchToken);
            }
        }

        /// <summary>
        /// Saves only when the fleet passes validation: syncs the photo against the stored one,
        /// normalizes the name, persists, and closes with the saved fleet as result. A failed save
        /// or UnauthorizedAccessException shows a message and leaves the page open.
        /// </summary>
        private async Task SaveFleet()
        {
            // Runs the rule set from ConfigureValidationRules; HasErrors below reflects its
            // outcome.
            this.ValidateAllProperties();
            if (Fleet is not null)
            {
                if (HasErrors is false)
                {
                    IsLoading = true;
                    LoadingText = "Saving";

                    // A fresh stored copy supplies the old photo path and the fallback FE account
                    // manager.
                    var oldFleet = await _fleetService.GetFleetByIdAsync(FleetId);

                    // Local Photo
                    var localPhotoResult = await _fleetService.GetPhotos(PhotoUploadTable.Fleet.ToString(), Fleet.Id);
                    // The stored image is taken from the first local photo record for this fleet,
                    // or null when there is none.
                    oldFleet.Image = localPhotoResult?.FirstOrDefault()?.ImagePath;

                    // The photo is touched only when the edited path differs from the stored one,
                    // for example after RemovePhoto set it to an empty string.
                    if (oldFleet.Image != Fleet.Image)
                    {
                        Fleet.IsPhotoUpdated = true;
                        // A new image is uploaded only when online and the path is not blank; when
                        // offline, or after a removal, control falls to the delete branch, which
                        // runs when the old path is not an empty string.
                        if (await platformService.IsConnectedToNetwork() && !string.IsNullOrWhiteSpace(Fleet.Image))
                        {
                            await _fleetService.UploadFleetPhoto(Fleet.Id, Fleet.Image);
                        }
                        else if (oldFleet.Image != string.Empty)
                        {
                            await _fleetService.DeleteFleetPhotoAsync(PhotoUploadTable.Fleet.ToString(), Fleet.Id, oldFleet.Image);
                        }
                    }

                    // The FE account manager falls back to the stored value only when none is set,
                    // so a selection made on this screen is persisted by this save.
                    Fleet.AccountManagerFE = Fleet.AccountManagerFE ?? oldFleet.AccountManagerFE;

                    // Trims the name and strips line feeds, so "  North Depot\n" is saved as
                    // "North Depot".
                    Fleet.Name = Fleet?.Name.Trim().Replace("\n", "");
                    try
                    {
                        // A false result from the service means the save failed; the page stays
                        // open with an error message.
                        if (await _fleetService.SaveFleetAsync(Fleet))
                        {
                            // Closing with Fleet makes it the result returned to the page that
                            // opened this one.
                            await mvxNavigationService.Close(this, Fleet);
                            unsubscribeSearchMessage();
                        }
                        else
                            await dialogManager.ShowMessageAsync(ResourceLoader.GetString("SaveError"), Fleet.Name);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // Reported separately so the user sees an access message rather than the
                        // generic save error; other exception types are not caught here.
                        await dialogManager.ShowMessageAsync(ResourceLoader.GetString("UnauthorizedAccess"), Fleet.Name);
                    }

                    IsLoading = false;
                }
            }
        }

        /// <summary>
        /// Fleet name is the only required field; the message text is localized.
        /// </summary>
        private void ConfigureValidationRules()
        {
            var mustFillinText = ResourceLoader.GetString("Message_FS_Required");
            Validator.AddRequiredRule(() => Fleet.Name, mustFillinText);
        }

        /// <summary>
        /// Clearing the image to an empty string hides the photo buttons, and the next save then
        /// sees it differ from the stored path.
        /// </summary>
        public void RemovePhoto()
        {
            Fleet.Image = string.Empty;

            ShowHideButton(Fleet.Image);
        }

        /// <summary>
        /// A blank or whitespace path leaves the current image and button state unchanged.
        /// </summary>
        public void SetPhoto(string imagePath)
        {
            if (!string.IsNullOrWhiteSpace(imagePath))
            {
                Fleet.Image = imagePath;

                ShowHideButton(Fleet.Image);
            }
        }

        /// <summary>
        /// The photo buttons are shown only when a fleet exists and it has a non-blank image path.
        /// </summary>
        private void ShowHideButton(string imagePath)
        {
            IsPhotoAvailable = Fleet != null && !string.IsNullOrWhiteSpace(imagePath);
        }

        /// <summary>
        /// Captures a photo, sets it on the fleet on success, or shows the first error message on
        /// failure; IsPhotoLoading is cleared on both paths so the photo commands can run again.
        /// </summary>
        private async Task HandleTakePhotoCommand()
        {
            IsPhotoLoading = true;
            // A new GUID per capture gives each photo a distinct file name within the media
            // folder.
            var actionResult = await mediaService.TakePhoto("ScrappedInspectionPhotos", Guid.NewGuid().ToString(), PhotoResolution.Medium);
            if (actionResult.IsFailure())
            {
                await dialogManager.ShowMessageAsync(actionResult.ErrorMessages.FirstOrDefault(), ResourceLoader.GetString("Error"));
                IsPhotoLoading = false;
            }
            else
            {
                SetPhoto(actionResult.Result);
                IsPhotoLoading = false;
            }
        }
        /// <summary>
        /// Same flow as HandleTakePhotoCommand, but picks an existing image from the device.
        /// </summary>
        private async Task HandleSelectPhotoCommand()
        {
            IsPhotoLoading = true;
            var actionResult = await mediaService.SelectImageFromDevice();
            if (actionResult.IsFailure())
            {
                await dialogManager.ShowMessageAsync(actionResult.ErrorMessages.FirstOrDefault(), ResourceLoader.GetString("Error"));
                IsPhotoLoading = false;
            }
            else
            {
                SetPhoto(actionResult.Result);
                IsPhotoLoading = false;
            }
        }

        private void HandleRemovePhotoCommand()
        {
            RemovePhoto();
        }

        /// <summary>
        /// Photo commands may run only while no capture or pick is in progress.
        /// </summary>
        private bool CanExecutePhotoCommand()
        {
            return !IsPhotoLoading;
        }
        #endregion

        /// <summary>
        /// Called by MvvmCross before Initialize; the fleet is stored directly in the field, so the
        /// title is not set until Initialize loads the fresh copy.
        /// </summary>
        public void Prepare(Fleet parameter)
        {
            _fleet = parameter;
        }
    }
}
