/*
 * Shows one fleet contact for viewing or editing, or starts a new one, and saves it through the
 * fleet service. MvvmCross hands a FleetContactDetailsArgs to Prepare, and then Initialize()
 * passes one of its values to Initialize(object). That method builds the lookup lists for
 * position, depot and influence level, then either creates a contact with Id -1 or loads an
 * existing one and fills in its display names. For a picker field, SearchCommand sends a
 * SearchViewHelper list to SearchViewModel, and the chosen item returns as a
 * SearchOptionSelectedMessage that OnSelectedMessage writes onto FleetContact. Saving and going
 * back both close the page and choose where to go next from the platform and from IsFromEmailPage.
 */
using Belvabex.Common.App.Core.Messages;
using System.Net.Http;
using Akavache;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Validation;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using System.Linq;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// MvvmCross calls Prepare before Initialize(), so the args are already stored when the loading
    /// dispatch in Initialize() reads them.
    /// </summary>
    public class FleetContactDetailsPageViewModel : BaseViewModel,
        IMvxViewModel<FleetContactDetailsArgs>
    {
        #region "Variables"
        private readonly IFleetService _fleetService;
        private readonly IMasterService _masterService;
        private readonly IAnalyticsService analyticsService;
        private readonly IPlatformService platformService;
        private readonly IDialogManager dialogManager;
        private readonly IMvxNavigationService navigationService;
        /// <summary>
        /// The field is static, so every instance shares one token. Each constructor swaps it for
        /// its own subscription, which means only the most recently built page gets search
        /// selections.
        /// </summary>
        protected static MvxSubscriptionToken _searchToken;
        private IMvxMessenger _messenger;
        /// <summary>
        /// Holds the args from Prepare. If it is null, Initialize() starts no loading at all.
        /// </summary>
        private FleetContactDetailsArgs fleetContactDetailsArgs;
        /// <summary>
        /// Is true when the page was opened from the TireMaintainanceIssueEmail page. Saving and
        /// going back use it to choose between returning to that page and opening the "Contacts"
        /// tab.
        /// </summary>
        private bool _isFromEmailPage;
        private Depot _selectedDepot;
        private IReadOnlyCollection<ContactPositions> _contactposition;
        private FleetContact _fleetContact;
        private IReadOnlyCollection<Depot> _depots;
        /// <summary>
        /// Is null until the awaited load in Initialize(object) finishes. OnSelectedMessage and the
        /// name lookup for an existing contact both dereference it.
        /// </summary>
        private List<InfluenceLevel> _influenceLevels;
        private Fleet _fleet;
        private List<Fleet> _fleets;
        /// <summary>
        /// Starts at "0" in the constructor. Its setter raises no change notification.
        /// </summary>
        private string _financialCondition;
        private List<BillingType> _billingTypes;
        private List<PurchasingRoute> _purchasingRoutes;
        private List<Company> _companies;
        private List<TransportType> _transportTypes;
        private List<OperatingSegment> _operatingSegments;
        private bool _isPhotoAvailable;
        /// <summary>
        /// Backs PhotoImagePath. The setter also copies this value into
        /// FleetContact.ContactPicture.
        /// </summary>
        private string photoImagePath;
        #endregion "Variables"

        #region "Events"
        /// <summary>
        /// Raised once at the end of Initialize(object), with a null sender and null args, after
        /// the contact and its lookups have been loaded.
        /// </summary>
        public event EventHandler onLoaded;
        #endregion "Events"

        #region "Public Methods"
        public MvxAsyncCommand SaveFleetContactCommand { get; set; }
        public MvxCommand SaveFleetContactToWindowsContactsCommand { get; set; }
        /// <summary>
        /// Holds the id of an existing contact and is set only on the load-by-id path of
        /// Initialize(object). IsContactModifiedAsync fetches the stored copy using this id, not
        /// FleetContact.Id.
        /// </summary>
        public int FleetContactId { get; set; }
        public MvxCommand RemovePhotoCommand { get; set; }
        public MvxCommand TakePhotoCommand { get; set; }
        public MvxCommand TakePhotoFromLocalCommand { get; set; }

        /// <summary>
        /// Takes a picker key: "POSITION", "DEPOT" or "LEVELOFINFLUENCE", in any case.
        /// </summary>
        public IMvxAsyncCommand<string> SearchCommand { get; set; }

        public bool IsFromEmailPage
        {
            get { return _isFromEmailPage; }
            set
            {
                _isFromEmailPage = value;
                RaisePropertyChanged(nameof(IsFromEmailPage));
            }
        }
        #endregion "Public Methods"
        #region "Constructor"
        public FleetContactDetailsPageViewModel(IMvxMessenger messenger,
            IResourceLoader resourceLoader, IFleetService fleetService,
            IMasterService masterService,
            IAnalyticsService analyticsService,
            IPlatformService platformService,
            IDialogManager dialogManager,
            IMvxNavigationService mvxNavigationService)
        {
            _messenger = messenger;
            ResourceLoader = resourceLoader;
            FinancialCondition = "0";
            _fleetService = fleetService;
            _masterService = masterService;
            this.analyticsService = analyticsService;
            this.platformService = platformService;
            this.dialogManager = dialogManager;
            navigationService = mvxNavigationService;
            IsFirstLoad = true;
            IsPhotoAvailable = false;
            // These lists start out empty so that bound views see collections that are not null.
            BillingTypes = new List<BillingType>();
            PurchasingRoutes = new List<PurchasingRoute>();
            Companies = new List<Company>();
            TransportTypes = new List<TransportType>();
            OperatingSegments = new List<OperatingSegment>();

            // CanGoBack disables the command while IsLoading is true, so the user cannot leave in
            // the middle of a load or a save.
            GoBackCommand = new MvxCommand(DoGoBack, CanGoBack);
            SaveFleetContactCommand = new MvxAsyncCommand(SaveFleetContact);
            RemovePhotoCommand = new MvxCommand(RemovePhoto);
            GoBackCommand = new MvxCommand(DoGoBack, CanGoBack);
            SearchCommand = new MvxAsyncCommand<string>(async (param) => await GoSearchCommand(param));
            // Because the token is static, a subscription left by an earlier instance is removed
            // here first, so a selection is not handled twice.
            if (_searchToken != null)
            {
                _messenger.Unsubscribe<SearchOptionSelectedMessage>(_searchToken);
                _searchToken = null; // this will prevent multiple calls
            }
            if (_searchToken == null)
            {
                // MvvmCross messenger subscriptions hold weak references by default. Keeping the
                // token in a field keeps this handler subscribed.
                _searchToken = _messenger.Subscribe<SearchOptionSelectedMessage>(OnSelectedMessage);
            }
        }
        #endregion "Constructor"
        #region "Search"
        /// <summary>
        /// Navigates to SearchViewModel only when SourceList produces at least one entry. For
        /// example, "DEPOT" before any depots have loaded gives an empty list, and nothing happens.
        /// An unknown key also gives an empty list.
        /// </summary>
        public async Task GoSearchCommand(string param)
        {
            var sourceList = SourceList(param);

            if (sourceList == null) return;
            if (sourceList.Any())
            {
                await navigationService.Navigate<SearchViewModel, List<SearchViewHelper>>(sourceList);
            }

        }
        /// <summary>
        /// Removes the handler but leaves _searchToken set. The next constructor then calls
        /// Unsubscribe with that same token before it subscribes again.
        /// </summary>
        private void unsubscribeSearchMessage()
        {
            if (_searchToken != null)
            {
                _messenger.Unsubscribe<SearchOptionSelectedMessage>(_searchToken);
            }

        }
        /// <summary>
        /// Compares the message key case-insensitively. Positions and influence levels are matched
        /// on the display text in Helper.Value, and depots on Helper.Id. For example, Key "Depot"
        /// with Id 12 sets FleetDepotId to 12 and copies that depot's DisplayName. If nothing
        /// matches, the contact is left unchanged.
        /// </summary>
        public void OnSelectedMessage(SearchOptionSelectedMessage selectedMessage)
        {
            if (selectedMessage.Helper != null && selectedMessage.Helper.Key != null)
            {
                switch (selectedMessage.Helper.Key.ToUpper())
                {
                    case "POSITION":
                        {
                            // Matches on the position text because SourceList put that text in
                            // Value. If two positions had the same text, the first one in the list
                            // would win.
                            var selectedItem = ContactPosition.FirstOrDefault(a => a.Position == selectedMessage.Helper.Value);
                            if (selectedItem != null)
                            {
                                FleetContact.Position = selectedItem.Position;
                                FleetContact.PositionId = selectedItem.Id;
                            }
                        }
                        break;
                    case "DEPOT":
                        {
                            var selectedItem = Depots.FirstOrDefault(d => d.Id == selectedMessage.Helper.Id);
                            if (selectedItem != null)
                            {
                                FleetContact.FleetDepotName = selectedItem.DisplayName;
                                FleetContact.FleetDepotId = selectedItem.Id;
                            }
                        }
                        break;
                    case "LEVELOFINFLUENCE":
                        {
                            var selectedItem = InfluenceLevels.FirstOrDefault(a => a.Name == selectedMessage.Helper.Value);
                            if (selectedItem != null)
                            {
                                FleetContact.InfluenceLevelId = selectedItem.Id;
                                FleetContact.InfluenceLevelName = selectedItem.Name;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion
        #region "Properties"

        /// <summary>
        /// Initialize(object) sets this to either a new contact with Id -1 or the contact loaded by
        /// id. Validation rules, photo handling and saving all read it.
        /// </summary>
        public FleetContact FleetContact
        {
            get
            {
                return _fleetContact;
            }
            set
            {
                _fleetContact = value;
                RaisePropertyChanged(nameof(FleetContact));
            }
        }
        /// <summary>
        /// Assigning a depot copies its Id and DisplayName onto FleetContact, so FleetContact must
        /// not be null at that point. Assigning null clears the field, raises no notification and
        /// leaves the contact's depot as it was.
        /// </summary>
        public Depot SelectedDepot
        {
            get
            {
                return _selectedDepot;
            }
            set
            {
                _selectedDepot = value;
                if (_selectedDepot != null)
                {
                    FleetContact.FleetDepotId = SelectedDepot.Id;
                    FleetContact.FleetDepotName = SelectedDepot.DisplayName;
                    RaisePropertyChanged(nameof(SelectedDepot));
                }
            }
        }

        /// <summary>
        /// Each read returns a new list sorted by Name. The search list is therefore in Name order,
        /// even though its entries show DisplayName.
        /// </summary>
        public IReadOnlyCollection<Depot> Depots
        {
            get
            {
                if (_depots != null)
                {
                    return _depots.OrderBy(x => x.Name).ToList();
                }
                else
                {
                    return _depots;
                }
            }
            set
            {
                _depots = value;
                RaisePropertyChanged(nameof(Depots));
            }
        }
        /// <summary>
        /// Filled by ConvertContactPositionfromEnumToList, where the Ids are 1-based positions in
        /// the enum array.
        /// </summary>
        public IReadOnlyCollection<ContactPositions> ContactPosition
        {
            get
            {
                return _contactposition;
            }
            set
            {
                _contactposition = value;
                RaisePropertyChanged(nameof(ContactPosition));
            }
        }
        public List<InfluenceLevel> InfluenceLevels
        {
            get
            {
                return _influenceLevels;
            }
            private set
            {
                _influenceLevels = value;
                RaisePropertyChanged(nameof(InfluenceLevels));
            }
        }
        /// <summary>
        /// The setter reads _fleet.Name to set Title, so assigning null would throw a
        /// NullReferenceException. Initialize(object) writes _fleet directly when it creates a
        /// placeholder.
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
                Title = _fleet.Name;
                RaisePropertyChanged(nameof(Fleet));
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
                RaisePropertyChanged(nameof(Fleets));
            }
        }
        public string FinancialCondition
        {
            get
            {
                return _financialCondition;
            }
            set
            {
                _financialCondition = value;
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
                RaisePropertyChanged(nameof(BillingTypes));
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
                RaisePropertyChanged(nameof(PurchasingRoutes));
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
                RaisePropertyChanged(nameof(Companies));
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
                RaisePropertyChanged(nameof(TransportTypes));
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
                RaisePropertyChanged(nameof(OperatingSegments));
            }
        }


        /// <summary>
        /// Set only through ShowHideButton. It is true when the contact has a picture path that is
        /// not blank.
        /// </summary>
        public bool IsPhotoAvailable
        {
            get
            {
                return _isPhotoAvailable;
            }
            private set
            {
                _isPhotoAvailable = value;
                RaisePropertyChanged(nameof(IsPhotoAvailable));
            }
        }
        #endregion "Properties"
        #region "Functions"

        /// <summary>
        /// Returns a new list that is never null. Its Keys are upper-case strings that match the
        /// cases in OnSelectedMessage. For example, three positions give three entries with Ids 1
        /// to 3 and Key "POSITION". Note that source.ToUpper() throws if source is null.
        /// </summary>
        public List<SearchViewHelper> SourceList(string source)
        {
            List<SearchViewHelper> searchViewHelper = new List<SearchViewHelper>();
            switch (source.ToUpper())
            {
                case "POSITION":
                    if (ContactPosition != null)
                    {
                        foreach (var item in ContactPosition)
                        {
                            searchViewHelper.Add(new SearchViewHelper { Id = item.Id, Value = item.Position, Key = "POSITION" });
                        }
                    }
                    break;
                case "DEPOT":
                    if (Depots != null)
                    {
                        foreach (var item in Depots)
                        {
                            searchViewHelper.Add(new SearchViewHelper { Id = item.Id, Value = item.DisplayName, Key = "DEPOT" });
                        }
                    }
                    break;
                case "LEVELOFINFLUENCE":
                    if (InfluenceLevels != null)
                    {
                        foreach (var item in InfluenceLevels)
                        {
                            searchViewHelper.Add(new SearchViewHelper { Id = item.Id, Value = item.Name, Key = "LEVELOFINFLUENCE" });
                        }
                    }
                    break;
                default:
                    break;
            }
            return searchViewHelper;
        }

        /// <summary>
        /// The rules capture lambdas that are evaluated later, so FleetContact can still be null
        /// when they are registered. The Trim checks reject names made only of spaces, such as "
        /// ". A failure is tracked and then rethrown.
        /// </summary>
        private void ConfigureValidationRules()
        {
            try
            {
                var required = ResourceLoader.GetString("Message_FS_Required");

                var invalidEmailFormat = ResourceLoader.GetString("InvalidEmailFormat");
                var invalid = ResourceLoader.GetString("ValueEmptyError");
                Validator.AddRequiredRule(() => FleetContact.FirstName, required);

                Validator.AddRequiredRule(() => FleetContact.LastName, required);

                Validator.StringIsEmailRule(() => FleetContact.Email, invalidEmailFormat);

                Validator.AddValidationRule(() => FleetContact.FirstName, () => (FleetContact.FirstName.Trim() != string.Empty), invalid);

                Validator.AddValidationRule(() => FleetContact.LastName, () => (FleetContact.LastName.Trim() != string.Empty), invalid);
            }
            catch (Exception ex)
            {
                this.analyticsService.TrackError(ex);
                throw ex;
            }
        }

        #region IMvxViewModel
        /// <summary>
        /// Uses the first of FleetId, Fleet and PageNavigationParameter that is set.
        /// Initialize(object) is async void, so base.Initialize() runs before loading finishes. The
        /// end of loading is signalled by onLoaded and by IsLoading returning to false.
        /// </summary>
        public override Task Initialize()
        {
            if (fleetContactDetailsArgs != null)
            {
                if (fleetContactDetailsArgs.FleetId.HasValue)
                {
                    // Boxing the value sends the call to the object overload, where the load-by-id
                    // branch unboxes it with (int).
                    Initialize((object)fleetContactDetailsArgs.FleetId);
                }
                else if (fleetContactDetailsArgs.Fleet != null)
                {
                    Initialize(fleetContactDetailsArgs.Fleet);
                }
                else if (fleetContactDetailsArgs.PageNavigationParameter != null)
                {
                    Initialize(fleetContactDetailsArgs.PageNavigationParameter);
                }
            }
            return base.Initialize();
        }

        /// <summary>
        /// The typed overloads only box their argument and forward it to Initialize(object).
        /// </summary>
        public void Initialize(int fleetId)
        {
            Initialize((object)fleetId);
        }
        public void Initialize(Fleet fleet)
        {
            Initialize((object)fleet);
        }
        public void Initialize(PageNavigationParameter parameter)
        {
            Initialize((object)parameter);
        }

        /// <summary>
        /// The validation rules and the position list are set up before the first await, and
        /// InfluenceLevels is awaited before any branch, because the existing-contact path resolves
        /// names from both. There are three paths: a Fleet gives a new contact, a parameter holding
        /// "FleetId" gives a new contact for that fleet, and anything else loads a contact by id.
        /// </summary>
        public async void Initialize(Object navigationParameter)
        {
            IsLoading = true;
            // Writes the field directly so that the Fleet setter, which reads Name for Title, is
            // skipped.
            _fleet = new Fleet();
            ConfigureValidationRules();
            ConvertContactPositionfromEnumToList();
            // Is null unless the argument is a PageNavigationParameter.
            PageNavigationParameter parameters = navigationParameter as PageNavigationParameter;
            InfluenceLevels = await _masterService.GetInfluenceLevelsAsync();



            // This is an exact type comparison, so a subclass of Fleet would fall through to the
            // other branches.
            if (navigationParameter.GetType() == typeof(Fleet))
            {
                Fleet = navigationParameter as Fleet;
                FleetContact = new FleetContact();
                // An Id of -1 marks a contact that has not been saved yet.
                FleetContact.Id = -1;
                FleetContact.FleetId = Fleet.Id;
                Depots = await _fleetService.GetDepotsAsync(Fleet.Id);
            }
            else
            {
                if (parameters != null && parameters.Parameters.ContainsKey("FleetId"))
                {
                    FleetContact = new FleetContact();
                    FleetContact.Id = -1;
                    FleetContact.FleetId = Convert.ToInt32(parameters.Parameters["FleetId"]);
                    Depots = await _fleetService.GetDepotsAsync(FleetContact.FleetId);
                    if (Depots != null)
                    {
                        var depot = Depots.FirstOrDefault(a => a.Id == FleetContact.FleetDepotId);
                        if (depot != null)
                        {
                            FleetContact.FleetDepotName = depot.DisplayName;
                        }
                    }

                    if (parameters.From == NavigationPageName.TireMaintainanceIssueEmail)
                    {
                        IsFromEmailPage = true;
                    }
                }
                else
                {
                    // A value whose text contains "from", in any case, is converted from its
                    // string form into a PageNavigationParameter. The contact id is taken only
                    // when From is TireMaintainanceIssueEmail; otherwise FleetContactId keeps its
                    // current value.
                    if (!ObjectExtensions.IsNull(navigationParameter) && navigationParameter.ToString().ToLower().Contains("from"))
                    {
                        parameters = (PageNavigationParameter)navigationParameter.ToString();
                        if (parameters.Parameters.ContainsKey("FleetContactId") && parameters.From == NavigationPageName.TireMaintainanceIssueEmail)
                        {
                            FleetContactId = Convert.ToInt32(parameters.Parameters["FleetContactId"]);
                            IsFromEmailPage = true;
                        }
                    }
                    else
                    {
                        // Unboxes the argument as an int. Any other boxed type throws an
                        // InvalidCastException.
                        FleetContactId = (int)navigationParameter;
                        IsFromEmailPage = false;
                    }
                    // Before the contact is assigned, its depot, influence level and position
                    // names are filled in from the lookup lists, so the bound fields show text
                    // rather than bare ids. For example, PositionId 3 becomes the text of the
                    // third entry in the enum-derived list.
                    var fleetContact = await _fleetService.GetFleetContactByIdAsync(FleetContactId);

                    if (fleetContact != null)
                    {
                        Depots = await _fleetService.GetDepotsAsync(fleetContact.FleetId);
                        if (fleetContact.FleetDepotId != null)
                        {
                            if (Depots != null)
                            {
                                if (Depots.Count() > 0)
                                {
                                    var depot = Depots.Where(x => x.Id == fleetContact.FleetDepotId).FirstOrDefault();
                                    if (depot != null)
                                    {
                                        fleetContact.FleetDepotName = depot.DisplayName;
                                    }
                                }
                            }
                        }
                        if (fleetContact.InfluenceLevelId != null)
                        {
                            if (InfluenceLevels.Count() > 0)
                            {
                                var levelofInfluence = InfluenceLevels.Where(x => x.Id == fleetContact.InfluenceLevelId).FirstOrDefault();
                                if (levelofInfluence != null)
                                {
                                    fleetContact.InfluenceLevelName = levelofInfluence.Name;
                                }
                            }
                        }
                        if (fleetContact.PositionId != null)
                        {
                            if (ContactPosition.Count() > 0)
                            {
                                var Position = ContactPosition.Where(x => x.Id == fleetContact.PositionId).FirstOrDefault();
                                if (Position != null)
                                {
                                    fleetContact.Position = Position.Position;
                                }
                            }
                        }
                        FleetContact = fleetContact;
                        if (FleetContact != null)
                        {
                            Title = FleetContact.ContactFullName;
                            // SetPhoto ignores a null or empty path, so IsPhotoAvailable stays
                            // false when the contact has no photo.
                            SetPhoto(await _fleetService.GetFleetContactPhotoAysnc(FleetContact.Id, fleetContact.PhotoPath));
                        }
                    }

                }

            }

            // Refreshes the photo flag from ContactPicture, which PhotoImagePath may have set just
            // above.
            if (FleetContact != null)
            {
                ShowHideButton(FleetContact.ContactPicture);
            }
            if (onLoaded != null)
            {
                onLoaded(null, null);
            }
            // Re-enables going back through CanGoBack.
            IsLoading = false;
        }

        /// <summary>
        /// Every path unsubscribes from search results before leaving. On iOS the page closes and
        /// a ValueAddorUpdatedMessage tells the origin page, either the fleet e-mail page or the
        /// fleet details page, to refresh. On other platforms the page closes and, unless the user
        /// came from the e-mail page, the main page opens on "Contacts".
        /// </summary>
        private async void DoGoBack()
        {
            // When the service returns no contact for FleetContactId, or none of the seven
            // compared fields differ, the page is left without a dialog.
            if (await IsContactModifiedAsync())
            {
                var dialogResult = new Dictionary<DialogResponse, string>()
                {
                    {DialogResponse.Ok, this["Discard"] },
                    {DialogResponse.Cancel, this["KeepEditing"]}
                };


                var response = await dialogManager.ShowMessageAsync(this["WarningFleetNotSave"]
        , FleetContact.FirstName + " " + FleetContact.LastName, DialogButton.OkCancel, dialogResult);
                if (response.Response == DialogResponse.Ok)
                {
                    unsubscribeSearchMessage();

                    // The page closes first, and then the message tells the origin page to
                    // refresh.
                    if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
                    {
                        await navigationService.Close(this);
                        var navigationName = IsFromEmailPage ? NavigationPageName.TireMaintainanceIssueEmail : NavigationPageName.FleetContactDetails;
                        _messenger?.Publish(new ValueAddorUpdatedMessage(navigationName));
                    }
                    else
                    {
                        await navigationService.Close(this);
                        if (!IsFromEmailPage)
                        {
                            await navigationService.Navigate<MainPageViewModel, string>("Contacts");
                        }
                    }
                }
                else
                {
                    unsubscribeSearchMessage();

                    if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
                    {
                        await navigationService.Close(this);
                        var navigationName = IsFromEmailPage ? NavigationPageName.TireMaintainanceIssueEmail : NavigationPageName.FleetContactDetails;
                        _messenger?.Publish(new ValueAddorUpdatedMessage(navigationName));
                    }
                    else
                    {
                        await navigationService.Close(this);
                        if (!IsFromEmailPage)
                        {
                            await navigationService.Navigate<MainPageViewModel, string>("Contacts");
                        }
                    }

                }
            }
            else
            {
                unsubscribeSearchMessage();

                if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
                {
                    await navigationService.Close(this);
                    var navigationName = IsFromEmailPage ? NavigationPageName.TireMaintainanceIssueEmail : NavigationPageName.FleetContactDetails;
                    _messenger?.Publish(new ValueAddorUpdatedMessage(navigationName));
                }
                else
                {
                    {
                        await navigationService.Close(this);
                        if (!IsFromEmailPage)
                        {
                            await navigationService.Navigate<MainPageViewModel, string>("Contacts");
                        }
                    }
                }
            }
        }

        public bool IsFirstLoad;
        /// <summary>
        /// Compares the stored contact with the edited one on first name, last name, position,
        /// influence level, both phone numbers and email. A change to the depot or the photo alone
        /// therefore counts as unmodified. It returns false when either contact is null.
        /// </summary>
        private async Task<bool> IsContactModifiedAsync()
        {
            bool isModified = false;

            var contact = await _fleetService.GetFleetContactByIdAsync(FleetContactId);
            if (contact != null && FleetContact != null)
            {
                if (contact.FirstName == FleetContact.FirstName
                    && contact.LastName == FleetContact.LastName
                    && contact.PositionId == FleetContact.PositionId
                    && contact.InfluenceLevelId == FleetContact.InfluenceLevelId
                    && contact.OfficePhone == FleetContact.OfficePhone
                    && contact.MobilePhone == FleetContact.MobilePhone
                    && contact.Email == FleetContact.Email)
                {

                }
                else
                {
                    isModified = true;
                }
            }

            return isModified;
        }

        /// <summary>
        /// Needs a network connection. Saving goes ahead only when both the view model validation
        /// and FleetContact's own ValidateProperties pass. If validation fails, it returns without
        /// showing a dialog. An UnauthorizedAccessException gets its own message, and any other
        /// exception is tracked and reported as a save error. In every case the finally block
        /// clears IsLoading.
        /// </summary>
        private async Task SaveFleetContact()
        {
            try
            {

                if (await platformService.IsConnectedToNetwork())
                {
                    ValidateAllProperties();
                    if (!HasErrors && FleetContact != null && ((ValidatableBindableBase)FleetContact).ValidateProperties())

                    {
                        IsLoading = true;
                        LoadingText = "Saving";
                        // An empty ContactPicture means the photo was removed or never set. The
                        // server copy is deleted by contact Id, which is -1 for a new contact.
                        // Otherwise PhotoPath takes the current picture path.
                        if (string.IsNullOrEmpty(FleetContact.ContactPicture))
                        {
                            FleetContact.PhotoPath = null;
                            FleetContact.ContactPicture = string.Empty;
                            await _fleetService.DeleteFleetContactPhotoAsync(FleetContact.Id);
                        }
                        else
                        {
                            FleetContact.PhotoPath = FleetContact.ContactPicture;
                        }
                        if (FleetContact.PositionId != null)
                        {
                            // Recomputes the position text from PositionId, because the upload
                            // sends both. An id with no match gives an empty string.
                            FleetContact.Position = GetSelectedPosition(ContactPosition, FleetContact.PositionId.Value);
                        }

                        if (await _fleetService.UploadFleetContactAsync(FleetContact))
                        {
                            // After a successful upload, the picture is read back from the service
                            // by contact Id.
                            FleetContact.ContactPicture = await _fleetService.GetFleetContactPhotoAysnc(FleetContact.Id);
                            PageNavigationParameter parameters = new PageNavigationParameter();
                            parameters.Parameters.Add("FleetContactId", FleetContact.Id.ToString());
                            parameters.Parameters.Add("FleetId", FleetContact.FleetId.ToString());

                            // On iOS, a contact that did not come from the e-mail page goes
                            // straight to the "Contacts" tab without closing this page first. A
                            // contact from the e-mail page closes this page and tells the e-mail
                            // page to refresh.
                            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
                            {
                                if (!IsFromEmailPage)
                                {
                                    await navigationService.Navigate<MainPageViewModel, string>("Contacts");
                                }
                                else
                                {
                                    await navigationService.Close(this);
                                    var navigationName = IsFromEmailPage ? NavigationPageName.TireMaintainanceIssueEmail : NavigationPageName.FleetContactDetails;
                                    _messenger?.Publish(new ValueAddorUpdatedMessage(navigationName));
                                }
                            }
                            else
                            {
                                // On platforms other than iOS, both branches unsubscribe and close
                                // this page, and the refresh message is published afterwards in
                                // either case.
                                if (IsFromEmailPage)
                                {
                                    unsubscribeSearchMessage();
                                    await navigationService.Close(this);
                                }
                                else
                                {
                                    unsubscribeSearchMessage();
                                    if (!IsFromEmailPage)
                                    {
                                        await navigationService.Close(this);
                                        await navigationService.Navigate<MainPageViewModel, string>("Contacts");
                                    }
                                }
                                var navigationName = IsFromEmailPage ? NavigationPageName.TireMaintainanceIssueEmail : NavigationPageName.FleetContactDetails;
                                _messenger?.Publish(new ValueAddorUpdatedMessage(navigationName));
                            }
                        }
                        else
                        {
                            // Runs when the service reports that the upload did not succeed, as
                            // opposed to throwing an exception.
                            await dialogManager.ShowMessageAsync(this["SaveError"]
                , FleetContact.FirstName + " " + FleetContact.LastName);
                        }
                        IsLoading = false;
                    }

                }
                else
                {
                    await dialogManager.ShowMessageAsync(this["InternetConnetionRequired"], string.Empty);
                }
            }
            catch (UnauthorizedAccessException)
            {
                await dialogManager.ShowMessageAsync(this["UnauthorizedAccess"]
              , FleetContact.FirstName + " " + FleetContact.LastName);
            }
            catch (Exception ex)
            {
                this.analyticsService.TrackError(ex);
                await dialogManager.ShowMessageAsync(this["SaveError"]
                 , FleetContact.FirstName + " " + FleetContact.LastName);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Only clears the local picture. Setting PhotoImagePath to "" empties ContactPicture, and
        /// SaveFleetContact then deletes the server photo. A network connection is still required
        /// first.
        /// </summary>
        public async void RemovePhoto()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                PhotoImagePath = "";
                FleetContact.IsPhotoDeleted = true;
                ShowHideButton(FleetContact.ContactPicture);
            }
            else
            {
                await dialogManager.ShowMessageAsync("", this["InternetConnetionRequired"]);
            }
        }

        /// <summary>
        /// Ignores null or empty paths, so an existing picture is kept when the service returns
        /// nothing.
        /// </summary>
        public void SetPhoto(string imagePath)
        {
            if (imagePath != null && imagePath != "")
            {
                PhotoImagePath = imagePath;
                ShowHideButton(FleetContact.ContactPicture);
            }
        }

        /// <summary>
        /// Setting this path copies it into FleetContact.ContactPicture when a contact exists. That
        /// copy is what ShowHideButton, saving and RemovePhoto read.
        /// </summary>
        public string PhotoImagePath
        {
            get => photoImagePath;
            set
            {
                photoImagePath = value;
                if (FleetContact != null)
                {
                    FleetContact.ContactPicture = value;
                }
                RaisePropertyChanged(nameof(PhotoImagePath));
            }
        }

        bool CanGoBack()
        {
            return !IsLoading;
        }
        /// <summary>
        /// A picture path made only of whitespace counts as no photo, and so does a null
        /// FleetContact.
        /// </summary>
        private void ShowHideButton(string imagePath)
        {
            if (FleetContact != null)
            {
                if (string.IsNullOrWhiteSpace(imagePath))
                {
                    IsPhotoAvailable = false;
                }
                else
                {
                    IsPhotoAvailable = true;
                }
            }
            else
            {
                IsPhotoAvailable = false;
            }
        }
        /// <summary>
        /// Searches the list in order and returns the first entry whose Id matches. For example,
        /// pos 2 returns the second entry's text. If nothing matches, it returns an empty string. A
        /// null collection throws.
        /// </summary>
        public string GetSelectedPosition(IReadOnlyCollection<ContactPositions> _ContactPosition, int pos)
        {
            string selectedpos = string.Empty;
            foreach (ContactPositions position in _ContactPosition)
            {
                if (position.Id == pos)
                {
                    return position.Position;
                }
            }

            return selectedpos;
        }
        /// <summary>
        /// Ids are assigned from 1 upward in the order of the enum array, not from the enum values,
        /// and the texts come from resource lookups. For example, three members give Ids 1, 2 and
        /// 3. Stored PositionIds are matched against this order. If anything fails, the error is
        /// tracked and ContactPosition is left as it was.
        /// </summary>
        private void ConvertContactPositionfromEnumToList()
        {
            try
            {
                ContactPositionEnum[] allContactPositions = EnumHelper.GetEnumArrayNoOrder<ContactPositionEnum>();
                int i = 0;
                string text = "";
                List<ContactPositions> yourlist = new List<ContactPositions>();
                foreach (ContactPositionEnum iType in allContactPositions)
                {
                    text = this[EnumHelper.GetResourceCode(iType)];
                    yourlist.Add(new ContactPositions(++i, text));
                }
                ContactPosition = yourlist;
            }
            catch (Exception ex)
            {
                this.analyticsService.TrackError(ex);
            }
        }

        #endregion IMvxViewModel
        #endregion "Functions"

        /// <summary>
        /// Stores the args for Initialize() to read.
        /// </summary>
        public void Prepare(FleetContactDetailsArgs parameter)
        {
            fleetContactDetailsArgs = parameter;
        }
    }
}
