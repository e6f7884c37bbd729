/*
 * Drives a form for requesting a new tire product and saves it as a pending record through the
 * fleet service. MvvmCross hands a navigation parameter to Prepare, and Initialize then reads the
 * context keys and creates the pending record with the next id from the fleet service. It also
 * loads the product categories from the user's profile, the sizes, star ratings and TRA codes from
 * the master service, and a fixed speed-rating list, then sets up validation. SearchCommand opens
 * a selection page for each field and writes the choice both to the view model and to the pending
 * record. Choosing a size reloads brands, and choosing a brand reloads patterns, so the pickers
 * must be used in that order. DoSave validates, copies every field into the record, saves it,
 * uploads any photo and maps each kind of failure to one dialog.
 */
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// Implementing IMvxViewModel&lt;PageNavigationParameter&gt; makes MvvmCross call Prepare with
    /// the caller's parameter before it calls Initialize, which is how the navigation context
    /// reaches this class.
    /// </summary>
    public class RequestNewTirePageViewModel : BaseViewModel, IMvxViewModel<PageNavigationParameter>
    {
        /// <summary>
        /// Raised at the end of Initialize(PageNavigationParameter), with null sender and args,
        /// after all lists and validation rules are in place; it is not raised if any load or the
        /// rule setup throws first.
        /// </summary>
        public event EventHandler OnLoaded;

        /// <summary>
        /// These keys are the parameter values SearchCommand expects; GoSearchCommand switches on
        /// them, and any other string falls through the switch and does nothing.
        /// </summary>
        private const string SIZE_SEARCH = "SIZE";
        private const string BRAND_SEARCH = "BRAND";
        private const string PATTERN_SEARCH = "PATTERN";
        private const string PRODUCT_CATEGORY_SEARCH = "PRODUCT_CATEGORY";
        private const string STAR_RATING_SEARCH = "STAR_RATING";
        private const string TRA_CODE_SEARCH = "TRA_CODE";
        private const string SPEED_SYMBOL_SEARCH = "SPEED_SYMBOL";

        public const int MAX_SIZE_LENGTH = 20;
        public const int MAX_BRAND_LENGTH = 50;
        public const int MAX_PATTERN_LENGTH = 50;
        public const int MAX_INT_LENGTH = 9;

        /// <summary>
        /// Read once in the constructor from the account service, so a culture change after the
        /// page opens is not picked up here.
        /// </summary>
        public CultureInfo UserCultureInfo { get; }
        public MvxCommand SaveCommand { get; set; }
        public MvxCommand RemovePhotoCommand { get; set; }
        public MvxCommand TakePhotoCommand { get; set; }
        public MvxCommand TakePhotoFromLocalCommand { get; set; }
        public IMvxAsyncCommand<string> SearchCommand { get; set; }

        private readonly ITreadDepthFormatService treadDepthFormatService;
        private readonly IFleetService fleetService;
        private readonly IMasterService masterService;
        private readonly ISessionService sessionService;
        private readonly IAccountService accountService;
        private readonly IAnalyticsService analyticsService;
        private readonly IMvxNavigationService mvxNavigationService;
        private PageNavigationParameter pageNavigationParameter;
        private readonly ISelectableObjectFactory selectableObjectFactory;

        /// <summary>
        /// Holds the path RemovePhoto passes to ShowHideButton; an empty value takes the clearing
        /// branch there.
        /// </summary>
        private string strImageNewPath = "";

        private IReadOnlyCollection<Size> sizes;
        /// <summary>
        /// The incoming list goes through ExceptName("?") before it is stored, and a null list is
        /// stored as null because of the ?. operator; size lookups in this class run against the
        /// stored result.
        /// </summary>
        public IReadOnlyCollection<Size> Sizes { get => this.sizes; set => SetProperty(ref this.sizes, value?.ExceptName("?")); }

        private Size size;
        public Size Size { get => this.size; set => SetProperty(ref this.size, value); }

        private string selectedSizeName;
        /// <summary>
        /// This display name is what the required rule checks and what GoSearchCommand hands to
        /// OnSizeSelected, so it must be set before the brand load can run.
        /// </summary>
        public string SelectedSizeName { get => this.selectedSizeName; set => SetProperty(ref this.selectedSizeName, value); }

        private IReadOnlyCollection<NewTireBrand> newTireBrands;
        /// <summary>
        /// Brands are filtered with ExceptName("Unknown") rather than "?"; null, as set by
        /// OnSizeSelected when it clears the list, passes through unchanged.
        /// </summary>
        public IReadOnlyCollection<NewTireBrand> NewTireBrands { get => this.newTireBrands; set => SetProperty(ref this.newTireBrands, value?.ExceptName("Unknown")); }

        private NewTireBrand newTireBrand;
        public NewTireBrand NewTireBrand { get => this.newTireBrand; set => SetProperty(ref this.newTireBrand, value); }

        private string selectedBrandName;
        public string SelectedBrandName { get => this.selectedBrandName; set => SetProperty(ref this.selectedBrandName, value); }

        private IReadOnlyCollection<NewTirePattern> newTirePatterns;
        public IReadOnlyCollection<NewTirePattern> NewTirePatterns { get => this.newTirePatterns; set => SetProperty(ref this.newTirePatterns, value?.ExceptName("?")); }

        private NewTirePattern newTirePattern;
        public NewTirePattern NewTirePattern { get => this.newTirePattern; set => SetProperty(ref this.newTirePattern, value); }

        private string selectedPatternName;
        public string SelectedPatternName { get => this.selectedPatternName; set => SetProperty(ref this.selectedPatternName, value); }

        /// <summary>
        /// Built by PopulateProductCategoriesByUser; the IsSelected flag on each item is what the
        /// multi-selection page receives as the current choice.
        /// </summary>
        private IReadOnlyCollection<Selectable> productCategories;
        public IReadOnlyCollection<Selectable> ProductCategories { get => this.productCategories; set => SetProperty(ref this.productCategories, value); }

        private string productCategory;
        /// <summary>
        /// Holds the selected category ids joined by commas, for example "1,5"; it is parsed back
        /// into ints in SelectCategoriesValueByCategoriesId and copied as-is into the pending
        /// record on save.
        /// </summary>
        public string ProductCategory { get => this.productCategory; set => SetProperty(ref this.productCategory, value); }

        private string selectedProductCategoryName;
        public string SelectedProductCategoryName { get => this.selectedProductCategoryName; set => SetProperty(ref this.selectedProductCategoryName, value); }

        private string plyRating;
        public string PlyRating { get => this.plyRating; set => SetProperty(ref this.plyRating, value); }

        private IReadOnlyCollection<CodeNamespaceValue> starRatings;
        public IReadOnlyCollection<CodeNamespaceValue> StarRatings { get => this.starRatings; set => SetProperty(ref this.starRatings, value); }

        private CodeNamespaceValue starRating;
        public CodeNamespaceValue StarRating { get => this.starRating; set => SetProperty(ref this.starRating, value); }

        private string compound;
        public string Compound { get => this.compound; set => SetProperty(ref this.compound, value); }

        private IReadOnlyCollection<TRACode> traCodes;
        public IReadOnlyCollection<TRACode> TraCodes { get => this.traCodes; set => SetProperty(ref this.traCodes, value); }

        private TRACode traCode;
        public TRACode TraCode { get => this.traCode; set => SetProperty(ref this.traCode, value); }

        private string loadIndexSingle;
        public string LoadIndexSingle { get => this.loadIndexSingle; set => SetProperty(ref this.loadIndexSingle, value); }

        private string loadIndexDual;
        public string LoadIndexDual { get => this.loadIndexDual; set => SetProperty(ref this.loadIndexDual, value); }

        private IReadOnlyCollection<Selectable> speedRatings;
        public IReadOnlyCollection<Selectable> SpeedRatings { get => this.speedRatings; set => SetProperty(ref this.speedRatings, value); }

        private Selectable speedRating;
        public Selectable SpeedRating { get => this.speedRating; set => SetProperty(ref this.speedRating, value); }

        /// <summary>
        /// Set to true when any selected category id is 5, 6 or 7; the empty-selection branch of
        /// SelectCategoriesValueByCategoriesId leaves it at its previous value.
        /// </summary>
        private bool isProductCategoryVisible;
        public bool IsProductCategoryVisible { get => this.isProductCategoryVisible; set => SetProperty(ref this.isProductCategoryVisible, value); }

        private double? newTireOTD;
        public double? NewTireOTD
        {
            get
            {
                return this.newTireOTD;
            }
            set
            {
                // A value is first passed through the tread depth format service's
                // GetParseTreadDepth, and null is stored as null; validating right after raising
                // the change lets the range rule report as soon as the value is entered.
                this.newTireOTD = value.HasValue ? this.treadDepthFormatService.GetParseTreadDepth(value.Value) : value;
                this.RaisePropertyChanged(nameof(NewTireOTD));
                this.ValidateProperty(nameof(NewTireOTD));
            }
        }
        /// <summary>
        /// No assignment appears in the constructor, so this stays 0 and the OTD range rule runs
        /// from 0 to MaxOTD.
        /// </summary>
        public int MinOTD { get; }
        /// <summary>
        /// Read from the format service each time, so the range rule and its message use whatever
        /// maximum the service reports when ConfigureValidationRules runs.
        /// </summary>
        public int MaxOTD => this.treadDepthFormatService.MaxValue;

        private string comment;
        public string Comment { get => this.comment; set => SetProperty(ref this.comment, value); }
        private NewTireProductpending newTireProductPending;
        public NewTireProductpending NewTireProductPending { get => this.newTireProductPending; set => SetProperty(ref this.newTireProductPending, value); }
        private bool isPhotoAvailable;
        public bool IsPhotoAvailable { get => this.isPhotoAvailable; set => SetProperty(ref this.isPhotoAvailable, value); }

        private string imagePhotoPath;
        public string ImagePhotoPath { get => this.imagePhotoPath; set => SetProperty(ref this.imagePhotoPath, value); }

        private NewTireProductPendingPhoto newTireProductPendingPhoto;

        public NewTireProductPendingPhoto NewTireProductPendingPhoto { get => this.newTireProductPendingPhoto; set => SetProperty(ref this.newTireProductPendingPhoto, value); }

        /// <summary>
        /// These labels are looked up through ResourceLoader on every read; several also serve as
        /// titles for the selection pages GoSearchCommand opens.
        /// </summary>
        public string Title => ResourceLoader.GetString("RequestNewTireProduct");
        public string SizeText => ResourceLoader.GetString("Size");
        public string BrandText => ResourceLoader.GetString("Brand");
        public string PatternText => ResourceLoader.GetString("Pattern");
        public string ProductCategoryText => ResourceLoader.GetString("ProductCategory");
        public string PlyRatingText => ResourceLoader.GetString("PlyRating");
        public string StarRatingText => ResourceLoader.GetString("StarRating");
        public string CompoundText => ResourceLoader.GetString("Compound");
        public string TraCodeText => ResourceLoader.GetString("TRA");
        public string LoadIndexSingleText => ResourceLoader.GetString("LoadIndexSingle");
        public string LoadIndexDualText => ResourceLoader.GetString("LoadIndexDual");
        public string SpeedRatingText => ResourceLoader.GetString("SpeedRating");
        public string OTDText => ResourceLoader.GetString("OTD");
        public string CommentText => ResourceLoader.GetString("Comment");

        /// <summary>
        /// ResourceLoader is assigned on the base before any label or dialog is used, since the
        /// label properties and DoSave read it.
        /// </summary>
        public RequestNewTirePageViewModel(
            IResourceLoader resourceLoader,
            IFleetService fleetService,
            IMasterService masterService,
            ISessionService sessionService,
            IAccountService accountService,
            ITreadDepthFormatService treadDepthFormatService,
            IAnalyticsService analyticsService,
            IMvxNavigationService mvxNavigationService,
            ISelectableObjectFactory selectableObjectFactory) : base()
        {
            this.fleetService = fleetService;
            this.masterService = masterService;
            this.ResourceLoader = resourceLoader;
            this.sessionService = sessionService;
            this.accountService = accountService;
            this.treadDepthFormatService = treadDepthFormatService;
            this.mvxNavigationService = mvxNavigationService;
            this.analyticsService = analyticsService;
            this.selectableObjectFactory = selectableObjectFactory;

            this.GoBackCommand = new MvxCommand(DoGoBack);
            this.SaveCommand = new MvxCommand(DoSave);
            this.RemovePhotoCommand = new MvxCommand(RemovePhoto);

            // Both photo commands use CanExecute, which is false while IsLoading is set, so they
            // are disabled during a size, brand or pattern load and during a save.
            TakePhotoCommand = new MvxCommand(TakePhoto, CanExecute);
            TakePhotoFromLocalCommand = new MvxCommand(TakePhotoFromLocal, CanExecute);

            this.SearchCommand = new MvxAsyncCommand<string>(GoSearchCommand);

            UserCultureInfo = this.accountService.CurrentUserCultureInfo;
        }

        /// <summary>
        /// For single-choice fields, wraps the current list in selectables, marks the entry whose
        /// Id equals the current choice as preselected, awaits the selection page and applies the
        /// returned id. A null list becomes an empty list with no preselection.
        /// </summary>
        private async Task GoSearchCommand(string param)
        {
            switch (param)
            {
                case SIZE_SEARCH:
                {
                    var items = Sizes?.Select(d => this.selectableObjectFactory.Build(d));

                    var args = BaseSelectionArgs.Create(
                        items ?? Enumerable.Empty<ISelectable>(),
                        items?.FirstOrDefault(d => d.Id == Size?.Id),
                        this.SizeText);

                    var result = await this.mvxNavigationService.Navigate<BaseSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);

                    // When the page returns no selected item, the id is null and
                    // SelectSizeValueBySizeId leaves the previous size in place.
                    this.SelectSizeValueBySizeId(result.SelectedItem?.Id);

                    if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
                    {
                        await Task.Delay(300);
                    }

                    // This runs even if the choice did not change or was cancelled, because
                    // SelectedSizeName keeps its earlier value. The brand and pattern choices are
                    // therefore cleared and brands reloaded for that size. If no size was ever
                    // chosen, the name is null and nothing happens.
                    await this.OnSizeSelected(SelectedSizeName);
                    break;
                }

                case BRAND_SEARCH:
                {
                    var items = NewTireBrands?.Select(d => this.selectableObjectFactory.Build(d));

                    var args = BaseSelectionArgs.Create(
                        items ?? Enumerable.Empty<ISelectable>(),
                        items?.FirstOrDefault(d => d.Id == NewTireBrand?.Id),
                        this.BrandText);

                    var result = await this.mvxNavigationService.Navigate<BaseSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);

                    this.SelectBrandValueByBrandId(result.SelectedItem?.Id);

                    if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
                    {
                        await Task.Delay(300);
                    }

                    // As with size, this clears the pattern and reloads patterns for the brand
                    // that is now named, even when the same brand was picked again.
                    await this.OnBrandSelected(SelectedBrandName);
                    break;
                }

                case PATTERN_SEARCH:
                {
                    var items = NewTirePatterns?.Select(d => this.selectableObjectFactory.Build(d));

                    var args = BaseSelectionArgs.Create(
                        items ?? Enumerable.Empty<ISelectable>(),
                        items?.FirstOrDefault(d => d.Id == NewTirePattern?.Id),
                        this.PatternText);

                    var result = await this.mvxNavigationService.Navigate<BaseSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);

                    this.SelectPatternValueByPatternId(result.SelectedItem?.Id);

                    // Patterns have no dependent list, so this call is synchronous and needs no
                    // platform delay.
                    this.OnPatternSelected(SelectedPatternName);

                    break;
                }

                case PRODUCT_CATEGORY_SEARCH:
                {
                    // Categories are already Selectable objects, so they go to the multi-selection
                    // page without the factory, with the ones flagged IsSelected as the current
                    // choice.
                    var items = this.ProductCategories;

                    var args = BaseMultiSelectionArgs.CreateMultiSelect(
                        items ?? Enumerable.Empty<ISelectable>(),
                        items?.Where(s => s.IsSelected),
                        this.ProductCategoryText,
                        null,
                        this.ProductCategoryText);

                    var result = await this.mvxNavigationService.Navigate<BaseMultiSelectionViewModel, BaseMultiSelectionArgs, BaseMultiSelectionResult>(args);

                    // Keeps only the items still flagged IsSelected and joins their ids, for
                    // example ids 1 and 5 give "1,5"; a null SelectedItems passes null, which
                    // takes the clearing branch.
                    this.SelectCategoriesValueByCategoriesId(result.SelectedItems == null ? null : string.Join(",", result.SelectedItems.Where(s => s.IsSelected).Select(x => x.Id)));

                    break;
                }

                case STAR_RATING_SEARCH:
                {
                    var items = StarRatings?.Select(d => this.selectableObjectFactory.Build(d));

                    var args = BaseSelectionArgs.Create(
                        items ?? Enumerable.Empty<ISelectable>(),
                        items?.FirstOrDefault(d => d.Id == StarRating?.Id),
                        this.StarRatingText);

                    var result = await this.mvxNavigationService.Navigate<BaseSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);

                    this.SelectStarRatingValueByStarRatingId(result.SelectedItem?.Id);

                    break;
                }

                case TRA_CODE_SEARCH:
                {
                    var items = TraCodes?.Select(d => this.selectableObjectFactory.Build(d));

                    var args = BaseSelectionArgs.Create(
                        items ?? Enumerable.Empty<ISelectable>(),
                        items?.FirstOrDefault(d => d.Id == TraCode?.Id),
                        this.TraCodeText);

                    var result = await this.mvxNavigationService.Navigate<BaseSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);

                    this.SelectTraCodeValueByTraCodeId(result.SelectedItem?.Id);

                    break;
                }

                case SPEED_SYMBOL_SEARCH:
                {
                    // Speed ratings are built as Selectable objects in PopulateSpeedRating, so no
                    // factory conversion is needed here.
                    var items = this.SpeedRatings;

                    var args = BaseSelectionArgs.Create(
                        items ?? Enumerable.Empty<ISelectable>(),
                        items?.FirstOrDefault(d => d.Id == this.SpeedRating?.Id),
                        this.SpeedRatingText);

                    var result = await this.mvxNavigationService.Navigate<BaseSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);

                    this.SelectSpeedRatingValueBySpeedRatingId(result.SelectedItem?.Id);

                    break;
                }
            }
        }

        /// <summary>
        /// Resolves the chosen id against Sizes and updates the size, its display name and the
        /// pending record together. A null id, an id with no match or a match with Id 0 changes
        /// nothing.
        /// </summary>
        private void SelectSizeValueBySizeId(int? sizeId)
        {
            if (sizeId.HasValue)
            {
                var size = this.Sizes.FirstOrDefault(x => x.Id == sizeId);
                if (size != null && size.Id != 0)
                {
                    this.Size = size;
                    this.SelectedSizeName = size.Name;

                    if (this.NewTireProductPending != null)
                    {
                        this.NewTireProductPending.Size = size.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as the size lookup, applied to NewTireBrands: a null id, a missing match or
        /// Id 0 leaves the current brand untouched.
        /// </summary>
        private void SelectBrandValueByBrandId(int? brandId)
        {
            if (brandId.HasValue)
            {
                var newTireBrand = this.NewTireBrands.FirstOrDefault(x => x.Id == brandId);
                if (newTireBrand != null && newTireBrand.Id != 0)
                {
                    this.NewTireBrand = newTireBrand;
                    this.SelectedBrandName = newTireBrand.Name;

                    if (this.NewTireProductPending != null)
                    {
                        this.NewTireProductPending.Brand = newTireBrand.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern again for NewTirePatterns; only a found pattern with a non-zero Id updates
        /// the choice, the display name and the pending record.
        /// </summary>
        private void SelectPatternValueByPatternId(int? patternId)
        {
            if (patternId.HasValue)
            {
                var newTirePattern = this.NewTirePatterns.FirstOrDefault(x => x.Id == patternId);
                if (newTirePattern != null && newTirePattern.Id != 0)
                {
                    this.NewTirePattern = newTirePattern;
                    this.SelectedPatternName = newTirePattern.Name;

                    if (this.NewTireProductPending != null)
                    {
                        this.NewTireProductPending.Pattern = newTirePattern.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Turns a comma-joined id string into the category choice. For "1,5" it stores "1,5",
        /// parses [1, 5] and joins the DisplayText of the matching categories for the name. It sets
        /// visibility to true because 5 is in {5, 6, 7}. An empty or null string clears the ids and
        /// the name, so the required rule on the name then fails.
        /// </summary>
        private void SelectCategoriesValueByCategoriesId(string joinCategoriesId)
        {
            // The category ids, labelled "OTR", "ID" and "AG" in PopulateProductCategoriesByUser,
            // whose selection sets IsProductCategoryVisible.
            var categoryList = new List<int> { 5, 6, 7 };
            if (!string.IsNullOrEmpty(joinCategoriesId))
            {
                this.ProductCategory = joinCategoriesId;

                var productCategoryIdList = this.ProductCategory.Split(',').Select(int.Parse).ToList();
                // Names are taken in ProductCategories order, not in selection order, because the
                // filter runs over that list.
                this.SelectedProductCategoryName = string.Join(",", this.ProductCategories.Where(s => productCategoryIdList.Contains(s.Id.Value)).Select(y => y.DisplayText));

                if (this.NewTireProductPending != null)
                {
                    this.NewTireProductPending.ProductCategories = this.ProductCategory;
                }

                this.IsProductCategoryVisible = categoryList.Any(x => productCategoryIdList.Any(y => y == x));
            }
            else
            {
                ProductCategory = string.Empty;
                SelectedProductCategoryName = string.Empty;
            }
        }

        /// <summary>
        /// Stores the matched rating and writes its Id, cast to byte, into the pending record.
        /// DoSave later overwrites that field with (byte)StarRating.Value, so the saved number
        /// comes from Value. In the default unchecked context, a number above 255 wraps: 256
        /// becomes 0.
        /// </summary>
        private void SelectStarRatingValueByStarRatingId(int? starRatingId)
        {
            if (starRatingId.HasValue)
            {
                var starRating = this.StarRatings.FirstOrDefault(x => x.Id == starRatingId);
                if (starRating != null && starRating.Id != 0)
                {
                    this.StarRating = starRating;
                    if (this.NewTireProductPending != null)
                    {
                        this.NewTireProductPending.StarRating = (byte)starRating.Id;
                    }
                }
            }
        }

        /// <summary>
        /// A TRA code with a non-zero Id becomes the current choice, and its Id is written straight
        /// into the pending record's TRACodeId.
        /// </summary>
        private void SelectTraCodeValueByTraCodeId(int? traCodeId)
        {
            if (traCodeId.HasValue)
            {
                var traCode = this.TraCodes.FirstOrDefault(x => x.Id == traCodeId);
                if (traCode != null && traCode.Id != 0)
                {
                    this.TraCode = traCode;
                    if (this.NewTireProductPending != null)
                    {
                        this.NewTireProductPending.TRACodeId = traCode.Id;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other lookups, there is no Id != 0 check here, because Id 0 is a real entry,
        /// the first in PopulateSpeedRating. The pending record gets the id as text: picking the
        /// entry with Id 3 stores "3".
        /// </summary>
        private void SelectSpeedRatingValueBySpeedRatingId(int? speedRatingId)
        {
            if (speedRatingId.HasValue)
            {
                var speedRating = this.SpeedRatings.FirstOrDefault(x => x.Id == speedRatingId);
                if (speedRating != null)
                {
                    this.SpeedRating = speedRating;
                    if (this.NewTireProductPending != null)
                    {
                        this.NewTireProductPending.SpeedSymbol = speedRating.Id.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Called by MvvmCross before Initialize; it only keeps the parameter so that Initialize
        /// can act on it.
        /// </summary>
        public void Prepare(PageNavigationParameter parameter)
        {
            this.pageNavigationParameter = parameter;
        }

        /// <summary>
        /// The parameter-driven load runs only when Prepare supplied a non-null parameter;
        /// otherwise the page has no pending record or lists, and DoSave's null check on
        /// NewTireProductPending skips saving.
        /// </summary>
        public override async Task Initialize()
        {
            if (pageNavigationParameter != null)
            {
                await Initialize(pageNavigationParameter);
            }

            await base.Initialize();
        }

        /// <summary>
        /// Filled from navigation parameters in Initialize; the int fields stay 0 when their keys
        /// are absent.
        /// </summary>
        string NavigataionFor;
        string NavigataionFromFor;
        int _fleetId = 0;
        int _selectedFleet = 0;
        int _NewTireId = 0;
        int _CountryId = 0, _CountSurveyTBRId = 0, _CountSurveyPSRId = 0;
        public async Task Initialize(PageNavigationParameter navigationParameter)
        {
            var parameters = navigationParameter;


            // Only one context branch applies: FleetNewTireId wins over CountSurveyTBRId, which
            // wins over CountSurveyPSRId. Each branch indexes its other keys directly, so a
            // missing NavigateFor, FleetId or CountryId throws KeyNotFoundException.
            // Convert.ToInt32 throws FormatException on non-numeric text and returns 0 for null.
            if (parameters.Parameters.ContainsKey("NavigateFromFor"))
            {
                NavigataionFromFor = parameters.Parameters["NavigateFromFor"];
            }
            if (parameters.Parameters.ContainsKey("FleetNewTireId"))
            {
                NavigataionFor = parameters.Parameters["NavigateFor"];
                _fleetId = Convert.ToInt32(parameters.Parameters["FleetId"]);
                _selectedFleet = _fleetId;
                _NewTireId = Convert.ToInt32(parameters.Parameters["FleetNewTireId"]);
            }
            else if (parameters.Parameters.ContainsKey("CountSurveyTBRId"))
            {
                NavigataionFor = parameters.Parameters["NavigateFor"];
                _CountryId = Convert.ToInt32(parameters.Parameters["CountryId"]);
                _CountSurveyTBRId = Convert.ToInt32(parameters.Parameters["CountSurveyTBRId"]);
            }
            else if (parameters.Parameters.ContainsKey("CountSurveyPSRId"))
            {
                NavigataionFor = parameters.Parameters["NavigateFor"];
                _CountryId = Convert.ToInt32(parameters.Parameters["CountryId"]);
                _CountSurveyPSRId = Convert.ToInt32(parameters.Parameters["CountSurveyPSRId"]);
            }

            // The pending record is created before any list is loaded, so the Select* and
            // On*Selected methods can write into it as soon as the user starts picking.
            var newTireProductPendingId = await this.fleetService.GetNextNewTireProductPendingIdAsync();
            this.NewTireProductPending = new NewTireProductpending(newTireProductPendingId);

            await this.PopulateProductCategoriesByUser();

            // These loads are awaited one after another, so a failure in one stops the ones after
            // it and OnLoaded is never raised.
            this.Sizes = await this.masterService.GetSizesForNewTireProductsAsync();
            this.StarRatings = await this.masterService.GetNewTireProductStarRatingWithResourceKeyAsync();
            this.TraCodes = await this.masterService.GetAllTraCodeAsync();

            this.PopulateSpeedRating();

            // Rules are added after the lists are in place, and each Initialize call adds them
            // again.
            this.ConfigureValidationRules();

            this.OnLoaded?.Invoke(null, null);
        }

        private bool CanExecute()
        {
            return !IsLoading;
        }

        /// <summary>
        /// Marks loading, and for a non-empty name clears the brand and pattern choices and lists,
        /// since they depend on size. It then finds the first size with that name and loads its
        /// brands. An unknown name or Id 0 sets Size to null and leaves the brand list null, so the
        /// brand picker opens empty.
        /// </summary>
        public async Task OnSizeSelected(string sizeName)
        {
            IsLoading = true;
            if (!string.IsNullOrEmpty(sizeName))
            {
                this.NewTireBrand = null;
                this.NewTirePattern = null;
                this.SelectedBrandName = string.Empty;
                this.SelectedPatternName = string.Empty;
                this.NewTireBrands = null;
                this.NewTirePatterns = null;

                // Matches by name rather than id, so if two sizes share a name the first one in
                // Sizes is used.
                var size = this.Sizes?.FirstOrDefault(x => x.Name == sizeName);
                if (size != null && size.Id != 0)
                {
                    this.Size = size;
                    this.NewTireBrands = await this.masterService.GetNewTireBrandsBySizeAsync(Size.Id);

                    if (this.NewTireProductPending != null)
                    {
                        this.NewTireProductPending.Size = sizeName;
                    }
                }
                else
                {
                    this.Size = null;
                }
            }
            IsLoading = false;
        }

        /// <summary>
        /// Clears the pattern choice and list, resolves the brand by name within the current brand
        /// list and loads patterns for the size and brand pair. Patterns load only when a size is
        /// set, and an empty name leaves everything as it was.
        /// </summary>
        public async Task OnBrandSelected(string brandName)
        {
            IsLoading = true;
            if (!string.IsNullOrEmpty(brandName))
            {
                this.NewTirePattern = null;
                this.SelectedPatternName = string.Empty;
                this.NewTirePatterns = null;

                var newTireBrand = this.NewTireBrands?.FirstOrDefault(x => x.Name == brandName);
                if (newTireBrand != null && newTireBrand.Id != 0)
                {
                    this.NewTireBrand = newTireBrand;
                    if (this.Size != null && this.NewTireBrands != null)
                    {
                        // Reads NewTireBrand, just assigned above, so the pattern query uses the
                        // matched brand's Id together with the current size's Id.
                        this.NewTirePatterns = await this.masterService.GetNewTirePatternsByIdsAsync(Size.Id, NewTireBrand.Id);
                    }

                    if (this.NewTireProductPending != null)
                    {
                        this.NewTireProductPending.Brand = brandName;
                    }
                }
                else
                {
                    this.NewTireBrand = null;
                }
            }
            IsLoading = false;
        }

        /// <summary>
        /// Resolves the pattern by name within the list loaded for the current size and brand; a
        /// name missing from that list sets NewTirePattern to null, while the pending record keeps
        /// its earlier pattern text.
        /// </summary>
        public void OnPatternSelected(string patternName)
        {
            IsLoading = true;

            if (!string.IsNullOrEmpty(patternName))
            {
                var newTirePattern = this.NewTirePatterns?.FirstOrDefault(x => x.Name == patternName);
                if (newTirePattern != null && newTirePattern.Id != 0)
                {
                    this.NewTirePattern = newTirePattern;
                    if (this.NewTireProductPending != null)
                    {
                        this.NewTireProductPending.Pattern = patternName;
                    }
                }
                else
                {
                    this.NewTirePattern = null;
                }
            }
            IsLoading = false;
        }

        /// <summary>
        /// Builds the category choices from the user's profile. SizeCategory values are converted
        /// to int and sorted, and each known id becomes a labelled Selectable. Profile values 5 and
        /// 1 give two entries, labelled with "TB" and then "OTR". Ids outside the switch, such as
        /// 3, are skipped, a repeated id gives a repeated entry, and a null or empty profile gives
        /// an empty list.
        /// </summary>
        private async Task PopulateProductCategoriesByUser()
        {
            var user = await this.accountService.GetUserAsync();
            var categories = await this.accountService.GetUserProfileSizeCategoryModels(user);
            // OrderBy is deferred, so the sort runs again for Any and for the foreach; the
            // converted ids are fixed by ToList before it.
            var orderByCategories = categories?.Select(x => Convert.ToInt32(x.SizeCategory)).ToList().OrderBy(y => y);

            var productCategories = new List<Selectable>();

            if (orderByCategories != null && orderByCategories.Any())
            {
                foreach (var category in orderByCategories)
                {
                    switch (category)
                    {
                        case 1:
                        {
                            productCategories.Add(new Selectable { Id = 1, DisplayText = this.ResourceLoader.GetString("TB") });
                            break;
                        }
                        case 2:
                        {
                            productCategories.Add(new Selectable { Id = 2, DisplayText = this.ResourceLoader.GetString("PS") });
                            break;
                        }
                        case 4:
                        {
                            productCategories.Add(new Selectable { Id = 4, DisplayText = this.ResourceLoader.GetString("LT") });
                            break;
                        }
                        case 5:
                        {
                            productCategories.Add(new Selectable { Id = 5, DisplayText = this.ResourceLoader.GetString("OTR") });
                            break;
                        }
                        case 6:
                        {
                            productCategories.Add(new Selectable { Id = 6, DisplayText = this.ResourceLoader.GetString("ID") });
                            break;
                        }
                        case 7:
                        {
                            productCategories.Add(new Selectable { Id = 7, DisplayText = this.ResourceLoader.GetString("AG") });
                            break;
                        }
                        case 8:
                        {
                            productCategories.Add(new Selectable { Id = 8, DisplayText = this.ResourceLoader.GetString("AC") });
                            break;
                        }
                    }
                }
            }

            // Assigned even when empty, so the multi-selection page always gets a list and an
            // unmatched profile leaves no category to choose.
            this.ProductCategories = productCategories;
        }

        /// <summary>
        /// A fixed list of thirteen entries with Ids 0 to 12, each labelled through a resource key;
        /// DoSave and SelectSpeedRatingValueBySpeedRatingId store the Id as text, not the label.
        /// </summary>
        private void PopulateSpeedRating()
        {
            this.SpeedRatings = new List<Selectable>
            {
                new Selectable { Id = 0, DisplayText = this.ResourceLoader.GetString("E") },
                new Selectable { Id = 1, DisplayText = this.ResourceLoader.GetString("F") },
                new Selectable { Id = 2, DisplayText = this.ResourceLoader.GetString("G") },
                new Selectable { Id = 3, DisplayText = this.ResourceLoader.GetString("J") },
                new Selectable { Id = 4, DisplayText = this.ResourceLoader.GetString("K") },
                new Selectable { Id = 5, DisplayText = this.ResourceLoader.GetString("L") },
                new Selectable { Id = 6, DisplayText = this.ResourceLoader.GetString("M") },
                new Selectable { Id = 7, DisplayText = this.ResourceLoader.GetString("N") },
                new Selectable { Id = 8, DisplayText = this.ResourceLoader.GetString("P") },
                new Selectable { Id = 9, DisplayText = this.ResourceLoader.GetString("Q") },
                new Selectable { Id = 10, DisplayText = this.ResourceLoader.GetString("R") },
                new Selectable { Id = 11, DisplayText = this.ResourceLoader.GetString("S") },
                new Selectable { Id = 12, DisplayText = this.ResourceLoader.GetString("T") },
            };
        }

        /// <summary>
        /// The four required rules check the display names, not the underlying objects, so a name
        /// without a matching object still passes. The range rule uses MinOTD, which is 0, and
        /// MaxOTD; if MaxOTD were 30, the message would end in ": 0 - 30". Any failure is tracked,
        /// then thrown again, which stops Initialize before OnLoaded.
        /// </summary>
        private void ConfigureValidationRules()
        {
            try
            {
                var requiredMessage = ResourceLoader.GetString("Message_FS_Required");
                var rangeMessage = $"{ResourceLoader.GetString("MustBeBetween")}: {MinOTD} - {MaxOTD}";

                this.Validator.AddRequiredRule(() => SelectedProductCategoryName, requiredMessage);
                this.Validator.AddRequiredRule(() => SelectedSizeName, requiredMessage);
                this.Validator.AddRequiredRule(() => SelectedBrandName, requiredMessage);
                this.Validator.AddRequiredRule(() => SelectedPatternName, requiredMessage);

                this.Validator.AddRangeRule(() => NewTireOTD, MinOTD, MaxOTD, rangeMessage);
            }
            catch (Exception ex)
            {
                this.analyticsService.TrackError(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Copies the form into the pending record and saves it. The record is saved first because
        /// the photo upload needs its Id, and the Id goes into the session afterwards. On success
        /// it shows a message and closes the page; on failure it sets one flag and shows the
        /// matching dialog. As an async void command handler, its caller does not await it.
        /// </summary>
        private async void DoSave()
        {
            // Validation runs on every property at once, so fields the user never touched report
            // their required errors before HasErrors is read.
            this.ValidateAllProperties();

            if (!this.HasErrors && this.NewTireProductPending != null)
            {
                IsLoading = true;
                LoadingText = "Saving";
                var isDuplicate = false;
                var isUnauthorized = false;
                var isHttpAuthenticationRequried = false;
                var isHttpNotFound = false;
                var hasError = false;

                // The pending record takes the display names, so the saved text matches what the
                // user sees even if an On*Selected call stored a different name earlier.
                this.NewTireProductPending.Size = this.SelectedSizeName;
                this.NewTireProductPending.Brand = this.SelectedBrandName;
                this.NewTireProductPending.Pattern = this.SelectedPatternName;

                if (this.Size != null)
                {
                    this.NewTireProductPending.SizeId = this.Size.Id;
                }

                if (this.NewTireBrand != null)
                {
                    this.NewTireProductPending.BrandId = this.NewTireBrand.Id;
                }

                if (this.NewTirePattern != null)
                {
                    this.NewTireProductPending.PatternId = this.NewTirePattern.Id;
                }

                // Copied even when null or empty, which replaces anything the category picker
                // wrote earlier.
                this.NewTireProductPending.ProductCategories = this.ProductCategory;

                if (!string.IsNullOrWhiteSpace(this.PlyRating))
                {
                    // Leading and trailing spaces are removed before conversion, so " 12 " is
                    // stored as 12.
                    this.NewTireProductPending.PlyRating = Convert.ToInt32(this.PlyRating.ToString().Trim());
                }

                if (this.StarRating != null)
                {
                    this.NewTireProductPending.StarRating = (byte)this.StarRating.Value;
                }

                this.NewTireProductPending.RubberCompound = this.Compound;

                if (this.TraCode != null)
                {
                    this.NewTireProductPending.TRACodeId = this.TraCode.Id;
                }

                // TryParse leaves the pending value untouched when the text is not a valid int,
                // for example "abc" or a number beyond int range.
                if (!string.IsNullOrWhiteSpace(this.LoadIndexSingle) && int.TryParse(this.LoadIndexSingle.ToString().Trim(), out var loadIndexSingleValue))
                {
                    this.NewTireProductPending.LoadIndexSingle = loadIndexSingleValue;
                }

                if (!string.IsNullOrWhiteSpace(this.LoadIndexDual) && int.TryParse(this.LoadIndexDual.ToString().Trim(), out var loadIndexDualValue))
                {
                    this.NewTireProductPending.LoadIndexDual = loadIndexDualValue;
                }

                if (this.SpeedRating != null)
                {
                    this.NewTireProductPending.SpeedSymbol = this.SpeedRating.Id.ToString();
                }

                // OTD is stored as decimal from the parsed double, for example 12.5 becomes 12.5m;
                // a null OTD leaves the record's OTD unchanged.
                if (this.NewTireOTD.HasValue)
                {
                    this.NewTireProductPending.OTD = Convert.ToDecimal(this.NewTireOTD);
                }

                if (!string.IsNullOrWhiteSpace(this.Comment))
                {
                    this.NewTireProductPending.Comment = this.Comment.ToString().Trim();
                }

                try
                {
                    await fleetService.SaveNewTireProductPendingAsync(NewTireProductPending);

                    if (!String.IsNullOrEmpty(ImagePhotoPath))
                    {
                        // The upload runs only when a photo path is set, and only after the record
                        // exists, using the Id assigned in Initialize.
                        await fleetService.UploadNewTireProductPendingPhoto(ImagePhotoPath, NewTireProductPending.Id);
                    }
                    // The saved Id is stored in the session under "NewTireId", where other pages
                    // can read it after this one closes.
                    await sessionService.Set<int>("NewTireId", NewTireProductPending.Id);

                    var buttons = new Dictionary<DialogResponse, string> { { DialogResponse.Ok, ResourceLoader.GetString("OK") } };
                    // Loading is turned off before the success dialog is shown; the finally block
                    // below sets it false again.
                    IsLoading = false;
                    await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("RequestProductDetailMessage"), "", DialogButton.Ok, buttons);

                    // Runs after the user dismisses the success message, so the page closes only
                    // on success; every failure path leaves it open.
                    DoGoBack();

                }
                catch (DuplicateRecordException exDuplicateRecord)
                {
                    isDuplicate = true;
                    analyticsService.TrackError(exDuplicateRecord);
                }
                catch (UnauthorizedAccessException exAccess)
                {
                    isUnauthorized = true;
                    analyticsService.TrackError(exAccess);
                }
                catch (HttpRequestException exHttp)
                {
                    // The status is judged by the message text: "407" is taken as proxy
                    // authentication, "404" as not found, and an inner exception reading "Unable
                    // to connect to the remote server" is treated as not found too. Any other HTTP
                    // failure is only tracked, and no dialog follows.
                    if (exHttp.Message.Contains("407"))
                    {
                        isHttpAuthenticationRequried = true;
                    }
                    else if (exHttp.Message.Contains("404"))
                    {
                        isHttpNotFound = true;
                    }
                    else
                    {
                        if (exHttp.InnerException != null)
                        {
                            if (exHttp.InnerException.Message == "Unable to connect to the remote server")
                            {
                                isHttpNotFound = true;
                            }
                        }
                    }
                    analyticsService.TrackError(exHttp);
                }
                catch (Exception ex)
                {
                    // A generic exception whose message mentions the unreachable-server text is
                    // grouped with not found; anything else sets hasError for the generic dialog.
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
                    // Runs after success and after every caught failure, so the loading indicator
                    // is off before any error dialog is shown.
                    IsLoading = false;
                }

                // Only one dialog is shown, chosen in this order: duplicate, unauthorized, proxy,
                // not found, then the generic error; at most one flag is set, since a single catch
                // runs.
                if (isDuplicate)
                {
                    // The pending record's Id is passed as the second argument, next to the
                    // duplicate-record message.
                    await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("DuplicateRecordError"), NewTireProductPending.Id.ToString());
                }
                else if (isUnauthorized)
                {
                    await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("UnauthorizedAccess"), ResourceLoader.GetString("Warning"));
                    // Logs out before navigating to the login page, so the login page starts
                    // without the stale session.
                    await accountService.Logout();
                    await mvxNavigationService.Navigate<LoginPageViewModel>();
                }
                else if (isHttpAuthenticationRequried)
                {
                    // This text and the not-found text below are fixed English strings; only the
                    // second argument comes from resources.
                    await UserDialogs.ShowMessageAsync("Proxy Authentication Required", this.ResourceLoader.GetString("Warning"));
                }
                else if (isHttpNotFound)
                {
                    await UserDialogs.ShowMessageAsync("Connection with the server could not be established", this.ResourceLoader.GetString("Warning"));
                }
                else if (hasError)
                {
                    await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("ErrorOccurred"), ResourceLoader.GetString("Warning"));
                }
            }
        }

        /// <summary>
        /// Closing this view model returns to the previous page; GoBackCommand uses it, and so does
        /// DoSave after a successful save.
        /// </summary>
        private void DoGoBack()
        {
            this.mvxNavigationService.Close(this);
        }

        /// <summary>
        /// A non-blank path is kept and sets IsPhotoAvailable to true; null, empty or whitespace
        /// clears the path to null and sets the flag to false, which DoSave then reads as no photo
        /// to upload.
        /// </summary>
        private void ShowHideButton(string imagePath)
        {
            if (!string.IsNullOrWhiteSpace(imagePath))
            {
                this.ImagePhotoPath = imagePath;
                IsPhotoAvailable = true;
            }
            else
            {
                ImagePhotoPath = null;
                IsPhotoAvailable = false;
            }
        }

        /// <summary>
        /// Re-applies the current ImagePhotoPath through ShowHideButton, so IsPhotoAvailable ends
        /// up matching whether a path is set.
        /// </summary>
        private async void TakePhoto()
        {
            ShowHideButton(ImagePhotoPath);
        }
        private async void TakePhotoFromLocal()
        {
            ShowHideButton(ImagePhotoPath);

        }

        /// <summary>
        /// Clears the photo by passing an empty path through ShowHideButton, which sets
        /// ImagePhotoPath to null, so DoSave then skips the upload.
        /// </summary>
        private void RemovePhoto()
        {
            strImageNewPath = "";
            ShowHideButton(strImageNewPath);
        }
    }
}
