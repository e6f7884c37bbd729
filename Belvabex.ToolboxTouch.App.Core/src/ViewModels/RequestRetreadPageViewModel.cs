/*
 * Backs a form for requesting a new retread product. The user picks a size, then a brand loaded
 * for that size, then a pattern loaded for that size and brand; the form also takes product
 * categories, two load indexes, a speed symbol, an original tread depth, a comment and a photo
 * path. Prepare stores the navigation parameter, and Initialize reads it, reserves an id for a new
 * RetreadProductPending, loads the user's categories and the size list, and registers validation
 * rules. Each picker opens a selection page through SearchCommand and writes the choice into both
 * the bound properties and the pending record. DoSave validates, copies the remaining fields,
 * saves, uploads the photo path, stores the new id in the session and closes, or shows one message
 * for the failure kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.App.Core.Utilities;
using System.Net.Http;
using Belvabex.ToolboxTouch.Domain.Helpers;
using System.IO;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// Receives a PageNavigationParameter through IMvxViewModel; MvvmCross calls Prepare before
    /// Initialize, so the parameter is stored first and read later.
    /// </summary>
    public class RequestRetreadPageViewModel : BaseViewModel, IMvxViewModel<PageNavigationParameter>
    {
        /// <summary>
        /// Keys that views pass as the SearchCommand parameter; GoSearchCommand switches on them to
        /// choose a picker, and any other string does nothing.
        /// </summary>
        private const string SIZE_SEARCH = "SIZE";
        private const string BRAND_SEARCH = "BRAND";
        private const string PATTERN_SEARCH = "PATTERN";
        private const string PRODUCT_CATEGORY_SEARCH = "PRODUCT_CATEGORY";
        private const string SPEED_SYMBOL_SEARCH = "SPEED_SYMBOL";

        /// <summary>
        /// Public per-field maximum lengths. Nine digits give at most 999,999,999, which is below
        /// int.MaxValue of 2,147,483,647.
        /// </summary>
        public const int MAX_SIZE_LENGTH = 20;
        public const int MAX_BRAND_LENGTH = 20;
        public const int MAX_PATTERN_LENGTH = 50;
        public const int MAX_INT_LENGTH = 9;

        private readonly IFleetService fleetService;
        private readonly IMasterService masterService;
        private readonly ISessionService sessionService;
        private readonly IAccountService accountService;
        private readonly ITreadDepthFormatService treadDepthFormatService;
        private readonly IAnalyticsService analyticsService;
        private readonly IMvxNavigationService navigationService;
        /// <summary>
        /// Set by Prepare and read by the parameterless Initialize. If it is null, the overloaded
        /// Initialize is skipped, so no pending record is created and no lists are loaded.
        /// </summary>
        private PageNavigationParameter pageNavigationParameter;

        /// <summary>
        /// Captured once in the constructor from the account service's current user.
        /// </summary>
        public CultureInfo UserCultureInfo { get; }

        /// <summary>
        /// Wraps Size, RetreadBrand and RetreadPattern objects as ISelectable items so the shared
        /// selection pages can show them.
        /// </summary>
        readonly ISelectableObjectFactory selectableObjectFactory;

        /// <summary>
        /// Backing fields for the size, brand and pattern cascade. Each level keeps the available
        /// list, the chosen object and the chosen name, and the required rules check the name.
        /// </summary>
        IReadOnlyCollection<Size> retreadSizes;
        Size retreadSize;
        string selectedRetreadSizeName;
        IReadOnlyCollection<RetreadBrand> retreadBrands;
        RetreadBrand retreadBrand;
        string selectedRetreadBrandName;
        IReadOnlyCollection<RetreadPattern> retreadPatterns;
        RetreadPattern retreadPattern;
        string selectedRetreadPatternName;
        /// <summary>
        /// Categories and speed ratings are Selectable items built in this class. productCategory
        /// holds the chosen category ids as a comma-separated string, such as "1,5".
        /// </summary>
        IReadOnlyCollection<Selectable> productCategories;
        string productCategory;
        string selectedProductCategoryName;
        /// <summary>
        /// Load indexes stay raw text until DoSave parses them.
        /// </summary>
        string loadIndexSingle;
        string loadIndexDual;
        IReadOnlyCollection<Selectable> speedRatings;
        Selectable speedRating;
        /// <summary>
        /// Set by SelectCategoriesValueByCategoriesId when a chosen category id is 5, 6 or 7.
        /// </summary>
        bool isProductCategoryVisible = false;
        double? retreadOTD;
        string comment;
        RetreadProductPending retreadProductPending;
        bool isPhotoAvailable;
        string imagePhotoPath;
        /// <summary>
        /// Reset to empty by RemovePhoto, which then passes it to ShowHideButton.
        /// </summary>
        private string strImageNewPath = "";

        RetreadProductPendingPhoto retreadProductPendingPhoto;

        /// <summary>
        /// Raised with a null sender and null args at the end of Initialize, after the lists are
        /// loaded and the validation rules are added.
        /// </summary>
        public event EventHandler OnLoaded;
        public MvxCommand SaveCommand { get; set; }
        public MvxCommand RemovePhotoCommand { get; set; }
        public MvxCommand TakePhotoCommand { get; set; }
        public MvxCommand TakePhotoFromLocalCommand { get; set; }
        /// <summary>
        /// Takes one of the *_SEARCH keys and opens the matching picker.
        /// </summary>
        public IMvxAsyncCommand<string> SearchCommand { get; set; }
          
        public IReadOnlyCollection<Size> RetreadSizes
        {
            get { return retreadSizes; }
            // Stores the result of ExceptName("?") rather than the assigned value; the
            // null-conditional call lets null pass through as null.
            set { SetProperty(ref retreadSizes, value?.ExceptName("?"), nameof(RetreadSizes)); }
        }

        public Size RetreadSize
        {
            get { return retreadSize; }
            set { SetProperty(ref retreadSize, value, nameof(RetreadSize)); }
        }

        public string SelectedRetreadSizeName
        {
            get { return selectedRetreadSizeName; }
            set { SetProperty(ref selectedRetreadSizeName, value, nameof(SelectedRetreadSizeName)); }
        }

        public IReadOnlyCollection<RetreadBrand> RetreadBrands
        {
            get { return retreadBrands; }
            // Filters with ExceptName("Unknown"). OnRetreadSizeSelected assigns null here to clear
            // the brand list.
            set { SetProperty(ref retreadBrands, value?.ExceptName("Unknown"), nameof(RetreadBrands)); }
        }

        public RetreadBrand RetreadBrand
        {
            get { return retreadBrand; }
            set { SetProperty(ref retreadBrand, value, nameof(RetreadBrand)); }
        }

        public string SelectedRetreadBrandName
        {
            get { return selectedRetreadBrandName; }
            set { SetProperty(ref selectedRetreadBrandName, value, nameof(SelectedRetreadBrandName)); }
        }

        public IReadOnlyCollection<RetreadPattern> RetreadPatterns
        {
            get { return retreadPatterns; }
            // Filters with ExceptName("?"). OnRetreadBrandSelected assigns null here to clear the
            // pattern list before reloading it.
            set { SetProperty(ref retreadPatterns, value?.ExceptName("?"), nameof(RetreadPatterns)); }
        }

        public RetreadPattern RetreadPattern
        {
            get { return retreadPattern; }
            set { SetProperty(ref retreadPattern, value, nameof(RetreadPattern)); }
        }

        public string SelectedRetreadPatternName
        {
            get { return selectedRetreadPatternName; }
            set { SetProperty(ref selectedRetreadPatternName, value, nameof(SelectedRetreadPatternName)); }
        }

        public IReadOnlyCollection<Selectable> ProductCategories
        {
            get { return productCategories; }
            set { SetProperty(ref productCategories, value, nameof(ProductCategories)); }
        }

        public string ProductCategory
        {
            get { return productCategory; }
            set { SetProperty(ref productCategory, value, nameof(ProductCategory)); }
        }

        public string SelectedProductCategoryName
        {
            get { return selectedProductCategoryName; }
            set { SetProperty(ref selectedProductCategoryName, value, nameof(SelectedProductCategoryName)); }
        }

        public string LoadIndexSingle
        {
            get { return loadIndexSingle; }
            set { SetProperty(ref loadIndexSingle, value, nameof(LoadIndexSingle)); }
        }

        public string LoadIndexDual
        {
            get { return loadIndexDual; }
            set { SetProperty(ref loadIndexDual, value, nameof(LoadIndexDual)); }
        }

        public IReadOnlyCollection<Selectable> SpeedRatings
        {
            get { return speedRatings; }
            set { SetProperty(ref speedRatings, value, nameof(SpeedRatings)); }
        }

        public Selectable SpeedRating
        {
            get { return speedRating; }
            set { SetProperty(ref speedRating, value, nameof(SpeedRating)); }
        }

        public bool IsProductCategoryVisible
        {
            get { return isProductCategoryVisible; }
            set { SetProperty(ref isProductCategoryVisible, value, nameof(IsProductCategoryVisible)); }
        }

        public double? RetreadOTD
        {
            get { return retreadOTD; }
            set
            {
                // Each non-null value goes through GetParseTreadDepth before it is stored, so the
                // stored value can differ from the assigned one. The change is then raised and the
                // range rule from ConfigureValidationRules is checked at once.
                retreadOTD = value.HasValue ? treadDepthFormatService.GetParseTreadDepth(value.Value) : value;
                RaisePropertyChanged(nameof(RetreadOTD));
                ValidateProperty(nameof(RetreadOTD));
            }
        }

        /// <summary>
        /// MinOTD is never assigned, so it stays 0 and the OTD range rule runs from 0 to MaxOTD.
        /// </summary>
        public int MinOTD { get; }
        /// <summary>
        /// Read from the format service on every access.
        /// </summary>
        public int MaxOTD => treadDepthFormatService.MaxValue;

        public string Comment
        {
            get { return comment; }
            set { SetProperty(ref comment, value, nameof(Comment)); }
        }

        public RetreadProductPending RetreadProductPending
        {
            get { return retreadProductPending; }
            set { SetProperty(ref retreadProductPending, value, nameof(RetreadProductPending)); }
        }

        public bool IsPhotoAvailable
        {
            get { return isPhotoAvailable; }
            set { SetProperty(ref isPhotoAvailable, value, nameof(IsPhotoAvailable)); }
        }

        public string ImagePhotoPath
        {
            get { return imagePhotoPath; }
            set { SetProperty(ref imagePhotoPath, value, nameof(ImagePhotoPath)); }
        }

        /// <summary>
        /// Guards the three photo commands so they report disabled while IsLoading is true. Save
        /// and Search have no such guard.
        /// </summary>
        private bool CanExecute()
        {
            return !IsLoading;
        }

        public RetreadProductPendingPhoto RetreadProductPendingPhoto
        {
            get { return retreadProductPendingPhoto; }
            set { SetProperty(ref retreadProductPendingPhoto, value, nameof(RetreadProductPendingPhoto)); }
        }

        #region Res Properties

        /// <summary>
        /// Resource strings are looked up on every read.
        /// </summary>
        public string Title => ResourceLoader.GetString("RequestRetreadProduct");
        public string SizeText => ResourceLoader.GetString("Size");
        public string BrandText => ResourceLoader.GetString("Brand");
        public string PatternText => ResourceLoader.GetString("Pattern");
        public string ProductCategoryText => ResourceLoader.GetString("ProductCategory");
        public string LoadIndexSingleText => ResourceLoader.GetString("LoadIndexSingle");
        public string LoadIndexDualText => ResourceLoader.GetString("LoadIndexDual");
        public string SpeedRatingText => ResourceLoader.GetString("SpeedRating");
        public string OTDText => ResourceLoader.GetString("OTD");
        public string CommentText => ResourceLoader.GetString("Comment");

        #endregion

        /// <summary>
        /// Only stores the parameter; all work waits for Initialize.
        /// </summary>
        public void Prepare(PageNavigationParameter parameter)
        {
            this.pageNavigationParameter = parameter;
        }

        /// <summary>
        /// Starts the parameter-driven setup only when Prepare supplied a parameter. That overload
        /// returns void, so it is not awaited and base.Initialize can finish before the lists
        /// exist; OnLoaded marks when they do.
        /// </summary>
        public override Task Initialize()
        {
            if (pageNavigationParameter != null)
            {
                this.Initialize(this.pageNavigationParameter);
            }
            return base.Initialize();
        }
        /// <summary>
        /// Navigation context copied from the parameter dictionary. Which of these fields get set
        /// depends on which id key was present.
        /// </summary>
        private String NavigataionFor, NavigataionFromFor;
        int _fleetId, _selectedFleet;
        int _RetreadId;
        int _CountryId;
        int _CountSurveyTBRId,_CountSurveyPSRId;
        /// <summary>
        /// Reads the navigation keys, then in order reserves the pending id, builds the categories,
        /// loads the sizes, builds the speed ratings, adds the rules and raises OnLoaded. The
        /// record must exist before any picker runs, because the Select methods copy values into it
        /// only when it is non-null.
        /// </summary>
        public async void Initialize(PageNavigationParameter navigationParameter)
        {

            // Read on its own, whatever branch below runs.
            if (navigationParameter.Parameters.ContainsKey("NavigateFromFor"))
            {
                NavigataionFromFor = navigationParameter.Parameters["NavigateFromFor"];
            }

            // Only the first matching key is used: FleetRetreadId before CountSurveyTBRId, then
            // CountSurveyPSRId. Each branch reads NavigateFor and its companion key without a
            // ContainsKey check. Convert.ToInt32 gives 0 for a null string and throws on
            // non-numeric text.
            if (navigationParameter.Parameters.ContainsKey("FleetRetreadId"))
            {
                NavigataionFor = navigationParameter.Parameters["NavigateFor"];
                _fleetId = Convert.ToInt32(navigationParameter.Parameters["FleetId"]);
                // The selected fleet starts as the fleet passed in.
                _selectedFleet = _fleetId;
                _RetreadId = Convert.ToInt32(navigationParameter.Parameters["FleetRetreadId"]);                
            }
            else if (navigationParameter.Parameters.ContainsKey("CountSurveyTBRId"))
            {
                NavigataionFor = navigationParameter.Parameters["NavigateFor"];
                _CountryId = Convert.ToInt32(navigationParameter.Parameters["CountryId"]);                
                _CountSurveyTBRId = Convert.ToInt32(navigationParameter.Parameters["CountSurveyTBRId"]);
            }
            else if (navigationParameter.Parameters.ContainsKey("CountSurveyPSRId"))
            {
                NavigataionFor = navigationParameter.Parameters["NavigateFor"];
                _CountryId = Convert.ToInt32(navigationParameter.Parameters["CountryId"]);
                _CountSurveyPSRId = Convert.ToInt32(navigationParameter.Parameters["CountSurveyPSRId"]);
            }

            // The same id is used later for the photo upload, the NewRetreadId session value and
            // the text of the error dialogs.
            var retreadProductPendingId = await fleetService.GetNextRetreadProductPendingIdAsync();
            RetreadProductPending = new RetreadProductPending(retreadProductPendingId);

            // Awaited one after another. An exception from any of these calls stops the sequence
            // before the rules are added and before OnLoaded is raised.
            await PopulateProductCategoriesByUser();
            RetreadSizes = await masterService.GetSizesForRetreadProductsAsync();
            PopulateSpeedRating();
            ConfigureValidationRules();

            OnLoaded?.Invoke(null, null);

        }



        /// <summary>
        /// Save and GoBack are always enabled, while the photo commands follow CanExecute.
        /// GoBackCommand and ResourceLoader are inherited members assigned here.
        /// </summary>
        public RequestRetreadPageViewModel(IResourceLoader resourceLoader, IFleetService fleetServie, IMasterService masterService, ISessionService sessionService, IAccountService accountService, ITreadDepthFormatService treadDepthFormatService, IAnalyticsService analyticsService, IMvxNavigationService navigationService, ISelectableObjectFactory selectableObjectFactory)
        {
            this.fleetService = fleetServie;
            this.masterService = masterService;
            this.ResourceLoader = resourceLoader;
            this.sessionService = sessionService;
            this.accountService = accountService;
            this.treadDepthFormatService = treadDepthFormatService;
            this.analyticsService = analyticsService;
            this.navigationService = navigationService;
            this.selectableObjectFactory = selectableObjectFactory;

            GoBackCommand = new MvxCommand(DoGoBack);
            SaveCommand = new MvxCommand(DoSave);
            RemovePhotoCommand = new MvxCommand(RemovePhoto, CanExecute);
            TakePhotoCommand = new MvxCommand(TakePhoto, CanExecute);
            TakePhotoFromLocalCommand = new MvxCommand(TakePhotoFromLocal, CanExecute);
            SearchCommand = new MvxAsyncCommand<string>(GoSearchCommand);

            UserCultureInfo = this.accountService.CurrentUserCultureInfo;

        }

        /// <summary>
        /// Opens the picker named by param and waits for the page to return. In the single-select
        /// cases the current choice is passed by matching Id so the picker can mark it, and the
        /// returned id is then applied.
        /// </summary>
        async Task GoSearchCommand(string param)
        {

                IEnumerable<ISelectable> itemsToSearch = Enumerable.Empty<ISelectable>();

                
                switch (param)
                {
                    case SIZE_SEARCH:
                        var sizeItems = RetreadSizes?.Select(d => this.selectableObjectFactory.Build(d));

                        // If RetreadSizes is null, sizeItems is null, and the picker gets the
                        // empty sequence with no preselection.
                        var sizeSelectArgs = BaseSelectionArgs.Create(sizeItems ?? itemsToSearch, sizeItems?.FirstOrDefault(d => d.Id == RetreadSize?.Id), SizeText);


                        // Returns when the selection page closes. A null SelectedItem passes null
                        // on, and the current size is left as it is.
                        var sizeSelectResult = await navigationService.Navigate<BaseSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(sizeSelectArgs);

                        SelectSizeValueBySizeId(sizeSelectResult.SelectedItem?.Id);

                        // On Android only, the reload of dependent lists waits 300 ms.
                        if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
                        {
                            await Task.Delay(300);
                        }

                        // Passes the size name, not the id. If the user closes the picker without
                        // a new choice, the previous name is passed again, so brand and pattern
                        // are still cleared and the brands are reloaded for the same size.
                        await OnRetreadSizeSelected(SelectedRetreadSizeName);

                        break;

                    case BRAND_SEARCH:

                        var brandItems = RetreadBrands?.Select(d => this.selectableObjectFactory.Build(d));

                        var brandSelectArgs = BaseSelectionArgs.Create(brandItems ?? itemsToSearch, brandItems?.FirstOrDefault(d => d.Id == RetreadBrand?.Id), BrandText);


                        var brandSelectResult = await navigationService.Navigate<BaseSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(brandSelectArgs);

                        SelectBrandValueByBrandId(brandSelectResult.SelectedItem?.Id);

                        if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
                        {
                            await Task.Delay(300);
                        }

                        // As with size: reselecting or cancelling with a brand already chosen
                        // clears the pattern and reloads the patterns.
                        await OnRetreadBrandSelected(SelectedRetreadBrandName);

                        break;

                    case PATTERN_SEARCH:

                        var patternItems = RetreadPatterns?.Select(d => this.selectableObjectFactory.Build(d));

                        var patternSelectArgs = BaseSelectionArgs.Create(patternItems ?? itemsToSearch, patternItems?.FirstOrDefault(d => d.Id == RetreadPattern?.Id), PatternText);


                        var patternSelectResult = await navigationService.Navigate<BaseSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(patternSelectArgs);

                        SelectPatternValueByPatternId(patternSelectResult.SelectedItem?.Id);

                        // Called without await because pattern selection loads no dependent list.
                        OnRetreadPatternSelected(SelectedRetreadPatternName);

                        break;
   
                    case PRODUCT_CATEGORY_SEARCH:

                        // The current selection is taken from the items whose IsSelected flag is
                        // true.
                        var categoriesSelectArgs = BaseMultiSelectionArgs.CreateMultiSelect(ProductCategories ?? itemsToSearch, ProductCategories?.Where(s => s.IsSelected), ProductCategoryText, null, ProductCategoryText);


                        var categoriesSelectResult = await navigationService.Navigate<BaseMultiSelectionViewModel, BaseMultiSelectionArgs, BaseMultiSelectionResult>(categoriesSelectArgs);

                        // The ids of items still flagged as selected are joined with commas; for
                        // example, ids 1 and 6 give "1,6".
                        var joinCategoriesId = string.Join(",", categoriesSelectResult.SelectedItems?.Where(s => s.IsSelected).Select(x => x.Id));

                        SelectCategoriesValueByCategoriesId(joinCategoriesId);

                        break;

                    case SPEED_SYMBOL_SEARCH:

                        var speedRatingSelectArgs = BaseSelectionArgs.Create(SpeedRatings ?? itemsToSearch, SpeedRatings?.FirstOrDefault(d => d.Id == SpeedRating?.Id), SpeedRatingText);


                        var speedRatingSelectResult = await navigationService.Navigate<BaseSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(speedRatingSelectArgs);

                        SelectSpeedRatingValueBySpeedRatingId(speedRatingSelectResult.SelectedItem?.Id);

                        break;

                    default:
                        break;
                }
           
        }

        /// <summary>
        /// Ignores a null id, an id not found in RetreadSizes, or a match with Id 0. Otherwise it
        /// sets the size object, the name checked by the required rule and the record's Size. The
        /// brands are reloaded by the caller through OnRetreadSizeSelected.
        /// </summary>
        void SelectSizeValueBySizeId(int? sizeId)
        {
            if (sizeId.HasValue)
            {
                Size newSize = RetreadSizes.FirstOrDefault(x => x.Id == sizeId);
                if (newSize != null && newSize.Id !=0)
                {
                    RetreadSize = newSize;
                    SelectedRetreadSizeName = newSize.Name;
                    if (RetreadProductPending != null)
                    {
                        RetreadProductPending.Size = newSize.Name;
                    }
                }

            }
        }
     
        /// <summary>
        /// Same rules as the size lookup, applied to brands; the patterns are reloaded by the
        /// caller.
        /// </summary>
        void SelectBrandValueByBrandId(int? brandId)
        {
            if (brandId.HasValue)
            {
                RetreadBrand newBrand = RetreadBrands.FirstOrDefault(x => x.Id == brandId);
                if (newBrand != null && newBrand.Id != 0)
                {
                    RetreadBrand = newBrand;
                    SelectedRetreadBrandName = newBrand.Name;

                    if (RetreadProductPending != null)
                    {
                        RetreadProductPending.Brand = newBrand.Name;
                    }
                }

            }
        }

        /// <summary>
        /// Same rules as the size lookup, applied to patterns.
        /// </summary>
        void SelectPatternValueByPatternId(int? patternId)
        {
            if (patternId.HasValue)
            {
                RetreadPattern newPattern = RetreadPatterns.FirstOrDefault(x => x.Id == patternId);
                if (newPattern != null && newPattern.Id != 0)
                {
                    RetreadPattern = newPattern;
                    SelectedRetreadPatternName = newPattern.Name;
                    if (RetreadProductPending != null)
                    {
                        RetreadProductPending.Pattern = newPattern.Name;
                    }
                }

            }
        }

        /// <summary>
        /// Stores the joined ids, builds the display text from ProductCategories in list order, not
        /// selection order, and copies the ids to the record. Example: "6,1" gives the list [6, 1],
        /// display text from item 1 then item 6, and IsProductCategoryVisible true because 6 is
        /// present.
        /// </summary>
        void SelectCategoriesValueByCategoriesId(string joinCategoriesId)
        {
            var productCategoryIdArray = new List<int>() { 5, 6, 7 }; //OTR = 5, ID = 6, AG = 7
            if (!string.IsNullOrEmpty(joinCategoriesId))
            {
                ProductCategory = joinCategoriesId;

                // int.Parse throws if any segment is not a whole number.
                var productCategoryIdList = ProductCategory.Split(',').Select(int.Parse).ToList();

                SelectedProductCategoryName = string.Join(",", ProductCategories.Where(s => productCategoryIdList.Contains(s.Id.Value)).Select(y => y.DisplayText));

                if (RetreadProductPending != null)
                {
                    RetreadProductPending.ProductCategories = ProductCategory;
                  
                }

                IsProductCategoryVisible = productCategoryIdArray.Any(x => productCategoryIdList.Any(y => y == x));

            }
            else
            {
                // An empty selection clears the value and the display name, so the required rule
                // fails on save; IsProductCategoryVisible and the record's ProductCategories keep
                // their previous values.
                ProductCategory = string.Empty;
                SelectedProductCategoryName = string.Empty;
            }
            

            
        }

        /// <summary>
        /// Unlike the other lookups, Id 0 is accepted here because it is a valid rating. The id is
        /// stored on the record as text, so Id 3 becomes "3".
        /// </summary>
        void SelectSpeedRatingValueBySpeedRatingId(int? speedRatingId)
        {
            if (speedRatingId.HasValue)
            {
                Selectable newSpeedRating = SpeedRatings.FirstOrDefault(x => x.Id == speedRatingId);
                if (newSpeedRating != null)
                {
                    SpeedRating = newSpeedRating;
                    if (RetreadProductPending != null)
                    {
                        RetreadProductPending.SpeedSymbol = newSpeedRating.Id.ToString();
                    }
                }

            }
        }

        #region Retread Processing
        /// <summary>
        /// Keeps IsLoading true while it runs. Brand and pattern are cleared first so that a choice
        /// made for an earlier size cannot stay selected. An unknown name, or a match with Id 0,
        /// sets RetreadSize to null but leaves SelectedRetreadSizeName unchanged.
        /// </summary>
        public async Task OnRetreadSizeSelected(string sizeName)
        {
            IsLoading = true;

            if (!string.IsNullOrEmpty(sizeName))
            {
                RetreadBrand = null;
                RetreadPattern = null;
                SelectedRetreadBrandName = string.Empty;
                SelectedRetreadPatternName = string.Empty;
                RetreadBrands = null;
                RetreadPatterns = null;

                // Finds the first match by Name, so with duplicate names the earliest entry wins,
                // even if the picker returned a later one's id.
                var retreadSize = RetreadSizes?.FirstOrDefault(x => x.Name == sizeName);

                if (retreadSize != null && retreadSize.Id != 0)
                {
                    RetreadSize = retreadSize;

                    // Loaded by size id; the brand setter then filters the result.
                    RetreadBrands = await masterService.GetRetreadBrandsBySizeAsync(RetreadSize.Id);

                    if (RetreadProductPending != null)
                    {
                        RetreadProductPending.Size = sizeName;
                    }
                }
                else
                {
                    RetreadSize = null;
                }
            }

            IsLoading = false;
        }

        /// <summary>
        /// Same flow as OnRetreadSizeSelected, one level down: it clears the pattern and reloads
        /// the patterns for the chosen brand.
        /// </summary>
        public async Task OnRetreadBrandSelected(string brandName)
        {
            IsLoading = true;

            if (!string.IsNullOrEmpty(brandName))
            {

                RetreadPattern = null;
                SelectedRetreadPatternName = string.Empty;
                RetreadPatterns = null;

                var retreadBrand = RetreadBrands?.FirstOrDefault(x => x.Name == brandName);

                if (retreadBrand != null && retreadBrand.Id != 0)
                {

                    RetreadBrand = retreadBrand;

                    // Patterns load only when a size is chosen. Without one, the pattern list
                    // stays null and the pattern picker shows an empty list.
                    if (RetreadSize != null && RetreadBrands != null)
                    {
                        RetreadPatterns = await masterService.GetRetreadPatternsByIdsAsync(RetreadSize.Id, RetreadBrand.Id);
                    }

                    if (RetreadProductPending != null)
                    {
                        RetreadProductPending.Brand = brandName;
                    }
                }
                else
                {
                    RetreadBrand = null;
                }
            }

            IsLoading = false;
        }


        /// <summary>
        /// Runs synchronously, so IsLoading goes true and then false within one call. An unknown
        /// name sets RetreadPattern to null but keeps the displayed name.
        /// </summary>
        public void OnRetreadPatternSelected(string patternName)
        {
            IsLoading = true;
            if (!string.IsNullOrEmpty(patternName))
            {
                var retreadPattern = RetreadPatterns?.FirstOrDefault(x => x.Name == patternName);
                if (retreadPattern != null && retreadPattern.Id != 0)
                {
                    RetreadPattern = retreadPattern;

                    if (RetreadProductPending != null)
                    {
                        RetreadProductPending.Pattern = patternName;
                    }
                }
                else
                {
                    RetreadPattern = null;
                }
            }
            IsLoading = false;
        }
        #endregion

        /// <summary>
        /// Maps each SizeCategory in the user's profile to a category item with a localized label,
        /// in ascending id order. Values that match none of the seven ProductType cases are
        /// skipped, and a category listed twice in the profile gives two items.
        /// </summary>
        private async Task PopulateProductCategoriesByUser()
        {
            var currentUser = await accountService.GetUserAsync();

            var userProfileList = await accountService.GetUserProfileSizeCategoryModels(currentUser);

            // SizeCategory must convert to an int, or Convert.ToInt32 throws; a null profile list
            // makes userProfileListID null, which leaves the category list empty.
            var userProfileListID = userProfileList?.Select(x => Convert.ToInt32(x.SizeCategory)).ToList().OrderBy(y => y);

            var selectableProductCategories = new List<Selectable>();
            if (userProfileListID != null && userProfileListID.Any())
            {
                foreach (var item in userProfileListID)
                {
                    switch (item)
                    {
                        case (int)ApplicationHelper.ProductType.Tbr:
                            {
                                selectableProductCategories.Add(new Selectable { Id = (int)ApplicationHelper.ProductType.Tbr, DisplayText = ResourceLoader.GetString("TB") });
                                break;
                            }

                        case (int)ApplicationHelper.ProductType.Psr:
                            {
                                selectableProductCategories.Add(new Selectable { Id = (int)ApplicationHelper.ProductType.Psr, DisplayText = ResourceLoader.GetString("PS") });
                                break;
                            }

                        case (int)ApplicationHelper.ProductType.Ltr:
                            {
                                selectableProductCategories.Add(new Selectable { Id = (int)ApplicationHelper.ProductType.Ltr, DisplayText = ResourceLoader.GetString("LT") });
                                break;
                            }

                        case (int)ApplicationHelper.ProductType.Otr:
                            {
                                selectableProductCategories.Add(new Selectable { Id = (int)ApplicationHelper.ProductType.Otr, DisplayText = ResourceLoader.GetString("OTR") });
                                break;
                            }
                        case (int)ApplicationHelper.ProductType.Id:
                            {
                                selectableProductCategories.Add(new Selectable { Id = (int)ApplicationHelper.ProductType.Id, DisplayText = ResourceLoader.GetString("ID") });
                                break;
                            }
                        case (int)ApplicationHelper.ProductType.Agr:
                            {
                                selectableProductCategories.Add(new Selectable { Id = (int)ApplicationHelper.ProductType.Agr, DisplayText = ResourceLoader.GetString("AG") });
                                break;
                            }

                        case (int)ApplicationHelper.ProductType.Acc:
                            {
                                selectableProductCategories.Add(new Selectable { Id = (int)ApplicationHelper.ProductType.Acc, DisplayText = ResourceLoader.GetString("AC") });
                                break;
                            }
                    }
                }
            }

            // Always replaces the list, with an empty one when nothing matched, which leaves the
            // category picker with no choices.
            ProductCategories = selectableProductCategories;
        }
        /// <summary>
        /// Thirteen ratings with ids 0 to 12 in display order; labels come from resource keys, and
        /// the Id is what gets saved.
        /// </summary>
        private void PopulateSpeedRating()
        {
            SpeedRatings = new List<Selectable>
            {
                new Selectable { Id = 0, DisplayText = ResourceLoader.GetString("E") },
                new Selectable { Id = 1, DisplayText = ResourceLoader.GetString("F") },
                new Selectable { Id = 2, DisplayText = ResourceLoader.GetString("G") },
                new Selectable { Id = 3, DisplayText = ResourceLoader.GetString("J") },
                new Selectable { Id = 4, DisplayText = ResourceLoader.GetString("K") },
                new Selectable { Id = 5, DisplayText = ResourceLoader.GetString("L") },
                new Selectable { Id = 6, DisplayText = ResourceLoader.GetString("M") },
                new Selectable { Id = 7, DisplayText = ResourceLoader.GetString("N") },
                new Selectable { Id = 8, DisplayText = ResourceLoader.GetString("P") },
                new Selectable { Id = 9, DisplayText = ResourceLoader.GetString("Q") },
                new Selectable { Id = 10, DisplayText = ResourceLoader.GetString("R") },
                new Selectable { Id = 11, DisplayText = ResourceLoader.GetString("S") },
                new Selectable { Id = 12, DisplayText = ResourceLoader.GetString("T") }
            };
        }

        #region Validation
        /// <summary>
        /// Adds four required rules on the display names and one range rule on RetreadOTD. MinOTD
        /// and MaxOTD are read once here, so with a MaxValue of 30 the message reads
        /// "&lt;MustBeBetween&gt;: 0 - 30", and later changes to MaxValue do not affect it.
        /// </summary>
        private void ConfigureValidationRules()
        {
            try
            {

                var fieldRequiredMessage = ResourceLoader.GetString("Message_FS_Required");
                var otdLimitMessage = $"{ResourceLoader.GetString("MustBeBetween")}: {MinOTD} - {MaxOTD}";

                Validator.AddRequiredRule(() => SelectedProductCategoryName, fieldRequiredMessage);
                Validator.AddRequiredRule(() => SelectedRetreadSizeName, fieldRequiredMessage);
                Validator.AddRequiredRule(() => SelectedRetreadBrandName, fieldRequiredMessage);
                Validator.AddRequiredRule(() => SelectedRetreadPatternName, fieldRequiredMessage);

                Validator.AddRangeRule(() => RetreadOTD, MinOTD, MaxOTD, otdLimitMessage);


            }
            catch (Exception ex)
            {
                // Failures are sent to analytics and then rethrown to the caller.
                analyticsService.TrackError(ex);
                throw ex;
            }
        }
        #endregion

        /// <summary>
        /// Returns without any message if validation fails or the record is missing. Otherwise it
        /// copies the form into the record and saves. The catch blocks only set flags; after
        /// finally clears IsLoading, one message is shown for the first flag set.
        /// </summary>
        private async void DoSave()
        {
            this.ValidateAllProperties();

            if (!HasErrors && RetreadProductPending != null)
            {
                IsLoading = true;
                LoadingText = "Saving";
                var isDuplicate = false;
                var isUnauthorized = false;
                var isHttpAuthenticationRequried = false;
                var isHttpNotFound = false;
                var hasError = false;

                // Names are copied unconditionally, but ids only when an object is chosen. If a
                // name matched no size, RetreadSize is null and SizeId keeps whatever value the
                // record already had.
                RetreadProductPending.Size = SelectedRetreadSizeName;
                RetreadProductPending.Brand = SelectedRetreadBrandName;
                RetreadProductPending.Pattern = SelectedRetreadPatternName;


                //Size
                if (RetreadSize != null)
                {
                    RetreadProductPending.SizeId = RetreadSize.Id;
                }

                //Brand
                if (RetreadBrand != null)
                {
                    RetreadProductPending.BrandId = RetreadBrand.Id;
                }

                //Pattern
                if (RetreadPattern != null)
                {
                    RetreadProductPending.PatternId = RetreadPattern.Id;
                }

                //Product Category
                RetreadProductPending.ProductCategories = ProductCategory;

                //Load Index Single
                if (!string.IsNullOrWhiteSpace(LoadIndexSingle) && int.TryParse(LoadIndexSingle.ToString().Trim(), out var loadIndexSingleValue))
                {
                    // The input is expected to be digits of at most MAX_INT_LENGTH (9), which fits
                    // in an int; other text is not stored.
                    RetreadProductPending.LoadIndexSingle = loadIndexSingleValue;
                }
                
                //Load Index Dual
                if (!string.IsNullOrWhiteSpace(LoadIndexDual) && int.TryParse(LoadIndexDual.ToString().Trim(), out var loadIndexDualValue))
                {
                    // Parsed the same way as the single index: " 12 " trims to 12, while "12a"
                    // fails and leaves the record's LoadIndexDual unchanged.
                    RetreadProductPending.LoadIndexDual = loadIndexDualValue;
                }
                
                //Speed Symbol
                if (SpeedRating != null)
                {
                    // Rewrites the value already set during selection, so the saved symbol matches
                    // SpeedRating even if earlier writes were skipped.
                    RetreadProductPending.SpeedSymbol = SpeedRating.Id.ToString();
                }

                //OTD
                if (RetreadOTD != null)
                {
                    // The double depth is converted to decimal for the record.
                    RetreadProductPending.OTD = Convert.ToDecimal(RetreadOTD);
                }

                //Comment
                if (!string.IsNullOrWhiteSpace(Comment))
                {
                    // A comment that is blank or only whitespace leaves the record's Comment
                    // unchanged.
                    RetreadProductPending.Comment = Comment.ToString().Trim();
                }

                try
                {
                        // A false result shows SaveError with the record id and keeps the page
                        // open. On true, the photo upload follows, using the saved record's id.
                        if (await fleetService.SaveRetreadProductPendingAsync(RetreadProductPending))
                        {
                    //Upload Photo if any
                        if (!string.IsNullOrEmpty(ImagePhotoPath))
                        {                            
                            // Only the path is sent. ImagePhotoPath comes from ShowHideButton,
                            // which takes it from the photo's FileName.
                            await fleetService.UploadRetreadProductPendingPhoto(ImagePhotoPath, RetreadProductPending.Id);
                           
                        }
                            // Stored under the session key NewRetreadId after any upload has
                            // finished.
                            await sessionService.Set("NewRetreadId", RetreadProductPending.Id);
                        var dialogTextButtons = new Dictionary<DialogResponse, string>();
                        var okButton = ResourceLoader.GetString("OK");
                        dialogTextButtons.Add(DialogResponse.Ok, okButton);

                        // Cleared before awaiting the confirmation dialog, as well as in finally.
                        IsLoading = false;

                        await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("RequestProductDetailMessage"), "",
                            button: DialogButton.Ok,
                            buttonLabels: dialogTextButtons);

                        // Closes the page only after the user dismisses the confirmation.
                        DoGoBack();
                    }
                    else
                    {
                        await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("SaveError"), RetreadProductPending.Id.ToString());
                    }

                }
                catch (DuplicateRecordException dex)
                {            
                    isDuplicate = true;
                    analyticsService.TrackError(dex);
                }
                catch (UnauthorizedAccessException authEx)
                {
                    isUnauthorized = true;
                    analyticsService.TrackError(authEx);
                }
                catch (HttpRequestException httpEx)
                {
                    // The status is detected by searching the message text, and "407" is checked
                    // before "404". An inner exception whose message equals "Unable to connect to
                    // the remote server" counts as not found. Any other HTTP error sets no flag,
                    // so it is only tracked and no dialog appears.
                    if (httpEx.Message.Contains("407"))
                    {
                        isHttpAuthenticationRequried = true;
                    }
                    else if (httpEx.Message.Contains("404"))
                    {
                        isHttpNotFound = true;
                    }
                    else if (httpEx.InnerException != null)
                    {
                        if (httpEx.InnerException.Message == "Unable to connect to the remote server")
                        {
                            isHttpNotFound = true;
                        }
                    }
                    analyticsService.TrackError(httpEx);
                }
                catch (Exception ex)
                {
                    // A message containing this phrase gets the connection dialog; any other
                    // exception gets the generic error dialog.
                    if (ex.Message.Contains("connection with the server could not be established"))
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

                // The flags are checked in this fixed order, and only the first one that is true
                // produces a dialog.
                if (isDuplicate == true)
                {
                    await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("DuplicateRecordError"), RetreadProductPending.Id.ToString());
                }
                else if (isUnauthorized == true)
                {
                    await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("UnauthorizedAccess"), ResourceLoader.GetString("Warning"));
                    // The session is logged out before the login page is opened.
                    await accountService.Logout();
                    await navigationService.Navigate<LoginPageViewModel>();
                }
                else if (isHttpAuthenticationRequried == true)
                {
                    // These two messages are fixed English strings, not resource lookups.
                    await UserDialogs.ShowMessageAsync("Proxy Authentication Required", ResourceLoader.GetString("Warning"));
                }
                else if (isHttpNotFound == true)
                {
                    await UserDialogs.ShowMessageAsync("Connection with the server could not be established", ResourceLoader.GetString("Warning"));
                }
                else if (hasError == true)
                {
                    await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("ErrorOccurred"), ResourceLoader.GetString("Warning"));
                }
            }

           
        }

        /// <summary>
        /// Closes this view model through the navigation service; used by both GoBackCommand and a
        /// successful save.
        /// </summary>
        private async void DoGoBack()
        {         
            await navigationService.Close(this);
        }

        /// <summary>
        /// A blank or whitespace path sets ImagePhotoPath to null and hides the photo. Any other
        /// value is shown and will be uploaded on save.
        /// </summary>
        private void ShowHideButton(string imagePath)
        {
            if (!string.IsNullOrWhiteSpace(imagePath))
            {
                ImagePhotoPath = imagePath;
                IsPhotoAvailable = true;
            }
            else
            {
                ImagePhotoPath = null;
                IsPhotoAvailable = false;
            }
        }

        /// <summary>
        /// Reads FileName from RetreadProductPendingPhoto, which must be set before the command
        /// runs; TakePhotoFromLocal does the same.
        /// </summary>
        private async void TakePhoto()
        {
            ShowHideButton(RetreadProductPendingPhoto.FileName);
        }

        private async void TakePhotoFromLocal()
        {
            ShowHideButton(RetreadProductPendingPhoto.FileName);
        }

        /// <summary>
        /// Clears the photo so that DoSave skips the upload.
        /// </summary>
        private void RemovePhoto()
        {
            strImageNewPath = "";
            ShowHideButton(strImageNewPath);
        }




    }
}
