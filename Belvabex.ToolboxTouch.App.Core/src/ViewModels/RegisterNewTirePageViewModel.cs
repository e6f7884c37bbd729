/*
 * Drives a page where a user registers or edits a new-tire entry for a fleet. The user picks a
 * size, then a brand offered for that size, then a pattern offered for both, and that choice
 * resolves to a product record; origin, removal lives and fitments go alongside it. Initialize
 * reads a comma-separated navigation string and either loads a stored record ("FleetNewTireId") or
 * starts a fresh one with a service-issued id ("FleetId"). Choices arrive through bound
 * index-change actions or, on Windows and Android, through search-picker messages, and both paths
 * clear the choices below the one that changed. SaveNewTire validates the entry, copies view state
 * into FleetNewTire, saves it and leaves the page, while DoGoBack asks before discarding changes
 * that IsModifiedRecords detects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.Common.App.Core.Messages;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels{
    /// <summary>
    /// The second interface lets MvvmCross pass RegisterNewTirePageArgs in through Prepare and lets
    /// a caller await a FleetNewTire result when the page closes.
    /// </summary>
    public class RegisterNewTirePageViewModel : RegisterTireProductAbstractViewModel, IMvxViewModel<RegisterNewTirePageArgs, FleetNewTire>
    {
        /// <summary>
        /// Set only by Prepare; while it stays null, the parameterless Initialize loads nothing,
        /// and NavigateToScrappedInspectionDetailPage reads its depot, fleet and inspection fields.
        /// </summary>
        protected NavigationArgs.RegisterNewTirePageArgs registerNewTirePageArgs;
        public const int CasingMaxValue = 99999999;
        public RegisterNewTirePageViewModel(ISessionService sessionService, IResourceLoader resourceLoader, IFleetService fleetService, IAccountService accountService,
            IMasterService masterService, IMvxMessenger messenger, IAnalyticsService analyticsService,IMvxNavigationService navigationService) : base(sessionService,resourceLoader, fleetService, accountService, masterService, messenger, analyticsService, navigationService)
        {
            // The view invokes these actions with the selected Size, NewTireBrand or
            // NewTirePattern object itself, because each handler casts its parameter straight to
            // that type.
            SizeSelectedAction = new Action<object>(SizeSelectedIndexChange);
            BrandSelectedAction = new Action<object>(BrandSelectedIndexChange);
            PatternSelectedAction = new Action<object>(PatternSelectedIndexChange);
            SaveNewTireCommand = new MvxCommand(SaveNewTire);
            RequestProductNewTireButtonClickCommand = new MvxAsyncCommand(DoRequestProductNewTireButtonClickCommand);
            GoBackCommand = new MvxAsyncCommand(DoGoBack);
            MoveNextCommand = new MvxCommand(DoMoveNextCommand);
            MovePreviousCommand = new MvxCommand(DoMovePreviousCommand);
            // A placeholder record gives bindings a non-null target until Initialize replaces it
            // with a loaded or freshly numbered record.
            FleetNewTire = new FleetNewTire();

            // Windows and Android deliver search-picker choices through the messenger (the shared
            // SearchViewModel publishes them), so there the subscription is made.
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Windows || ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
            {
                SubscribeSearchOptionSelectedMessage();
            }
        }

        /// <summary>
        /// Both strings are read from resources in Initialize and stay null until then. They are
        /// the two Origin picker entries (ids 0 and 1) and the display text for an OeRep of 0 or 1.
        /// </summary>
        private string originalEquipmentString;
        private string replacementString;
        public string TireOriginSearchPrompt => ResourceLoader.GetString("Origin");
        public string TireCasingValuePrompt => ResourceLoader.GetString("CasingValue");



        private int _activeTiresCount;
        public int ActiveTiresCount
        {
            get { return _activeTiresCount; }
            private set
            {
                _activeTiresCount = value;
                RaisePropertyChanged(() => ActiveTiresCount);
            }
        }
        
        private FleetNewTire _fleetNewTire;
        public FleetNewTire FleetNewTire
        {
            get { return _fleetNewTire; }
            set
            {
                _fleetNewTire = value;
                RaisePropertyChanged(() => FleetNewTire);
            }
        }
        
        private NewTireProduct _product;
        public NewTireProduct Product
        {
            get { return _product; }
            set
            {
                _product = value;
                RaisePropertyChanged(() => Product);
            }
        }
        private bool _isOtdVisible;
        public bool IsOtdVisible
        {
            get { return _isOtdVisible; }
            set { _isOtdVisible = value; RaisePropertyChanged(() => IsOtdVisible); }
        }

        private List<NewTireBrand> _brand;
        /// <summary>
        /// Hides the base Brand. The setter stores a filtered list with entries named "Unknown"
        /// removed, so [Unknown, X] becomes [X], and a null input stays null. Any lookup against
        /// Brand therefore cannot find an "Unknown" brand.
        /// </summary>
        public new List<NewTireBrand> Brand
        {
            get { return _brand; }
            set
            {
                _brand = value?.ExceptName("Unknown").ToList();
                RaisePropertyChanged(() => Brand);
            }
        }

        private IReadOnlyCollection<NewTirePattern> _pattern;
        /// <summary>
        /// Hides the base Pattern; entries named "?" are dropped before storing, and a null input
        /// stays null so the pattern picker shows nothing.
        /// </summary>
        public new IReadOnlyCollection<NewTirePattern> Pattern
        {
            get { return _pattern; }
            set { _pattern = value?.ExceptName("?"); RaisePropertyChanged(() => Pattern); }
        }

        private string _selectedOeRep;
        /// <summary>
        /// Holds the origin code as text ("0" or "1" when set from the picker). SaveNewTire turns
        /// it back into the record's byte OeRep with Convert.ToByte.
        /// </summary>
        public string SelectedOeRep
        {
            get { return _selectedOeRep; }
            set { _selectedOeRep = value; RaisePropertyChanged(() => SelectedOeRep); }
        }

        private string _selectedOeRepString;
        /// <summary>
        /// The origin text shown to the user, kept next to the numeric code: "0" maps to the
        /// original-equipment string and "1" to the replacement string.
        /// </summary>
        public string SelectedOeRepString
        {
            get { return _selectedOeRepString; }
            set { _selectedOeRepString = value; RaisePropertyChanged(() => SelectedOeRepString); }
        }

        /// <summary>
        /// MvvmCross calls this before Initialize. Setting IsUsingUpdatedNavigation switches
        /// DoGoBack and SaveNewTire to closing with a FleetNewTire result for the awaiting caller.
        /// </summary>
        public void Prepare(RegisterNewTirePageArgs parameter)
        {
            registerNewTirePageArgs = parameter;
            IsUsingUpdatedNavigation = true;
        }

        /// <summary>
        /// Runs the string-based load with the argument's old-style navigation string only when
        /// Prepare supplied arguments.
        /// </summary>
        public override async Task Initialize()
        {
            if (registerNewTirePageArgs != null)
            {
                await Initialize(registerNewTirePageArgs.OldNavigationParameter);
            }
        }

        /// <summary>
        /// Picker results are matched by display text, not by id, so the first entry whose name
        /// equals the chosen value wins. Size and brand choices clear the names below them and set
        /// IsFirstLoad to false before reloading the lists that depend on them. Messages without a
        /// helper or key are ignored.
        /// </summary>
        public override async void OnSelectedMessage(SearchOptionSelectedMessage selectedMessage)
        {

            if (selectedMessage.Helper != null && selectedMessage.Helper.Key != null)
            {
                switch (selectedMessage.Helper.Key.ToUpper())
                {
                    case "SIZE":
                        {
                            var searchViewHelper = Size.Where(a => a.Name == selectedMessage.Helper.Value).FirstOrDefault();
                            if (searchViewHelper != null)
                            {
                                    SelectedSizeId = searchViewHelper.Id;
                                    SelectedSizeName = searchViewHelper.Name;
                                    SelectedBrandName = string.Empty;
                                    SelectedPatternName = string.Empty;
                                    IsFirstLoad = false;
                                    if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Windows)
                                    {
                                        // On Windows the handler waits 300 ms before reloading the
                                        // dependent lists.
                                        await Task.Delay(300);
                                    }
                                    // SizeSelected resets brand and pattern ids on Product and
                                    // reloads Brand for this size, clearing Pattern unless the
                                    // size is the stored product's category size.
                                    await SizeSelected(searchViewHelper.Id);
                            }
                        }
                        break;
                    case "BRAND":
                        {
                            var searchViewHelper = Brand.Where(a => a.Name == selectedMessage.Helper.Value).FirstOrDefault();
                            if (searchViewHelper != null)
                            {
                                    SelectedBrandId = searchViewHelper.Id;
                                    SelectedBrandName = searchViewHelper.Name;
                                    SelectedPatternName = string.Empty;
                                    IsFirstLoad = false;
                                    if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Windows)
                                    {
                                        await Task.Delay(300);
                                    }
                                    await BrandSelected(searchViewHelper.Id);

                            }
                        }
                        break;
                    case "PATTERN":
                        {
                            // Patterns are matched on the concatenated name because SourceList
                            // offers that as each pattern's display value.
                            var searchViewHelper = Pattern.Where(a => a.ConcatenatedPatternName == selectedMessage.Helper.Value).FirstOrDefault();
                            if (searchViewHelper != null)
                            {
                                SelectedPatternId = searchViewHelper.Id;
                                // Product.PatternId is set here, but PatternSelectedIndexChange
                                // then replaces Product with the record looked up by size id,
                                // brand id and concatenated pattern name.
                                Product.PatternId = searchViewHelper.Id;
                                SelectedPatternName = searchViewHelper.ConcatenatedPatternName;
                                PatternSelectedIndexChange(searchViewHelper);
                            }
                        }
                        break;
                    case "ORIGIN":
                        // The id is one of the two origin entries (0 or 1) that SourceList builds,
                        // so the byte cast keeps its value.
                        FleetNewTire.OeRep = (byte)selectedMessage.Helper.Id;
                        FleetNewTire.OeRepString = selectedMessage.Helper.Value;
                        SelectedOeRep = selectedMessage.Helper.Id.ToString();
                        SelectedOeRepString = selectedMessage.Helper.Value;
                        break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Storing both ids in the session lets Initialize read "FleetId" back when it later
        /// receives a negative FleetNewTireId that has no stored record.
        /// </summary>
        private async Task DoRequestProductNewTireButtonClickCommand()
        {
            if (FleetNewTire != null)
            {
                await sessionService.Set("FleetNewTireId", FleetNewTire.Id.ToString());
                await sessionService.Set("FleetId", Fleet.Id.ToString());
            }
            await navigationService.Navigate<RequestNewTirePageViewModel, PageNavigationParameter>(GetRequestProductPageParameters());
        }

        /// <summary>
        /// The request page gets the fleet from SelectedFleet, the tire id when a record exists, a
        /// fixed "NavigateFor" marker and the page this one was reached from.
        /// </summary>
        private PageNavigationParameter GetRequestProductPageParameters()
        {
            var parameter = new PageNavigationParameter
            {
                From = NavigationPageName.RegisterNewTire,
                To = NavigationPageName.RequestNewTire
            };
            parameter.Parameters.Add("FleetId", SelectedFleet.ToString());
            if (_fleetNewTire != null)
            {
                parameter.Parameters.Add("FleetNewTireId", _fleetNewTire.Id.ToString());
            }

            parameter.Parameters.Add("NavigateFor", "NAVIGATE_TO_REQUEST_PRODUCT_FROM_REGISTER_NEW_TIRE");
            parameter.Parameters.Add("NavigateFromFor", NavigateFrom);
            return parameter;
        }

        /// <summary>
        /// For a stored record, selected size, brand and pattern names are compared with the names
        /// of the stored product's master records, where a missing master record counts as
        /// unchanged. Removal lives are compared from the view's values, and price, origin, casing,
        /// yearly purchase and fitments from the passed record. A record with id -1 and no stored
        /// copy counts as modified once any of those fields holds a value. Any other id without a
        /// stored record returns false.
        /// </summary>
        private async Task<bool> IsModifiedRecords(FleetNewTire newTire)
        {
            var isModified = false;

            if (newTire != null)
            {
                var existingNewTire = await fleetService.GetFleetNewTireByIdAsync(newTire.Id);
                var existingProduct = await fleetService.GetNewTireProductByFleetNewTireIdAsync(newTire.Id);
                if (existingNewTire != null && existingProduct != null)
                {
                    var size = await masterService.GetSizeAsync(existingProduct.SizeId);
                    var brand = await masterService.GetNewTireBrandAsync(existingProduct.BrandId);
                    var pattern = await masterService.GetNewTirePatternAsync(existingProduct.PatternId);

                    // The stored removal lives are whole numbers, but the view's values are
                    // doubles. A stored 12000 equals a view value of 12000.0, while 12000.4 counts
                    // as a change even though saving would round it back to 12000.
                    if ((size == null || size.Name == SelectedSizeName)
                        && (brand == null || brand.Name == SelectedBrandName)
                        && (pattern == null || pattern.Name == SelectedPatternName)
                        && existingNewTire.SteerRemovalLife == (
                                double?)SteerRemovalLife
                        && existingNewTire.DriveRemovalLife == (
                                double?)DriveRemovalLife
                        && existingNewTire.FreeRollingRemovalLife == (
                                double?)FreeRollingRemovalLife
                        && existingNewTire.DriveRemovalLife == (
                                double?)DriveRemovalLife
                        && existingNewTire.TrailerRemovalLife == (
                                double?)TrailerRemovalLife
                        && existingNewTire.Price == newTire.Price
                        && existingNewTire.OeRepString == newTire.OeRepString
                        && existingNewTire.CasingValue == newTire.CasingValue
                        && existingNewTire.YearlyPurchase == newTire.YearlyPurchase
                        && existingNewTire.FitmentFront == newTire.FitmentFront
                        && existingNewTire.FitmentDrive == newTire.FitmentDrive
                        && existingNewTire.FitmentTrailer == newTire.FitmentTrailer
                        && existingNewTire.FitmentFreeRolling == newTire.FitmentFreeRolling)
                    {
                        isModified = false;
                    }
                    else
                    {
                        isModified = true;
                    }
                }

                else if (newTire.Id == -1)
                {
                    // Example: an unsaved tire with id -1 whose user has only picked a size
                    // returns true, so going back asks for confirmation.
                    if (!string.IsNullOrEmpty(SelectedSizeName)
                        || !string.IsNullOrEmpty(SelectedBrandName)
                        || !string.IsNullOrEmpty(SelectedPatternName)
                        || SteerRemovalLife != null
                        || DriveRemovalLife != null
                        || FreeRollingRemovalLife != null
                        || DriveRemovalLife != null
                        || TrailerRemovalLife != null
                        || newTire.Price != null
                        || newTire.OeRepString != null
                        || newTire.CasingValue != null
                        || newTire.YearlyPurchase != null
                        || newTire.FitmentFront ||
                        newTire.FitmentDrive ||
                        newTire.FitmentTrailer ||
                        newTire.FitmentFreeRolling)
                    {
                        isModified = true;
                    }
                }
            }
            return isModified;
        }

        private async Task DoGoBack()
        {
            // The confirmation dialog appears only when IsModifiedRecords finds a change. Only the
            // Discard answer closes the page. Keep Editing, or dismissing the dialog,
            // leaves the page open.
            if (await IsModifiedRecords(FleetNewTire))
            {
                var responses = new Dictionary<DialogResponse, string>()
                    {
                        { DialogResponse.Cancel,  ResourceLoader.GetString("KeepEditing")},
                        { DialogResponse.Discard,  ResourceLoader.GetString("Discard")}
                    };
                var response = await Common.App.Core.Utilities.Dialogs.UserDialogs.ShowMessageAsync(ResourceLoader.GetString("DiscardEditing"),
                    "", DialogButton.DiscardCancel, responses);
                if (response.Response == DialogResponse.Discard)
                {
                    if (IsUsingUpdatedNavigation)
                    {
                        // Closing with a null result tells an awaiting caller that no tire was
                        // registered.
                        await navigationService.Close<FleetNewTire>(this, null);
                    }
                    else if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Windows)
                    {
                        await navigationService.Close(this);
                    }
                    else
                    {
                        await navigationService.Close(this);
                    }
                }
            }
            else
            {
                // With nothing to lose the page closes at once, with a null result under the
                // updated navigation.
                if (IsUsingUpdatedNavigation)
                {
                    await navigationService.Close<FleetNewTire>(this, null);
                }
                else
                {
                    await navigationService.Close(this);
                }
            }
        }

        /// <summary>
        /// While IsFirstLoad is true, as during the restore of a stored record, only IsLoading
        /// toggles, so the brand and pattern just restored are not wiped. Otherwise Product's brand
        /// and pattern ids are cleared before a new size is applied.
        /// </summary>
        public async void SizeSelectedIndexChange(object parameter)
        {
            IsLoading = true;
            if (parameter != null && !IsFirstLoad)
            {
                Product.BrandId = 0;
                Product.PatternId = 0;
                IsBrandVisible = true;
                IsPatternVisible = true;
                var size = (Size)parameter;
                SelectedSizeId = size.Id;
                SelectedSizeName = size.Name;
                Product.SizeId = size.Id;
                SelectedBrandName = string.Empty;
                SelectedPatternName = string.Empty;
                // When the chosen size is the stored product's size from outside the user's own
                // sizes, brand and pattern come from the single-entry category lists that
                // Initialize built, not from the service.
                if (size.Equals(ProductCategorySize))
                {
                    Pattern = _categorypattern;
                    Brand = _categorybrand;
                }
                else
                {
                    // Patterns stay empty until a brand is chosen for the new size.
                    Pattern = null;
                    Brand = await masterService.GetNewTireBrandsBySizeByCurrentUserAsync(size.Id);
                }
            }
            IsLoading = false;
        }

        /// <summary>
        /// Filled by Initialize only when a stored product's size is missing from the user's size
        /// list. They then hold that product's pattern and brand, and the selection handlers reuse
        /// them for that size.
        /// </summary>
        List<NewTirePattern> _categorypattern;
        List<NewTireBrand> _categorybrand;

        /// <summary>
        /// Picking a brand clears the pattern id and name. A brand from the category list reuses
        /// the category pattern; any other brand loads the patterns for the selected size and this
        /// brand.
        /// </summary>
        public async void BrandSelectedIndexChange(object parameter)
        {
            IsLoading = true;
            if (parameter != null && !IsFirstLoad)
            {
                Product.PatternId = 0;
                var brand = (NewTireBrand)parameter;
                SelectedBrandId = brand.Id;
                SelectedBrandCode = brand.Code;
                SelectedBrandName = brand.Name;
                Product.BrandId = brand.Id;
                SelectedPatternName = string.Empty;
                if (_categorybrand.Contains(brand))
                {
                    Pattern = _categorypattern;
                }
                else
                {
                    Pattern = await masterService.GetNewTirePatternsByIdsByCurrentUserAsync(SelectedSizeId, brand.Id);
                }
            }
            IsLoading = false;
        }

        /// <summary>
        /// Message-driven twin of SizeSelectedIndexChange that takes an id and finds the size in
        /// Size. It does not check IsFirstLoad, because OnSelectedMessage clears that flag first.
        /// </summary>
        public async Task SizeSelected(int sizeId)
        {
            IsLoading = true;
            Product.BrandId = 0;
            Product.PatternId = 0;
            IsBrandVisible = true;
            IsPatternVisible = true;
            Product.SizeId = sizeId;
            SelectedBrandName = string.Empty;
            SelectedPatternName = string.Empty;
            var size = Size.Where(x => x.Id == sizeId).FirstOrDefault();
            if (size.Equals(ProductCategorySize))
            {
                Pattern = _categorypattern;
                Brand = _categorybrand;
            }
            else
            {
                Pattern = null;
                Brand = await masterService.GetNewTireBrandsBySizeByCurrentUserAsync(size.Id);
            }
            IsLoading = false;
        }

        /// <summary>
        /// The brand is looked up in the filtered Brand list. Patterns then come from the category
        /// list or from the service for SelectedSizeId and this brand.
        /// </summary>
        public async Task BrandSelected(int brandId)
        {
            IsLoading = true;
            Product.PatternId = 0;
            Product.BrandId = brandId;
            SelectedPatternName = string.Empty;
            var brand = Brand.Where(x => x.Id == brandId).FirstOrDefault();
            if (_categorybrand.Contains(brand))
            {
                Pattern = _categorypattern;
            }

            else
            {
                Pattern = await masterService.GetNewTirePatternsByIdsByCurrentUserAsync(SelectedSizeId, brand.Id);
            }
            IsLoading = false;
        }

        /// <summary>
        /// Records only the pattern id on the current Product; no product lookup happens here.
        /// </summary>
        public async Task PatternSelected(int patternId)
        {
            IsLoading = true;
            Product.PatternId = patternId;
            IsLoading = false;
        }

        /// <summary>
        /// Replaces Product with the service's record for the selected size id, brand id and
        /// concatenated pattern name. If no record comes back, Product becomes null and SaveNewTire
        /// does nothing until another pattern resolves.
        /// </summary>
        public async void PatternSelectedIndexChange(object parameter)
        {
            if (parameter != null && !IsFirstLoad)
            {
                var pattern = (NewTirePattern)parameter;
                SelectedPatternId = pattern.Id;
                SelectedPatternName = pattern.ConcatenatedPatternName;
                Product = await masterService.GetNewTireProductByConcatNameAsync(SelectedSizeId, SelectedBrandId, SelectedPatternName);

            }
            
        }

        /// <summary>
        /// Builds picker entries for a source name compared case-insensitively, while each entry
        /// keeps the caller's original spelling as its Key. OnSelectedMessage upper-cases that Key
        /// to route the choice back. An unknown source, or a list that is still null, yields an
        /// empty list.
        /// </summary>
        public override List<SearchViewHelper> SourceList(string source)
        {
            var searchViewHelperList = new List<SearchViewHelper>();

            switch (source.ToUpper())
            {
                case "SIZE":
                    {
                        if (Size != null)
                        {
                            foreach (var size in Size)
                            {
                                searchViewHelperList.Add(new SearchViewHelper { Id = size.Id, Value = size.Name, Key = source });
                            }
                        }
                    }
                    break;
                case "BRAND":
                    {
                        if (Brand != null)
                        {
                            foreach (var brand in Brand)
                            {
                                searchViewHelperList.Add(new SearchViewHelper { Id = brand.Id, Value = brand.Name, Key = source });
                            }
                        }
                    }
                    break;
                case "PATTERN":
                    {
                        if (Pattern != null)
                        {
                            foreach (var pattern in Pattern)
                            {
                                searchViewHelperList.Add(new SearchViewHelper { Id = pattern.Id, Value = pattern.ConcatenatedPatternName, Key = source });
                            }
                        }
                    }
                    break;
                // Origin entries use ids 0 and 1, matching the codes that Initialize maps to these
                // strings and that SaveNewTire stores as a byte.
                case "ORIGIN":
                    searchViewHelperList.Add(new SearchViewHelper { Id = 0, Value = originalEquipmentString, Key = source });
                    searchViewHelperList.Add(new SearchViewHelper { Id = 1, Value = replacementString, Key = source });
                    break;
                default: break;
            }
            return searchViewHelperList;
        }

        /// <summary>
        /// Every call resets the product, record, removal lives and selected names first, so a page
        /// instance can be reloaded. The parameter has the form key,value[,navigateFrom]: for
        /// example "FleetNewTireId,42,X" loads record 42 and sets NavigateFrom to "X", while
        /// "FleetId,7" starts a new tire for fleet 7.
        /// </summary>
        public async Task Initialize(string navigationParameter)
        {
            IsLoading = true;
            _product = new NewTireProduct();
            FleetNewTire = new FleetNewTire();
            IsBrandVisible = false;
            IsPatternVisible = false;
            SteerRemovalLife = null;
            DriveRemovalLife = null;
            TrailerRemovalLife = null;
            FreeRollingRemovalLife = null;
            SelectedPatternName = string.Empty;
            SelectedBrandName = string.Empty;
            SelectedSizeName = string.Empty;


            // Failures while loading the user and the size and pattern categories are only
            // tracked; loading goes on with whatever state resulted.
            try
            {
                CurrentUser = await accountService.GetUserAsync();
                await accountService.GetUserProfileSizeCategoryModels(CurrentUser);
                await masterService.GetAllSizeCatogoryAsync();
                await masterService.GetAllNewTirePatternCategoryAsync();

            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
            }

            // The required rules must exist before the first save, which calls
            // ValidateAllProperties.
            ConfigureValidationRules();

            originalEquipmentString = ResourceLoader.GetString("OriginalEquipment");
            replacementString = ResourceLoader.GetString("Replacement");

            // New empty category lists replace any from an earlier load, so the handlers' Contains
            // checks only match entries built for the current record.
            _categorysize = new List<Size>();
            _categorypattern = new List<NewTirePattern>();
            _categorybrand = new List<NewTireBrand>();

            if (navigationParameter != null && !string.IsNullOrWhiteSpace(navigationParameter.ToString()))
            {
                Size = await masterService.GetSizesForNewTireProductsAsync(CurrentUser.UserId);

                // After the split, element 0 is the key, element 1 the id and element 2 an
                // optional NavigateFrom marker; splitting "FleetId,7" gives ["FleetId", "7"].
                var parameters = navigationParameter.ToString().Split(",".ToCharArray());

                if (parameters[0].Equals("FleetNewTireId"))
                {
                    // Raising IsFirstLoad keeps the bound index-change handlers from resetting
                    // brand and pattern while the stored choices are applied; the flag is cleared
                    // again once the restore finishes.
                    IsFirstLoad = true;

                    FleetNewTire = await fleetService.GetFleetNewTireByIdAsync(Convert.ToInt32(parameters[1]));
                    //In case of Id is negative that time call
                    if (FleetNewTire == null && Convert.ToInt32(parameters[1]) < 0)
                    {
                        // A negative id without a stored record becomes a new active-purchase
                        // record keeping that id. Its fleet comes from the session value that the
                        // request-product path stored.
                        FleetNewTire = new FleetNewTire(Convert.ToInt32(parameters[1]));
                        FleetNewTire.IsActivePurchase = true;
                        if (sessionService.ContainsKey<string>("FleetId"))
                        {
                            var val = await sessionService.Get<string>("FleetId");
                            SelectedFleet = Convert.ToInt32(val);
                            Fleet = await fleetService.GetFleetByIdAsync(SelectedFleet);
                        }
                    }
                    if (FleetNewTire != null)
                    {
                        var product = await masterService.GetNewTireProductAsync(FleetNewTire.NewTireProductId);

                        if (product != null)
                        {
                            // If the product's size is in the user's list, the normal brand and
                            // pattern lists load for that product. Otherwise, with user sizes {A,
                            // B} and product size C, Size becomes {A, B, C}, Brand holds only the
                            // product's brand and Pattern only its pattern.
                            if (Size.FirstOrDefault(x => x.Id == product.SizeId) != null)
                            {
                                Brand = await masterService.GetNewTireBrandsBySizeByCurrentUserAsync(product.SizeId);
                                Pattern = await masterService.GetNewTirePatternsByIdsByCurrentUserAsync(product.SizeId, product.BrandId);
                            }
                            else
                            {
                                _categorysize.Clear();
                                _categorypattern.Clear();
                                _categorybrand.Clear();
                                foreach (var size in Size)
                                {
                                    _categorysize.Add(size);
                                }
                                // ProductCategorySize is what SizeSelectedIndexChange and
                                // SizeSelected compare against to decide whether to reuse the
                                // category lists.
                                ProductCategorySize = await masterService.GetSizeAsync(product.SizeId);
                                _categorysize.Add(ProductCategorySize);
                                Size = _categorysize;
                                _categorypattern.Add(await masterService.GetNewTirePatternAsync(product.PatternId));
                                Pattern = _categorypattern;
                                _categorybrand.Add(await masterService.GetNewTireBrandAsync(product.BrandId));
                                Brand = _categorybrand;

                            }
                            
                            // Names are copied only when the id is found in the current list;
                            // otherwise they stay empty from the reset, and the required rules
                            // block saving until the user chooses. A stored brand named "Unknown"
                            // is filtered from Brand, so its name stays empty.
                            SelectedSizeId = product.SizeId;
                            var size2 = Size.Where(x => x.Id == product.SizeId).FirstOrDefault();
                            if (size2 != null)
                            {
                                SelectedSizeName = size2.Name;

                            }

                            SelectedBrandId = product.BrandId;
                            var newTireBrand = Brand.Where(x => x.Id == product.BrandId).FirstOrDefault();
                            if (newTireBrand != null)
                            {
                                SelectedBrandCode = newTireBrand.Code;
                                SelectedBrandName = newTireBrand.Name;
                            }

                            SelectedPatternId = product.PatternId;
                            if (Pattern.Where(x => x.Id == product.PatternId).FirstOrDefault() != null)
                            {
                                SelectedPatternName = product.ConcatenatedPatternName;
                            }

                            // The stored origin byte maps to its display text: 0 to original
                            // equipment, 1 to replacement, and any other value to null.
                            SelectedOeRep = FleetNewTire.OeRep.ToString();
                            switch (SelectedOeRep)
                            {
                                case "0": SelectedOeRepString = originalEquipmentString; break;
                                case "1": SelectedOeRepString = replacementString; break;
                                default: SelectedOeRepString = null; break;
                            }

                            SelectedFleet = FleetNewTire.FleetId;
                            Fleet = await fleetService.GetFleetByIdAsync(SelectedFleet);
                            Product = product;
                            IsBrandVisible = true;
                            IsPatternVisible = true;

                            FitmentFront = FleetNewTire.FitmentFront;
                            FitmentDrive = FleetNewTire.FitmentDrive;
                            FitmentFreeRolling = FleetNewTire.FitmentFreeRolling;
                            FitmentTrailer = FleetNewTire.FitmentTrailer;

                            // Removal lives are copied only when stored. A missing value keeps the
                            // null set at the start of this method, so the field shows empty
                            // rather than zero.
                            if (FleetNewTire.SteerRemovalLife != null)
                            {
                                SteerRemovalLife = FleetNewTire.SteerRemovalLife == null ? (double?)null : Convert.ToDouble(FleetNewTire.SteerRemovalLife);
                            }

                            if (FleetNewTire.DriveRemovalLife != null)
                            {
                                DriveRemovalLife = FleetNewTire.DriveRemovalLife == null ? (double?)null : Convert.ToDouble(FleetNewTire.DriveRemovalLife);
                            }

                            if (FleetNewTire.TrailerRemovalLife != null)
                            {
                                TrailerRemovalLife = FleetNewTire.TrailerRemovalLife == null ? (double?)null : Convert.ToDouble(FleetNewTire.TrailerRemovalLife);
                            }

                            if (FleetNewTire.FreeRollingRemovalLife != null)
                            {
                                FreeRollingRemovalLife = FleetNewTire.FreeRollingRemovalLife == null ? (double?)null : Convert.ToDouble(FleetNewTire.FreeRollingRemovalLife);
                            }

                        }


                    }
                    IsFirstLoad = false;
                }
                else if (parameters.Contains("FleetId"))
                {
                    IsFirstLoad = false;
                    // This early value is replaced below by the new record's own OeRep, so the
                    // displayed origin follows whatever the new FleetNewTire starts with.
                    SelectedOeRep = "1";
                    SelectedFleet = Convert.ToInt32(parameters[1]);
                    Fleet = await fleetService.GetFleetByIdAsync(SelectedFleet);

                    // The service supplies the id for the unsaved record.
                    var autoGenId =await fleetService.GetNextNewFleetNewTireIdAsync();
                    FleetNewTire = new FleetNewTire(autoGenId);
                    SelectedOeRep = FleetNewTire.OeRep.ToString();
                    switch (SelectedOeRep)
                    {
                        case "0": SelectedOeRepString = originalEquipmentString; break;
                        case "1": SelectedOeRepString = replacementString; break;
                        default: SelectedOeRepString = null; break;
                    }
                    // set IsActivePurchase before saving, i.e this is also 'active purchase' by default                    
                    FleetNewTire.IsActivePurchase = true;
                }
                else
                {
                    // An unrecognised key closes the page, but execution continues through the
                    // currency lookup and NavigateFrom parsing below.
                    await navigationService.Close(this, new System.Threading.CancellationToken());
                }

                if (FleetNewTire != null)
                {
                    // The currency comes from the record's fleet first and from the loaded Fleet
                    // as a fallback. With code "EUR", CurrencyValueFormat becomes "{0,0:N0} EUR",
                    // so 1234 later displays as "1,234 EUR" in an en-US culture.
                    var currency = await fleetService.GetCurrencyByFleetIdAsync(FleetNewTire.FleetId);
                    if (currency != null && !string.IsNullOrWhiteSpace(currency.Code))
                    {
                        CurrencyValueFormat = string.Format("{0} {1}", "{0,0:N0}", currency.Code);
                        CurrencyValue = currency.Code;
                    }
                    else
                    {
                        var fleetCurrency = await fleetService.GetCurrencyByFleetIdAsync(Fleet.Id);

                        if (fleetCurrency != null && !string.IsNullOrWhiteSpace(fleetCurrency.Code))
                        {
                            CurrencyValueFormat = string.Format("{0} {1}", "{0,0:N0}", fleetCurrency.Code);
                            CurrencyValue = fleetCurrency.Code;
                        }

                    }
                }

                // Without a third element NavigateFrom is cleared, so a marker from an earlier
                // load does not carry over.
                if (parameters.Length > 2 && parameters[2] != null)
                {
                    NavigateFrom = parameters[2];
                } 
                else
                {
                    NavigateFrom = null;
                }

            }
            else
            {
                // An empty parameter leaves NavigateFrom as the last load set it. A fleet-origin
                // marker opens the main page on its new-tyres section; anything else just closes
                // this page.
                if (NavigateFrom == "NAVIGATE_TO_FLEET_AS_FLEET")
                {
                    await navigationService.Navigate<MainPageViewModel, string>("NewTyres");
                }
                else
                {
                    await navigationService.Close(this,new System.Threading.CancellationToken());
                }
            }
            // The loaded event fires on every path, including those that closed or navigated away.
            TriggerOnLoadedEvent();
            IsLoading = false;
        }

        /// <summary>
        /// Rules require non-empty size, brand and pattern names, and a resolved Product is also
        /// needed before anything is saved. The product name joins size name, brand code and
        /// concatenated pattern with spaces: "S1", "B" and "P 1" give "S1 B P 1". A missing size
        /// record leaves a leading blank, as in " B P 1".
        /// </summary>
        private async void SaveNewTire()
        {
            this.ValidateAllProperties();
            if (!HasErrors && FleetNewTire != null && Product != null)
            {
                LoadingText = "Saving";
                var isDuplicate = false;
                var isUnauthorized = false;
                var isHttpAuthenticationRequried = false;
                var isHttpNotFound = false;
                var hasError = false;

                try
                {
                    var size = await masterService.GetSizeAsync(Product.SizeId);
                    var sizeName = size?.Name;
                    var brand = await masterService.GetNewTireBrandAsync(Product.BrandId);
                    var brandName = brand?.Code;
                    var patternName = Product.ConcatenatedPatternName;
                    ProductName = sizeName + " " + brandName + " " + patternName;

                    // View state is copied onto the record here, because selections, origin and
                    // fitments live in view-model properties rather than on FleetNewTire while
                    // editing.
                    FleetNewTire.FleetId = SelectedFleet;
                    FleetNewTire.ProductName = ProductName;
                    FleetNewTire.OeRep = Convert.ToByte(SelectedOeRep);
                    FleetNewTire.NewTireProductId = Product.Id;
                    
                    FleetNewTire.FitmentFront = FitmentFront;
                    FleetNewTire.FitmentDrive = FitmentDrive;
                    FleetNewTire.FitmentFreeRolling = FitmentFreeRolling;
                    FleetNewTire.FitmentTrailer = FitmentTrailer;
                    
                    // Convert.ToInt32 rounds to the nearest whole number and sends halves to the
                    // even one: 12000.5 becomes 12000 and 12001.5 becomes 12002. A null removal
                    // life clears the stored value.
                    if(SteerRemovalLife!=null)
                    {
                        FleetNewTire.SteerRemovalLife = Convert.ToInt32((double)SteerRemovalLife);
                    }
                    else
                    {
                        FleetNewTire.SteerRemovalLife = null;
                    }
                    if (DriveRemovalLife != null)
                    {
                        FleetNewTire.DriveRemovalLife = Convert.ToInt32((double)DriveRemovalLife);
                    }
                    else
                    {
                        FleetNewTire.DriveRemovalLife = null;
                    }
                    if (TrailerRemovalLife != null)
                    {
                        FleetNewTire.TrailerRemovalLife = Convert.ToInt32((double)TrailerRemovalLife);
                    }
                    else
                    {
                        FleetNewTire.TrailerRemovalLife = null;
                    }
                    if (FreeRollingRemovalLife != null)
                    {
                        FleetNewTire.FreeRollingRemovalLife = Convert.ToInt32((double)FreeRollingRemovalLife);
                    }
                    else
                    {
                        FleetNewTire.FreeRollingRemovalLife = null;
                    }


                    // After a successful save the new id goes into the session. Updated navigation
                    // and the fleet-origin marker close with the saved record as result. On
                    // Windows, the scrapped-inspection origin clears the request-product session
                    // keys and opens the inspection details page. Every other route publishes a
                    // RegisterTireMessage and closes.
                    if (await fleetService.SaveFleetNewTireAsync(FleetNewTire))
                    {
                        await sessionService.Set("NewTireId", FleetNewTire.Id);
                        if (IsUsingUpdatedNavigation)
                        {
                            await navigationService.Close(this, FleetNewTire);
                        }
                        else if (NavigateFrom == "NAVIGATE_TO_FLEET_AS_FLEET")
                        {
                            await navigationService.Close(this, FleetNewTire);
                        }
                        else if (NavigateFrom == "NAVIGATE_TO_OOSTAINSPECTION_FROM_REGISTER" && ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Windows)
                        {
                            await sessionService.Remove("FleetNewTireId");
                            await sessionService.Remove("FleetId");
                            await navigationService.Close(this);
                            NavigateToScrappedInspectionDetailPage();
                        }
                        else
                        {
                            var registerTireMessage = new RegisterTireMessage(this, NavigationPageName.RegisterNewTire.ToString(),
                                true);
                            _messenger.Publish(registerTireMessage);
                            await navigationService.Close(this);
                        }

                    }
                    else
                    {
                        // A false result shows the save-error dialog with the product name; the
                        // finally block still runs on return.
                        IsLoading = false;
                        await Common.App.Core.Utilities.Dialogs.UserDialogs.ShowMessageAsync(ResourceLoader.GetString("SaveError"), ProductName);
                        return;
                    }
                }
                catch (DuplicateRecordException ex)
                {
                    isDuplicate = true;
                    analyticsService.TrackError(ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    isUnauthorized = true;
                    analyticsService.TrackError(ex);
                }
                catch (HttpRequestException ex)
                {
                    // HTTP failures are told apart by message text: "407" maps to the
                    // proxy-authentication warning, while "404" or an inner "Unable to connect to
                    // the remote server" maps to the connection warning. Any other HTTP failure
                    // gets the generic error.
                    if (ex.Message.Contains("407"))
                    {
                        isHttpAuthenticationRequried = true;
                    }
                    else if (ex.Message.Contains("404"))
                    {
                        isHttpNotFound = true;
                    }
                    else if(ex.InnerException != null && ex.InnerException.Message == "Unable to connect to the remote server")
                    {
                        isHttpNotFound = true;
                    }
                    else
                    {
                        hasError = true;
                    }
                    analyticsService.TrackError(ex);
                }
                catch (Exception ex)
                {
                    // Other exceptions whose message mentions the server connection get the
                    // connection warning; every remaining exception gets the generic error.
                    if(ex.Message.Contains("connection with the server could not be established"))
                    {
                        isHttpNotFound = true;
                    }
                    else
                    {
                        hasError = true;
                    }
                    analyticsService.TrackError(ex);
                }
                finally
                {
                    IsLoading = false;
                }

                if (isDuplicate)
                {
                    await Common.App.Core.Utilities.Dialogs.UserDialogs.ShowMessageAsync(ResourceLoader.GetString("DuplicateRecordError"), ProductName);
                }
                else if (isUnauthorized)
                {
                    await Common.App.Core.Utilities.Dialogs.UserDialogs.ShowMessageAsync(
                        ResourceLoader.GetString("UnauthorizedAccess"), ResourceLoader.GetString("Warning"));
                    // An unauthorized save logs the user out and sends them to the login page
                    // after the warning.
                    await accountService.Logout();
                    await navigationService.Navigate<LoginPageViewModel>();
                }
                else if (isHttpAuthenticationRequried)
                {
                    await Common.App.Core.Utilities.Dialogs.UserDialogs.ShowMessageAsync($"Proxy Authentication Required", ResourceLoader.GetString("Warning"));
                }
                else if (isHttpNotFound)
                {
                    await Common.App.Core.Utilities.Dialogs.UserDialogs.ShowMessageAsync("Connection with the server could not be established", ResourceLoader.GetString("Warning"));
                }
                else if (hasError)
                {
                    await Common.App.Core.Utilities.Dialogs.UserDialogs.ShowMessageAsync(
                        ResourceLoader.GetString("ErrorOccurred"), ResourceLoader.GetString("Warning"));
                }
            }


        }

        /// <summary>
        /// Adds a required rule for each of the three selected names, all sharing one resource
        /// message. A failure is tracked and rethrown, so Initialize stops at this step.
        /// </summary>
        private void ConfigureValidationRules()
        {
            try
            {
                var requiredString = ResourceLoader.GetString("Message_FS_Required");

                Validator.AddRequiredRule(() => SelectedSizeName, requiredString);
                Validator.AddRequiredRule(() => SelectedBrandName, requiredString);
                Validator.AddRequiredRule(() => SelectedPatternName, requiredString);
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
                throw;
            }
        }

        /// <summary>
        /// The details page receives depot, fleet, inspection id and group from the page arguments,
        /// plus the id of the tire just saved, and opens the existing inspection rather than a new
        /// one.
        /// </summary>
        private void NavigateToScrappedInspectionDetailPage()
        {
            var args = new ScrappedInspectionDetailsPageArgs
            {
                DepotId = registerNewTirePageArgs.DepotId,
                FleetId = registerNewTirePageArgs.FleetId,
                IsNewInspection = false,
                ScrappedInspectionId = registerNewTirePageArgs.ScrappedInspectionId,
                FleetNewTireId = FleetNewTire.Id,
                ScrappedInspectionGroup = registerNewTirePageArgs.ScrappedInspectionGroup
            };
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Windows)
            {
                navigationService.Navigate<ScrappedInspectionDetailsPageViewModel, ScrappedInspectionDetailsPageArgs>(args);
            } else


            navigationService.Navigate<ScrappedInspectionDetailsPageViewModel, ScrappedInspectionDetailsPageArgs>(args);
        }
    }
}
