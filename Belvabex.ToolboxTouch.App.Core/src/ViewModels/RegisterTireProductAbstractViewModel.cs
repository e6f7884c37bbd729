/*
 * Base view model for a two-step tire product registration screen. In step one the user picks a
 * size, brand and pattern through a separate search screen, and in step two enters removal life
 * per fitment position before saving. GoSearchCommand builds the search list with the subclass's
 * SourceList and navigates to the search screen. The chosen option comes back as a
 * SearchOptionSelectedMessage to the subclass's OnSelectedMessage, but only while a subscription
 * is held. MoveNext and MovePrevious switch steps by flipping the visibility flags and the title,
 * then raise onTitleUpdated so the view can redraw its header.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Messages;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using FluentValidation.Results;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// Subclasses must implement SourceList, which maps a list name to search entries, and
    /// OnSelectedMessage, which applies the user's pick to the Selected* properties.
    /// </summary>
    public abstract class RegisterTireProductAbstractViewModel : BaseViewModel
    {
        protected IFleetService fleetService;
        protected IAccountService accountService;
        protected IMasterService masterService;
        protected ISessionService sessionService;
        protected IAnalyticsService analyticsService;
        protected IMvxNavigationService navigationService;
        protected bool IsUsingUpdatedNavigation = false;

        public const int YearlyPurchaseMaxValue = 999999999;
        public const int PriceMaxValue = 999999999;
        public const int PerformanceAndOthersMaxValue = 999999999;

        protected User CurrentUser;

        /// <summary>
        /// The token is static, so all instances of all subclasses share one subscription.
        /// Subscribing from a new instance drops the subscription held for any earlier one.
        /// </summary>
        protected static MvxSubscriptionToken _searchToken;

        public IMvxMessenger _messenger;

        public event EventHandler onLoaded;

        private Fleet _fleet;
        /// <summary>
        /// Setting a fleet also replaces Title with the fleet's name, so the assigned value must
        /// not be null.
        /// </summary>
        public Fleet Fleet { get => _fleet; set { _fleet = value; this.Title = this._fleet.Name; RaisePropertyChanged(() => Fleet); } }

        private string _productName;
        public string ProductName { get => _productName; protected set { _productName = value; RaisePropertyChanged(() => ProductName); } }

        private string _selectedSizeName;
        public string SelectedSizeName { get => _selectedSizeName; set { _selectedSizeName = value; RaisePropertyChanged(() => SelectedSizeName); } }

        private string _selectedBrandCode;
        public string SelectedBrandCode { get => _selectedBrandCode; set { _selectedBrandCode = value; RaisePropertyChanged(() => SelectedBrandCode); } }

        private string _selectedBrandName;
        public string SelectedBrandName { get => _selectedBrandName; set { _selectedBrandName = value; RaisePropertyChanged(() => SelectedBrandName); } }

        private string _selectedPatternName;
        public string SelectedPatternName { get => _selectedPatternName; set { _selectedPatternName = value; RaisePropertyChanged(() => SelectedPatternName); } }

        private bool _isBrandVisible;
        public bool IsBrandVisible { get => _isBrandVisible; set { _isBrandVisible = value; RaisePropertyChanged(() => IsBrandVisible); } }

        private bool _isPatternVisible;
        public bool IsPatternVisible { get => _isPatternVisible; set { _isPatternVisible = value; RaisePropertyChanged(() => IsPatternVisible); } }

        public bool IsFirstLoad { get; set; }

        private IReadOnlyCollection<Size> _size;
        /// <summary>
        /// A null value stays null because of the null-conditional call. Any other collection is
        /// stored only after ExceptName("?") is applied, so the stored value can differ from what
        /// was assigned.
        /// </summary>
        public IReadOnlyCollection<Size> Size { get => _size; protected set { _size = value?.ExceptName("?"); RaisePropertyChanged(() => Size); } }

        private bool _fitmentFront;
        /// <summary>
        /// Turning a fitment position off also clears its removal life, so no value is kept for a
        /// position that is not in use. The clear runs on every false assignment, even when the
        /// flag was already false.
        /// </summary>
        public bool FitmentFront { get => _fitmentFront; set { SetProperty(ref _fitmentFront, value); if (!value) SteerRemovalLife = null; } }

        private bool _fitmentDrive;
        public bool FitmentDrive { get => _fitmentDrive; set { SetProperty(ref _fitmentDrive, value); if (!value) DriveRemovalLife = null; } }

        private bool _fitmentFreeRolling;
        public bool FitmentFreeRolling { get => _fitmentFreeRolling; set { SetProperty(ref _fitmentFreeRolling, value); if (!value) FreeRollingRemovalLife = null; } }

        private bool _fitmentTrailer;
        public bool FitmentTrailer { get => _fitmentTrailer; set { SetProperty(ref _fitmentTrailer, value); if (!value) TrailerRemovalLife = null; } }
        private double? _steerRemovalLife;
        public double? SteerRemovalLife { get { return _steerRemovalLife; } set { _steerRemovalLife = value; RaisePropertyChanged(() => SteerRemovalLife); } }

        private double? _driveRemovalLife;
        public double? DriveRemovalLife { get { return _driveRemovalLife; } set { _driveRemovalLife = value; RaisePropertyChanged(() => DriveRemovalLife); } }

        private double? _trailerRemovalLife;
        public double? TrailerRemovalLife { get { return _trailerRemovalLife; } set { _trailerRemovalLife = value; RaisePropertyChanged(() => TrailerRemovalLife); } }

        private double? _freeRollingRemovalLife;
        public double? FreeRollingRemovalLife { get { return _freeRollingRemovalLife; } set { _freeRollingRemovalLife = value; RaisePropertyChanged(() => FreeRollingRemovalLife); } }

        private string _currencyValueFormat;
        public string CurrencyValueFormat { get { return _currencyValueFormat; } protected set { _currencyValueFormat = value; RaisePropertyChanged(() => CurrencyValueFormat); } }

        private string _currencyValue;
        public string CurrencyValue { get { return _currencyValue; } protected set { _currencyValue = value; RaisePropertyChanged(() => CurrencyValue); } }

        private bool _useRemovalLifeVisibility;
        /// <summary>
        /// Each assignment also sets PatternOriginVisibility to the opposite value, and that change
        /// is announced before this property's own change.
        /// </summary>
        public bool UseRemovalLifeVisibility { get => _useRemovalLifeVisibility; set { _useRemovalLifeVisibility = value; PatternOriginVisibility = !_useRemovalLifeVisibility; RaisePropertyChanged(() => UseRemovalLifeVisibility); } }

        /// <summary>
        /// Starts true so the view opens on step one. Both UseRemovalLifeVisibility and
        /// SaveVisibility overwrite it, so the last of them to be assigned wins.
        /// </summary>
        private bool _patternOriginVisibility = true;
        public bool PatternOriginVisibility { get { return _patternOriginVisibility; } set { _patternOriginVisibility = value; RaisePropertyChanged(() => PatternOriginVisibility); } }

        private bool _saveVisibility;
        /// <summary>
        /// Like UseRemovalLifeVisibility, this writes the inverse into PatternOriginVisibility. The
        /// step commands always set both flags to the same value, so the step-one flag stays
        /// consistent.
        /// </summary>
        public bool SaveVisibility { get => _saveVisibility; set { _saveVisibility = value; PatternOriginVisibility = !_saveVisibility; RaisePropertyChanged(() => SaveVisibility); } }

        public Action<object> SizeSelectedAction { get; protected set; }

        public Action<object> BrandSelectedAction { get; protected set; }

        public Action<object> PatternSelectedAction { get; protected set; }

        public IMvxAsyncCommand RequestProductNewTireButtonClickCommand { get; set; }

        public MvxCommand SaveNewTireCommand { get; set; }
        public MvxCommand MoveNextCommand { get; set; }
        public MvxCommand MovePreviousCommand { get; set; }

        public IMvxCommand SearchCommand { get; set; }

        public string NavigateFrom { get; set; }

        private int _selectedSizeId;
        public int SelectedSizeId { get => _selectedSizeId; set { _selectedSizeId = value; RaisePropertyChanged(() => SelectedSizeId); } }

        private int _selectedBrandId;
        public int SelectedBrandId { get => _selectedBrandId; set { _selectedBrandId = value; RaisePropertyChanged(() => SelectedBrandId); } }

        private int _selectedPatternId;
        public int SelectedPatternId { get => _selectedPatternId; set { _selectedPatternId = value; RaisePropertyChanged(() => SelectedPatternId); } }

        private int _selectedFleet;
        public int SelectedFleet { get => _selectedFleet; protected set { _selectedFleet = value; RaisePropertyChanged(() => SelectedFleet); } }

        public List<Size> _categorysize { get; set; }

        public Size ProductCategorySize { get; set; }

        public string ProductDetailsText => this.ResourceLoader.GetString("ProductDetails");
        public string TireSizeSearchPrompt => this.ResourceLoader.GetString("Size");
        public string TireBrandSearchPrompt => this.ResourceLoader.GetString("Brand");
        public string TirePatternSearchPrompt => this.ResourceLoader.GetString("Pattern");

        public string RequestNotFindingText => this.ResourceLoader.GetString("RequestNotFinding");
        public string RequestNewEntryText => this.ResourceLoader.GetString("RequestNewEntry");


        public string TireYearlyPurchasePrompt => this.ResourceLoader.GetString("YearlyPurchase");
        public string TirePricePrompt => this.ResourceLoader.GetString("Price");

        public string InUseText => ResourceLoader.GetString("InUse");
        public string RemovalLifeText => ResourceLoader.GetString("RemovalLife");
        public string SteerText => ResourceLoader.GetString("Steer");
        public string DriveText => ResourceLoader.GetString("Drive");
        public string FreeRollingText => ResourceLoader.GetString("FreeRolling");
        public string TrailerText => ResourceLoader.GetString("Trailer");
        public string SaveText => ResourceLoader.GetString("Save");
        /// <summary>
        /// The arrow characters are added around the localized words, so resource strings hold only
        /// the bare text.
        /// </summary>
        public string NextText => this.ResourceLoader.GetString("Next") + " >";
        public string BackText => "< " + this.ResourceLoader.GetString("Back");

        public RegisterTireProductAbstractViewModel(ISessionService sessionService, IResourceLoader resourceLoader, IFleetService fleetService
            , IAccountService accountService
            , IMasterService masterService
            , IMvxMessenger messenger, IAnalyticsService analyticsService, IMvxNavigationService navigationService)
        {
            // The services and the messenger are stored for later use. Nothing is subscribed here;
            // subclasses call SubscribeSearchOptionSelectedMessage when they need selections back.
            this.ResourceLoader = resourceLoader;
            this.fleetService = fleetService;
            this.accountService = accountService;
            this.masterService = masterService;
            _messenger = messenger;
            this.sessionService = sessionService;
            this.analyticsService = analyticsService;
            this.navigationService = navigationService;

            this.Title = this.ResourceLoader.GetString("ProductDetails");
            // The string command parameter sent by the view becomes the list name passed to
            // GoSearchCommand.
            SearchCommand = new MvxAsyncCommand<string>(GoSearchCommand);

            MoveNextCommand = new MvxCommand(DoMoveNextCommand);
            MovePreviousCommand = new MvxCommand(DoMovePreviousCommand);
        }

        public event EventHandler onTitleUpdated;

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Unsubscribing before the base teardown means no selection message reaches a view
            // model whose view is gone. Because the token is shared, this also drops a
            // subscription made by another instance.
            UnsubscribeSearchOptionSelectedMessage();
            base.ViewDestroy(viewFinishing);
        }


        /// <summary>
        /// Returns true when validation found errors, so a caller should continue only on false.
        /// </summary>
        public bool DoMoveNextValidate()
        {
            this.ValidateAllProperties();
            return HasErrors;
        }

        /// <summary>
        /// param names the list to search. The iOS search screen also receives it as the page
        /// type.
        /// </summary>
        public async Task GoSearchCommand(string param)
        {
            // A null list means the subclass has nothing to offer for this name, and no navigation
            // happens.
            var searchViewHelper = SourceList(param);

            if (searchViewHelper == null)
                return;

            // Non-iOS platforms pass only the list. iOS wraps it together with the list name as
            // PageType and opens the search screen variant that takes that wrapper.
            if (ApplicationHelper.SelectedPlatform != ApplicationHelper.ApplicationPlatform.iOS)
                await navigationService.Navigate<SearchViewModel, List<SearchViewHelper>>(searchViewHelper);
            else
            {
                var parameter = new SearchViewWithPageTypeHelper { SearchViewHelperList = searchViewHelper, PageType = param };
                await navigationService.Navigate<SearchWithAddViewModel, SearchViewWithPageTypeHelper>(parameter);
            }
        }

        public abstract void OnSelectedMessage(SearchOptionSelectedMessage selectedMessage);

        public abstract List<SearchViewHelper> SourceList(string source);

        protected void SubscribeSearchOptionSelectedMessage()
        {
            // Because this call clears the token, the null check that follows always passes, and a
            // fresh subscription bound to this instance's OnSelectedMessage replaces any existing
            // one.
            UnsubscribeSearchOptionSelectedMessage();
            if (_searchToken == null)
            {
                _searchToken = _messenger.Subscribe<SearchOptionSelectedMessage>(OnSelectedMessage);
            }
        }

        protected void UnsubscribeSearchOptionSelectedMessage()
        {
            // Calling this again is a no-op once the token is null, so it can run from both
            // ViewDestroy and SubscribeSearchOptionSelectedMessage.
            if (_searchToken != null)
            {
                _messenger.Unsubscribe<SearchOptionSelectedMessage>(_searchToken);
                _searchToken = null;
            }
        }

        /// <summary>
        /// This acts only while step one is shown. It validates all properties and leaves the
        /// screen unchanged if any error remains. On success, both flags become true, which sets
        /// PatternOriginVisibility to false, and the title changes to the estimated performance
        /// caption.
        /// </summary>
        protected virtual void DoMoveNextCommand()
        {
            if (PatternOriginVisibility)
            {
                ValidateAllProperties();
                if (!HasErrors)
                {
                    UseRemovalLifeVisibility = true;
                    SaveVisibility = true;
                    this.Title = this.ResourceLoader.GetString("EstimatedPerformance");
                    // The event carries a null sender and null arguments, so handlers must read
                    // state from the view model itself.
                    onTitleUpdated?.Invoke(null, null);
                }
            }
        }

        /// <summary>
        /// Lets subclasses raise onTitleUpdated after changing Title themselves, such as after
        /// setting Fleet.
        /// </summary>
        protected void TriggerOnTitleUpdatedEvent()
        {
            onTitleUpdated?.Invoke(null, null);
        }

        /// <summary>
        /// Subclasses call this when their data is ready. Like the title event, it passes a null
        /// sender and null arguments.
        /// </summary>
        protected void TriggerOnLoadedEvent()
        {
            onLoaded?.Invoke(null, null);
        }

        /// <summary>
        /// This acts only while step two is shown. Clearing both flags sets PatternOriginVisibility
        /// back to true, restoring step one, and the title returns to ProductDetails. The fitment
        /// flags and removal life values stay as entered. Example: after a valid next, the flags
        /// are true, true and false; after previous they are false, false and true.
        /// </summary>
        protected void DoMovePreviousCommand()
        {
            if (UseRemovalLifeVisibility)
            {
                UseRemovalLifeVisibility = false;
                SaveVisibility = false;
                this.Title = this.ResourceLoader.GetString("ProductDetails");
                TriggerOnTitleUpdatedEvent();
            }
        }
    }
}
