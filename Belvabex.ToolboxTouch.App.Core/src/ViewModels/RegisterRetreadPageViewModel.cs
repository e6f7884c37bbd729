/*
 * Drives a page where a fleet's retread tire is registered or edited. The user picks a size, then
 * a brand offered for that size, then a pattern for that size and brand, and the pattern choice
 * looks up the matching retread Product. Initialize(string) reads a comma-separated parameter and
 * either loads a stored fleet retread with its product and picker lists, or starts a new record
 * for a fleet; it also sets the currency format. Selections arrive through the bound
 * Selected*IndexChange actions or, on Windows and Android, through OnSelectedMessage, and each
 * level clears the levels below it. SaveNewTire copies the page values into FleetRetread, saves it
 * and closes or navigates, while DoGoBack asks before discarding changes; IsFirstLoad stops the
 * index-change handlers while Initialize fills the fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Belvabex.Common.App.Core.Messages;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.Common.App.Core.Utilities;
using System.Net.Http;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// MvvmCross view model that takes RegisterRetreadPageArgs through Prepare and, on the updated
    /// navigation path, hands the saved FleetRetread back as its result when it closes.
    /// </summary>
    public class RegisterRetreadPageViewModel : RegisterTireProductAbstractViewModel,
        IMvxViewModel<RegisterRetreadPageArgs, FleetRetread>,
        IMvxViewModelResult<FleetRetread>
    {
        /// <summary>
        /// Holds the arguments from Prepare until Initialize reads them; when the page is opened
        /// without them it stays null and the string overload of Initialize is not called from
        /// there.
        /// </summary>
        private RegisterRetreadPageArgs registerRetreadPageArgs;

        /// <summary>
        /// The fleet retread property
        /// </summary>
        private FleetRetread _fleetRetread;

        /// <summary>
        /// The new Product property
        /// </summary>
        private Product _product;

        /// <summary>
        /// The brand property
        /// </summary>
        private List<RetreadBrand> _brand;

        /// <summary>
        /// The pattern property
        /// </summary>
        private IReadOnlyCollection<RetreadPattern> _pattern;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegisterRetreadPageViewModel" /> class.
        /// </summary>
        /// <param name="sessionStateService">The session state service.</param>
        /// <param name="resourceLoader">The resource loader.</param>
        /// <param name="fleetService">The fleet service.</param>
        /// <param name="accountService">The account service.</param>
        /// <param name="masterService">The master service.</param>
        /// <param name="messenger">The messenger.</param>
        public RegisterRetreadPageViewModel(ISessionService sessionStateService,
            IResourceLoader resourceLoader,
            IFleetService fleetService,
            IAccountService accountService,
            IMasterService masterService,
            IMvxMessenger messenger,
            IAnalyticsService analyticsService,
            IMvxNavigationService navigationService) : base(sessionStateService, resourceLoader, fleetService, accountService, masterService, messenger, analyticsService, navigationService)
        {
            // The three picker actions go to the index-change handlers, which only act when they
            // are passed a non-null item and IsFirstLoad is false.
            this.SizeSelectedAction = new Action<object>(this.SizeSelectedIndexChange);
            this.BrandSelectedAction = new Action<object>(this.BrandSelectedIndexChange);
            this.PatternSelectedAction = new Action<object>(this.PatternSelectedIndexChange);
            this.SaveNewTireCommand = new MvxCommand(this.SaveNewTire);
            this.RequestProductRetreadButtonClickCommand = new MvxAsyncCommand(this.DoRequestProductRetreadButtonClickCommand);
            this.GoBackCommand = new MvxAsyncCommand(this.DoGoBack);
            // Starts with an empty record so FleetRetread is not null before Initialize replaces
            // it.
            this.FleetRetread = new FleetRetread();

            // only on windows and android
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Windows || ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
            {
                // Windows and Android receive search-option selections through the messenger, so
                // they subscribe here.
                SubscribeSearchOptionSelectedMessage();
            }
        }

        /// <summary>
        /// Gets or sets the add product command.
        /// </summary>
        /// <value>
        /// The add product command.
        /// </value>
        public IMvxAsyncCommand RequestProductRetreadButtonClickCommand { get; set; }

        /// <summary>
        /// Called on selected message.
        /// </summary>
        /// <param name="selectedMessage">The selected message.</param>
        public override async void OnSelectedMessage(SearchOptionSelectedMessage selectedMessage)
        {
            // Only messages whose helper has a key are handled. The key is matched after
            // upper-casing, the same keys SourceList writes, and each item is found by name in the
            // current list, so a name not in the list changes nothing.
            if (selectedMessage.Helper != null && selectedMessage.Helper.Key != null)
            {
                switch (selectedMessage.Helper.Key.ToUpper())
                {
                    case "SIZE":
                        // With duplicate names, only the first matching size is used.
                        var size = Size.Where(a => a.Name == selectedMessage.Helper.Value).FirstOrDefault();

                        if (size != null)
                        {
                            SelectedSizeId = size.Id;
                            SelectedSizeName = size.Name;
                            // Clearing the lower-level names makes the brand and pattern required
                            // rules fail until the user picks them again.
                            SelectedBrandName = string.Empty;
                            SelectedPatternName = string.Empty;
                            // Later index-change handlers only run once this flag is false.
                            IsFirstLoad = false;

                            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Windows)
                            {
                                // Triggers the Binding + Delays for 300 milliseconds the execution of other logic
                                await Task.Delay(300);
                            }

                            // SizeSelected resets the product's brand and pattern ids and reloads
                            // Brand for the size, or swaps in the category lists when the size is
                            // the category size.
                            await this.SizeSelected(size.Id);
                        }

                        break;
                    case "BRAND":
                        // Brand here is the list that the last size selection loaded.
                        var brand = Brand.Where(a => a.Name == selectedMessage.Helper.Value).FirstOrDefault();

                        if (brand != null)
                        {
                            SelectedBrandId = brand.Id;
                            SelectedBrandName = brand.Name;
                            SelectedPatternName = string.Empty;
                            IsFirstLoad = false;

                            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Windows)
                            {
                                // Triggers the Binding + Delays for 300 milliseconds the execution of other logic
                                await Task.Delay(300);
                            }

                            // BrandSelected loads the patterns for the selected size and this
                            // brand, or uses the category patterns for a category brand.
                            await this.BrandSelected(brand.Id);
                        }

                        break;
                    case "PATTERN":
                        // Pattern here is the list that the last brand selection loaded.
                        var pattern = Pattern.Where(a => a.Name == selectedMessage.Helper.Value).FirstOrDefault();

                        if (pattern != null)
                        {
                            SelectedPatternId = pattern.Id;
                            // The pattern id is written to the current Product, if any, before
                            // PatternSelectedIndexChange replaces Product with the one looked up
                            // by size, brand and pattern. If that lookup returns null, Product
                            // becomes null and saving is skipped.
                            if (Product != null)
                            {
                                Product.PatternId = pattern.Id;
                            }
                            SelectedPatternName = pattern.Name;

                            // IsFirstLoad is not reset in this branch; if it is still true,
                            // PatternSelectedIndexChange does nothing and Product keeps its old
                            // value.
                            this.PatternSelectedIndexChange(pattern);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Does the move next command.
        /// </summary>
        protected override void DoMoveNextCommand()
        {
            // A product is needed to move on; with none, for example after a pattern lookup that
            // found nothing, the command does nothing.
            if (Product == null)
            {
                return;
            }

            base.DoMoveNextCommand();
        }

        /// <summary>
        /// Navigates to the request retread product page.
        /// </summary>
        private async Task DoRequestProductRetreadButtonClickCommand()
        {
            // Puts the record id and fleet id into the session as strings before navigating.
            if (FleetRetread != null)
            {
                await sessionService.Set<string>("FleetRetreadId", FleetRetread.Id.ToString());
                await sessionService.Set<string>("FleetId", Fleet.Id.ToString());
            }

            await navigationService.Navigate<RequestRetreadPageViewModel, PageNavigationParameter>(this.GetRequestProductPageParameters(), null);
        }

        /// <summary>
        /// Gets the request product page parameters.
        /// </summary>
        /// <returns></returns>
        private PageNavigationParameter GetRequestProductPageParameters()
        {
            PageNavigationParameter pageNavigationParameter = new PageNavigationParameter();
            pageNavigationParameter.From = NavigationPageName.RegisterRetread;
            pageNavigationParameter.To = NavigationPageName.RequestRetread;
            // The fleet id is taken from SelectedFleet, not from Fleet.
            pageNavigationParameter.Parameters.Add("FleetId", this.SelectedFleet.ToString());

            if (this._fleetRetread != null)
            {
                pageNavigationParameter.Parameters.Add("FleetRetreadId", this._fleetRetread.Id.ToString());
            }
            
            // NavigateFromFor passes on whatever NavigateFrom holds, which can be null.
            pageNavigationParameter.Parameters.Add("NavigateFor", "NAVIGATE_TO_REQUEST_PRODUCT_FROM_REGISTER_RETREAD");
            pageNavigationParameter.Parameters.Add("NavigateFromFor", NavigateFrom);

            return pageNavigationParameter;
        }

        /// <summary>
        /// Check modified records
        /// </summary>
        /// <param name="newTire">new fleet retread record</param>
        /// <returns></returns>
        private async Task<bool> IsModifiedRecords(FleetRetread newTire)
        {
            // Decides whether leaving would lose edits. It compares the page against the stored
            // record, or checks whether a new record has been filled in, and returns false for
            // null input.
            bool isModified = false;
            if (newTire != null)
            {
                // Both the stored record and its stored product are needed before field-by-field
                // comparison can run.
                var existingNewTire = await this.fleetService.GetFleetRetreadByIdAsync(newTire.Id);
                var existingProduct = await this.fleetService.GetRetreadProductByFleetRetreadIdAsync(newTire.Id);

                if (existingProduct != null && existingNewTire != null)
                {
                    // Ids are turned into names so that the comparison uses the same names the
                    // page shows; a lookup that returns null counts as unchanged.
                    var size = await masterService.GetSizeAsync(existingProduct.SizeId);
                    var brand = await masterService.GetRetreadBrandAsync(existingProduct.BrandId);
                    var pattern = await masterService.GetRetreadPatternAsync(existingProduct.PatternId);

                    if (existingNewTire != null)
                    {
                        // The nullable casts let a stored whole-number life compare with the
                        // page's double? value: stored 120 against page 120.0 is equal, while
                        // stored null against page 120.0 is a change. Fitment flags, retreader and
                        // price are compared against the passed record, not against page
                        // properties.
                        if ((size == null || size.Name == SelectedSizeName) &&
                            (brand == null || brand.Name == SelectedBrandName) &&
                            (pattern == null || pattern.Name == SelectedPatternName) &&
                            (double?)existingNewTire.SteerRemovalLife == this.SteerRemovalLife &&
                            (double?)existingNewTire.DriveRemovalLife == this.DriveRemovalLife &&
                            (double?)existingNewTire.FreeRollingRemovalLife == this.FreeRollingRemovalLife &&
                            (double?)existingNewTire.DriveRemovalLife == this.DriveRemovalLife &&
                            (double?)existingNewTire.TrailerRemovalLife == this.TrailerRemovalLife &&
                            existingNewTire.FitmentFront == newTire.FitmentFront &&
                            existingNewTire.FitmentDrive == newTire.FitmentDrive &&
                            existingNewTire.FitmentTrailer == newTire.FitmentTrailer &&
                            existingNewTire.FitmentFreeRolling == newTire.FitmentFreeRolling &&
                            existingNewTire.Retreader == newTire.Retreader &&
                            existingNewTire.Price == newTire.Price
                            )
                        {
                            isModified = false;
                        }
                        else
                        {
                            isModified = true;
                        }
                    }
                }
                else
                {
                    // With nothing stored yet, only a record with id -1 is checked, and it counts
                    // as modified if any name, removal life, price, retreader, yearly purchase or
                    // fitment flag is set; any other unsaved id returns false.
                    if (newTire.Id == -1)
                    {
                        if (!(string.IsNullOrEmpty(SelectedSizeName) &&
                            string.IsNullOrEmpty(SelectedBrandName) &&
                            string.IsNullOrEmpty(SelectedPatternName) &&
                            (double?)SteerRemovalLife == null &&
                            (double?)DriveRemovalLife == null &&
                            (double?)FreeRollingRemovalLife == null &&
                            (double?)DriveRemovalLife == null &&
                            (double?)TrailerRemovalLife == null &&
                            newTire.Price == null &&
                            newTire.Retreader == null &&
                            newTire.YearlyPurchase == null &&
                            !newTire.FitmentFront &&
                            !newTire.FitmentDrive &&
                            !newTire.FitmentTrailer &&
                            !newTire.FitmentFreeRolling
                            ))
                        {
                            isModified = true;
                        }
                    }
                }
            }
            
            return isModified;
        }

        /// <summary>
        /// Does the go back.
        /// </summary>
        private async Task DoGoBack()
        {
            #region confirm dialog
            // Asks for confirmation only when IsModifiedRecords reports a change; otherwise the
            // page closes at once.
            if (await IsModifiedRecords(this.FleetRetread))
            {
                Dictionary<DialogResponse, string> actions = new Dictionary<DialogResponse, string>()
                {
                    { DialogResponse.Cancel, this.ResourceLoader.GetString("KeepEditing") },
                    { DialogResponse.Discard, this.ResourceLoader.GetString("Discard") },
                };
                // Keep-editing and discard are the two choices offered; any response other than
                // Discard leaves the page open.
                DialogResult discardResult = await UserDialogs.ShowMessageAsync(this.ResourceLoader.GetString("DiscardEditing"), "", DialogButton.DiscardCancel, actions);

                if (discardResult.Response == DialogResponse.Discard)
                {
                    // Prepare sets IsUsingUpdatedNavigation; the result overload closes with a
                    // null FleetRetread, so a caller waiting for a result gets null on back.
                    if (IsUsingUpdatedNavigation)
                    {
                        await this.navigationService.Close(this, null);
                    }
                    else
                    {
                        await navigationService.Close(this);
                    }
                }
            }
            #endregion
            else
            {
                if (IsUsingUpdatedNavigation)
                {
                    await this.navigationService.Close(this, null);
                }
                else
                {
                    await this.navigationService.Close(this);
                }
            }
        }

        /// <summary>
        /// Gets or sets the new fleet retread.
        /// </summary>
        /// <value>
        /// The new fleet retread.
        /// </value>
        public FleetRetread FleetRetread
        {
            get
            {
                return this._fleetRetread;
            }

            set
            {
                this._fleetRetread = value;
                this.RaisePropertyChanged(() => this.FleetRetread);
            }
        }

        /// <summary>
        /// Gets or sets the product.
        /// </summary>
        /// <value>
        /// The product.
        /// </value>
        public Product Product
        {
            get
            {
                return this._product;
            }

            set
            {
                this._product = value;
                this.RaisePropertyChanged(() => this.Product);
            }
        }

        /// <summary>
        /// Gets or sets the brand.
        /// </summary>
        /// <value>
        /// The brand.
        /// </value>
        public List<RetreadBrand> Brand
        {
            get
            {
                return this._brand;
            }

            set
            {
                // Entries named Unknown are dropped and the rest are copied into a new list, so
                // the field never holds the same list instance as the one assigned; null stays
                // null.
                this._brand = value?.ExceptName("Unknown").ToList();
                this.RaisePropertyChanged(() => this.Brand);
            }
        }

        /// <summary>
        /// Gets or sets the pattern.
        /// </summary>
        /// <value>
        /// The pattern.
        /// </value>
        public IReadOnlyCollection<RetreadPattern> Pattern
        {
            get
            {
                return this._pattern;
            }

            set
            {
                // Entries named ? are dropped; unlike Brand, the filtered sequence is stored as
                // returned, without copying it into a list.
                this._pattern = value?.ExceptName("?");
                this.RaisePropertyChanged(() => this.Pattern);
            }
        }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so the stored arguments are ready when
        /// Initialize runs.
        /// </summary>
        public void Prepare(RegisterRetreadPageArgs parameter)
        {
            this.registerRetreadPageArgs = parameter;
            // From here on, closing goes through the result-returning Close overload.
            this.IsUsingUpdatedNavigation = true;
        }

        public override Task Initialize()
        {
            if (this.registerRetreadPageArgs != null)
            {
                // The string overload is async void, so base.Initialize runs without waiting for
                // the loading to finish.
                this.Initialize(this.registerRetreadPageArgs.OldNavigationParameter);
            }

            return base.Initialize();
        }

        /// <summary>
        /// Sizes the selected index change.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public async void SizeSelectedIndexChange(object parameter)
        {
            // Handler for the size picker. It resets the product's brand and pattern, then reloads
            // the brand list for the chosen size.
            this.IsLoading = true;

            if (parameter != null && !this.IsFirstLoad)
            {
                // Reuses the current product when there is one, so its size id changes in place;
                // brand and pattern ids go back to 0 until they are chosen again.
                this.Product = this.Product ?? new Product();
                this.Product.BrandId = 0;
                this.Product.PatternId = 0;
                this.IsBrandVisible = true;
                this.IsPatternVisible = true;
                Size size = (Size)parameter;
                this.SelectedSizeId = size.Id;
                this.SelectedSizeName = size.Name;
                this.Product.SizeId = size.Id;
                this.SelectedBrandName = string.Empty;
                this.SelectedPatternName = string.Empty;

                // ProductCategorySize is the size Initialize adds when a stored product's size is
                // not among the retread sizes; for it, the one-item category lists are used
                // instead of a service lookup.
                if (size.Equals(this.ProductCategorySize))
                {
                    this.Pattern = this._categorypattern;
                    this.Brand = this._categorybrand;
                }
                else
                {
                    // Patterns depend on the brand, so the list stays empty until a brand is
                    // chosen.
                    this.Pattern = null;
                    this.Brand = await this.masterService.GetRetreadBrandsBySizeAsync(size.Id, this.CurrentUser.UserId);
                }
            }

            // Loading is cleared even when the call was ignored because of a null item or the
            // first load.
            this.IsLoading = false;
        }

        /// <summary>
        /// sizes the selected.
        /// </summary>
        /// <param name="sizeId">The size id.</param>
        public async Task SizeSelected(int sizeId)
        {
            // Does the same work as SizeSelectedIndexChange, but it finds the size by id and does
            // not check IsFirstLoad; OnSelectedMessage uses it.
            this.IsLoading = true;

            this.Product = this.Product ?? new Product();
            this.Product.BrandId = 0;
            this.Product.PatternId = 0;
            this.IsBrandVisible = true;
            this.IsPatternVisible = true;
            this.Product.SizeId = sizeId;

            this.SelectedBrandName = string.Empty;
            this.SelectedPatternName = string.Empty;

            // The id must be in Size for the category comparison below to work.
            Size size = this.Size.Where(x => x.Id == sizeId).FirstOrDefault();

            if (size.Equals(this.ProductCategorySize))
            {
                this.Pattern = this._categorypattern;
                this.Brand = this._categorybrand;
            }
            else
            {
                this.Pattern = null;
                this.Brand = await this.masterService.GetRetreadBrandsBySizeAsync(size.Id, this.CurrentUser.UserId);
            }

            this.IsLoading = false;
        }
        /// <summary>
        /// Brands the selected index change.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public async void BrandSelectedIndexChange(object parameter)
        {
            // Handler for the brand picker. It resets the product's pattern and loads the patterns
            // for the selected size and this brand.
            this.IsLoading = true;

            if (parameter != null && !this.IsFirstLoad)
            {
                this.Product = this.Product ?? new Product();
                this.Product.PatternId = 0;
                RetreadBrand brand = (RetreadBrand)parameter;

                this.SelectedBrandId = brand.Id;
                this.SelectedBrandCode = brand.Code;
                this.SelectedBrandName = brand.Name;
                this.Product.BrandId = brand.Id;

                this.SelectedPatternName = string.Empty;

                // Brands from the category list, which Initialize fills only for a stored product
                // with an unlisted size, keep the matching category pattern instead of a lookup.
                if (this._categorybrand.Contains(brand))
                {
                    this.Pattern = this._categorypattern;
                }
                else
                {
                    // SelectedSizeId must already hold the chosen size, because the patterns
                    // depend on both size and brand.
                    this.Pattern = await this.masterService.GetRetreadPatternsByIdsAsync(this.SelectedSizeId, brand.Id, this.CurrentUser.UserId);
                }
            }

            this.IsLoading = false;
        }
        /// <summary>
        /// brands the selected.
        /// </summary>
        /// <param name="brandId">The brand id.</param>
        public async Task BrandSelected(int brandId)
        {
            // Same work as BrandSelectedIndexChange, found by id and without the IsFirstLoad
            // check; unlike that handler, it does not set SelectedBrandId or SelectedBrandCode.
            this.IsLoading = true;

            this.Product = this.Product ?? new Product();
            this.Product.PatternId = 0;
            this.Product.BrandId = brandId;

            this.SelectedPatternName = string.Empty;
            // The id is looked up in the brand list that the size choice loaded.
            RetreadBrand brand = this.Brand.Where(x => x.Id == brandId).FirstOrDefault();

            if (this._categorybrand.Contains(brand))
            {
                this.Pattern = this._categorypattern;
            }
            else
            {
                this.Pattern = await this.masterService.GetRetreadPatternsByIdsAsync(this.SelectedSizeId, brand.Id, this.CurrentUser.UserId);
            }

            this.IsLoading = false;

        }
        /// <summary>
        /// Patterns the selected index change.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public async void PatternSelectedIndexChange(object parameter)
        {
            // Unlike the other handlers, this one leaves IsLoading as it is.
            if (parameter != null && !this.IsFirstLoad)
            {
                RetreadPattern pattern = (RetreadPattern)parameter;
                this.SelectedPatternId = pattern.Id;
                this.SelectedPatternName = pattern.Name;
                // Replaces Product with the one for the selected size, brand and pattern triple,
                // so the size and brand ids must be set before this runs; a failed lookup leaves
                // Product null, and saving is then skipped.
                this.Product = await this.masterService.GetRetreadProductByIdsAsync(this.SelectedSizeId, this.SelectedBrandId, this.SelectedPatternId);
            }
        }

        /// <summary>
        /// Sources the list.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        public override List<SearchViewHelper> SourceList(string source)
        {
            // Builds the entries for the search picker named by source; each entry carries the key
            // that OnSelectedMessage later matches.
            List<SearchViewHelper> data = new List<SearchViewHelper>();

            // Source names are matched case-insensitively; a source that is not known returns an
            // empty list.
            switch (source.ToUpper())
            {
                case "SIZE":
                    // A null or empty list gives no entries rather than an error.
                    if (this.Size?.Any() == true)
                    {
                        data.AddRange(Size.Select(size => new SearchViewHelper { Id = size.Id, Value = size.Name, Key = "SIZE" }));
                    }
                    break;
                case "BRAND":
                    if (this.Brand?.Any() == true)
                    {
                        data.AddRange(Brand.Select(brand => new SearchViewHelper { Id = brand.Id, Value = brand.Name, Key = "BRAND" }));
                    }

                    break;
                case "PATTERN":
                    if (this.Pattern?.Any() == true)
                    {
                        data.AddRange(Pattern.Select(pattern => new SearchViewHelper { Id = pattern.Id, Value = pattern.Name, Key = "PATTERN" }));
                    }
                    break;
                case "RETREADER":
                    // The retreader picker has two fixed entries, both with id -1, so they are
                    // told apart only by value.
                    data.Add(new SearchViewHelper { Id = -1, Value = "OriginalEquipment", Key = "RETREADER" });
                    data.Add(new SearchViewHelper { Id = -1, Value = "Replacement", Key = "RETREADER" });
                    break;
            }

            return data;
        }


        #region - Category Properties
        /// <summary>
        /// Category lists hold the pattern and brand of a stored product whose size is not among
        /// the retread sizes; Initialize rebuilds them, and the selection handlers test membership
        /// against them.
        /// </summary>
        public List<RetreadPattern> _categorypattern { get; set; }
        public List<RetreadBrand> _categorybrand { get; set; }
        #endregion

        /// <summary>
        /// Loads the page from a parameter such as "FleetRetreadId,-3,NAVIGATE_TO_FLEET_AS_FLEET",
        /// which splits into key, id and an optional origin. FleetRetreadId loads or creates that
        /// record, FleetId starts a new record for that fleet, and any other key closes the page.
        /// </summary>
        public async void Initialize(string navigationParameter)
        {
            // The field is set directly, so no Product change notification is raised for this
            // reset.
            this._product = new Product();
            this.FleetRetread = new FleetRetread();
            this.SteerRemovalLife = null;
            this.DriveRemovalLife = null;
            this.TrailerRemovalLife = null;
            this.FreeRollingRemovalLife = null;
            this.SelectedPatternName = string.Empty;
            this.SelectedBrandName = string.Empty;
            this.SelectedSizeName = string.Empty;

            // These calls are awaited before anything else, and their return values are not used
            // in this method.
            this.CurrentUser = await this.accountService.GetUserAsync();
            await this.accountService.GetUserProfileSizeCategoryModels(this.CurrentUser);
            await this.masterService.GetAllSizeCatogoryAsync();
            await this.masterService.GetAllRetreadPatternCategoryAsync();

            this.IsLoading = true;

            // The required rules must exist before SaveNewTire calls ValidateAllProperties.
            this.ConfigureValidationRules();

            // Each call starts with empty category lists, so a record without a category size
            // leaves them empty.
            this._categorysize = new List<Size>();
            this._categorypattern = new List<RetreadPattern>();
            this._categorybrand = new List<RetreadBrand>();

            // With an empty or blank parameter nothing is loaded, but the loaded event still
            // fires.
            if (!string.IsNullOrWhiteSpace(navigationParameter?.ToString()))
            {
                // Only sizes that have retread products are offered.
                Size = await this.masterService.GetSizesForRetreadProductsAsync(this.CurrentUser.UserId);

                // For "FleetId,12" the result is ["FleetId", "12"], and NavigateFrom is then set
                // to null because there is no third part.
                var parameters = navigationParameter.ToString().Split(",".ToCharArray());

                if (parameters[0].Equals("FleetRetreadId"))
                {
                    //First load in Initialize must be set to true.
                    //This will stop all Initializers in Property Change from firing
                    this.IsFirstLoad = true;

                    // Convert.ToInt32 throws when the second part is missing or is not a number.
                    this.FleetRetread = await this.fleetService.GetFleetRetreadByIdAsync(Convert.ToInt32(parameters[1]));

                    // A negative id that is not stored yet becomes a new unsaved record with that
                    // id; id -1 is the case IsModifiedRecords checks for unsaved edits.
                    if (this.FleetRetread == null && Convert.ToInt32(parameters[1]) < 0)
                    {
                        this.FleetRetread = new FleetRetread(Convert.ToInt32(parameters[1]));
                        FleetRetread.IsActivePurchase = true;

                        // For this new record, the fleet comes from the session, where the
                        // request-product flow also writes it.
                        if (sessionService.ContainsKey<string>("FleetId"))
                        {
                            SelectedFleet = Convert.ToInt32(await sessionService.Get<string>("FleetId"));
                            this.Fleet = await this.fleetService.GetFleetByIdAsync(SelectedFleet);
                        }
                    }

                    if (this.FleetRetread != null)
                    {
                        var product = await this.masterService.GetRetreadProductByIdAsync(this.FleetRetread.RetreadProductId);

                        if (product != null)
                        {
                            // When the product's size is offered, the normal brand and pattern
                            // lists for it are loaded.
                            if (Size.Where(x => x.Id == product.SizeId).FirstOrDefault() != null)
                            {
                                Brand = await masterService.GetRetreadBrandsBySizeAsync(product.SizeId, this.CurrentUser.UserId);
                                Pattern = await masterService.GetRetreadPatternsByIdsAsync(product.SizeId, product.BrandId, this.CurrentUser.UserId);
                            }
                            else
                            {
                                // Otherwise Size becomes every offered size plus the product's own
                                // size, and brand and pattern each hold just the product's entry,
                                // so the stored selection can still be shown.
                                _categorysize.Clear();
                                _categorypattern.Clear();
                                _categorybrand.Clear();

                                foreach (Size size in Size)
                                {
                                    _categorysize.Add(size);
                                }

                                ProductCategorySize = await masterService.GetSizeAsync(product.SizeId);
                                _categorysize.Add(ProductCategorySize);
                                Size = _categorysize;

                                _categorypattern.Add(await masterService.GetRetreadPatternAsync(product.PatternId));
                                Pattern = _categorypattern;

                                _categorybrand.Add(await masterService.GetRetreadBrandAsync(product.BrandId));
                                Brand = _categorybrand;
                            }

                            // Ids are always set from the product; names are set only when the
                            // item is found in the loaded lists, otherwise they stay empty and
                            // validation fails.
                            this.SelectedSizeId = product.SizeId;
                            var sizeData = this.Size.FirstOrDefault(x => x.Id == product.SizeId);
                            if (sizeData != null)
                            {
                                this.SelectedSizeName = sizeData.Name;
                            }

                            this.SelectedBrandId = product.BrandId;

                            var brand = this.Brand.FirstOrDefault(x => x.Id == product.BrandId);
                            if (brand != null)
                            {
                                this.SelectedBrandCode = brand.Code;
                                this.SelectedBrandName = brand.Name;
                            }

                            this.SelectedPatternId = product.PatternId;

                            var patternData = this.Pattern.Where(x => x.Id == product.PatternId).FirstOrDefault();
                            if (patternData != null)
                            {
                                this.SelectedPatternName = patternData.Name;
                            }

                            // The record's own fleet takes over from any fleet read from the
                            // session above.
                            this.SelectedFleet = this.FleetRetread.FleetId;
                            this.Fleet = await this.fleetService.GetFleetByIdAsync(this.SelectedFleet);
                            this.Product = product;

                            this.IsBrandVisible = true;
                            this.IsPatternVisible = true;

                            // Fitment flags are copied to the page properties that SaveNewTire
                            // later writes back.
                            this.FitmentFront = this.FleetRetread.FitmentFront;
                            this.FitmentDrive = this.FleetRetread.FitmentDrive;
                            this.FitmentFreeRolling = this.FleetRetread.FitmentFreeRolling;
                            this.FitmentTrailer = this.FleetRetread.FitmentTrailer;

                            // Only stored removal lives are copied; missing ones stay null from
                            // the reset at the top.
                            if (this.FleetRetread.SteerRemovalLife != null)
                            {
                                this.SteerRemovalLife = this.FleetRetread.SteerRemovalLife != null ? (double)this.FleetRetread.SteerRemovalLife : new double?();
                            }

                            if (this.FleetRetread.DriveRemovalLife != null)
                            {
                                this.DriveRemovalLife = this.FleetRetread.DriveRemovalLife != null ? (double)this.FleetRetread.DriveRemovalLife : new double?();
                            }
                            if (this.FleetRetread.TrailerRemovalLife != null)
                            {
                                this.TrailerRemovalLife = this.FleetRetread.TrailerRemovalLife != null ? (double)this.FleetRetread.TrailerRemovalLife : new double?();
                            }
                            if (this.FleetRetread.FreeRollingRemovalLife != null)
                            {
                                this.FreeRollingRemovalLife = this.FleetRetread.FreeRollingRemovalLife != null ? (double)this.FleetRetread.FreeRollingRemovalLife : new double?();
                            }
                        }
                    }
                    //First load in Initialize must be reset to false
                    //to be able to execute all Initializers in Property Change
                    this.IsFirstLoad = false;
                }
                else if (parameters[0].Equals("FleetId"))
                {
                    //First load in Initialize must be reset to false
                    //to be able to execute all Initializers in Property Change
                    this.IsFirstLoad = false;

                    // A new record gets its id from GetNextNewFleetRetreadIdAsync and is marked as
                    // an active purchase.
                    this.SelectedFleet = Convert.ToInt32(parameters[1]);
                    this.Fleet = await this.fleetService.GetFleetByIdAsync(this.SelectedFleet);
                    var fleetId = await this.fleetService.GetNextNewFleetRetreadIdAsync();
                    FleetRetread = new FleetRetread(fleetId);
                    FleetRetread.IsActivePurchase = true;
                }
                else
                {
                    // Unknown keys close the page, but the steps below still run.
                    await navigationService.Close(this);
                }

                // The third part records the origin, which SaveNewTire uses to choose where to go
                // after saving.
                if (parameters.Length > 2 && parameters[2] != null)
                {
                    this.NavigateFrom = parameters[2];
                }
                else
                {
                    this.NavigateFrom = null;
                }

                // Currency comes from the record's fleet first and falls back to the fleet loaded
                // into Fleet.
                if (this.FleetRetread != null)
                {
                    // Currency
                    Currency fleetRetreadCurrency = await this.fleetService.GetCurrencyByFleetIdAsync(this.FleetRetread.FleetId);

                    if (fleetRetreadCurrency != null && !string.IsNullOrWhiteSpace(fleetRetreadCurrency.Code))
                    {
                        // Builds a composite format with the currency code appended: for code EUR
                        // it becomes "{0,0:N0} EUR", so 12345 formats as "12,345 EUR" under an
                        // English culture.
                        this.CurrencyValueFormat = string.Format("{0} {1}", "{0,0:N0}", fleetRetreadCurrency.Code);
                        this.CurrencyValue = fleetRetreadCurrency.Code;
                    }
                    else
                    {
                        var fleetCurrency = await this.fleetService.GetCurrencyByFleetIdAsync(this.Fleet.Id);
                        if (fleetCurrency != null && !string.IsNullOrWhiteSpace(fleetCurrency.Code))
                        {
                            this.CurrencyValueFormat = string.Format("{0} {1}", "{0,0:N0}", fleetCurrency.Code);
                            this.CurrencyValue = fleetCurrency.Code;
                        }
                    }
                }
            }

            // Fires after all fields are set, including on the empty-parameter and closed paths.
            this.TriggerOnLoadedEvent();

            this.IsLoading = false;
        }

        /// <summary>
        /// Saves the new tire.
        /// </summary>
        private async void SaveNewTire()
        {
            // Validation runs the required rules on the size, brand and pattern names set up in
            // ConfigureValidationRules.
            this.ValidateAllProperties();

            // Nothing happens without a record and a product, for example after a pattern lookup
            // that returned null.
            if (!this.HasErrors && this.FleetRetread != null && this.Product != null)
            {
                this.IsLoading = true;
                this.LoadingText = "Saving";

                // These flags carry the caught error past the try block so that a dialog can be
                // awaited after it.
                bool isDuplicate = false;
                bool isUnauthorized = false;
                bool isHttpAuthenticationRequried = false;
                bool isHttpNotFound = false;
                bool hasError = false;

                try
                {
                    // ProductName joins size name, brand code and pattern name with spaces, for
                    // example "A B C"; a missing part becomes empty, so a missing pattern gives "A
                    // B " with a trailing space.
                    var size = await this.masterService.GetSizeAsync(this.Product.SizeId);
                    string sizeName = size?.Name;

                    var brand = await this.masterService.GetRetreadBrandAsync(this.Product.BrandId);
                    string brandCode = brand?.Code;
                    string patternName = (await this.masterService.GetRetreadPatternAsync(this.Product.PatternId))?.Name;

                    this.ProductName = sizeName + " " + brandCode + " " + patternName;

                    // The fleet, product and fitment values on the page overwrite the record's
                    // fields before it is saved.
                    this.FleetRetread.FleetId = this.SelectedFleet;
                    this.FleetRetread.ProductName = this.ProductName;
                    this.FleetRetread.RetreadProductId = this.Product.Id;
                    this.FleetRetread.FitmentFront = this.FitmentFront;
                    this.FleetRetread.FitmentDrive = this.FitmentDrive;
                    this.FleetRetread.FitmentFreeRolling = this.FitmentFreeRolling;
                    this.FleetRetread.FitmentTrailer = this.FitmentTrailer;

                    if (this.SteerRemovalLife != null)
                    {
                        // Convert.ToInt32 rounds halves to even, so 120.5 is saved as 120 and
                        // 121.5 as 122.
                        this.FleetRetread.SteerRemovalLife = Convert.ToInt32(this.SteerRemovalLife.Value);
                    }
                    else
                    {
                        this.FleetRetread.SteerRemovalLife = null;
                    }

                    if (this.DriveRemovalLife != null)
                    {
                        this.FleetRetread.DriveRemovalLife = Convert.ToInt32(this.DriveRemovalLife.Value);
                    }
                    else
                    {
                        this.FleetRetread.DriveRemovalLife = null;
                    }

                    if (this.TrailerRemovalLife != null)
                    {
                        this.FleetRetread.TrailerRemovalLife = Convert.ToInt32(this.TrailerRemovalLife.Value);
                    }
                    else
                    {
                        this.FleetRetread.TrailerRemovalLife = null;
                    }

                    if (this.FreeRollingRemovalLife != null)
                    {
                        this.FleetRetread.FreeRollingRemovalLife = Convert.ToInt32(this.FreeRollingRemovalLife.Value);
                    }
                    else
                    {
                        this.FleetRetread.FreeRollingRemovalLife = null;
                    }

                    var result = await this.fleetService.SaveFleetRetreadAsync(this.FleetRetread);

                    if (result)
                    {
                        // The saved id is kept in the session as an int under NewRetreadId.
                        await sessionService.Set<int>("NewRetreadId", this.FleetRetread.Id);

                        // Callers using the updated navigation get the saved record back as the
                        // page result.
                        if (IsUsingUpdatedNavigation)
                        {
                            await this.navigationService.Close(this, this.FleetRetread);
                            return;
                        }

                        // Platform Check
                        if (this.NavigateFrom == "NAVIGATE_TO_FLEET_AS_FLEET")
                        {
                            await navigationService.Navigate<MainPageViewModel, string>("Retreads");
                            await navigationService.Close(this);
                            return;
                        }

                        // On Android, coming from the inspection flow, the session keys are
                        // removed and the record is returned when the page closes.
                        if (this.NavigateFrom == "NAVIGATE_TO_OOSTAINSPECTION_FROM_REGISTER" && ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
                        {
                            await sessionService.Remove("FleetNewTireId");
                            await sessionService.Remove("FleetId");
                            await navigationService.Close(this, this.FleetRetread);
                            return;
                        }

                        // On all other paths, a RegisterTireMessage is published before closing so
                        // that subscribers can react to the new registration.
                        var message = new RegisterTireMessage(this, NavigationPageName.RegisterRetread.ToString(), true);

                        this._messenger.Publish<RegisterTireMessage>(message);
                        await navigationService.Close(this);
                        return;
                    }
                    else
                    {
                        // A false result from the service shows the save-error dialog and leaves
                        // the page open.
                        this.IsLoading = false;
                        await UserDialogs.ShowMessageAsync(this.ResourceLoader.GetString("SaveError"), this.ProductName);
                        return;
                    }
                }
                catch (DuplicateRecordException exception)
                {
                    isDuplicate = true;
                    this.analyticsService.TrackError(exception);
                }
                catch (UnauthorizedAccessException exception)
                {
                    isUnauthorized = true;
                    this.analyticsService.TrackError(exception);
                }
                catch (HttpRequestException exception)
                {
                    // The checks run in order on the message text: 407 means proxy authentication,
                    // and 404 or a failed connection both count as the server not being found.
                    if (exception.Message.Contains("407"))
                    {
                        isHttpAuthenticationRequried = true;
                    }
                    else if (exception.Message.Contains("404"))
                    {
                        isHttpNotFound = true;
                    }
                    else if (exception.InnerException != null && exception.InnerException.Message == "Unable to connect to the remote server")
                    {
                        isHttpNotFound = true;
                    }
                    else
                    {
                        hasError = true;
                    }

                    this.analyticsService.TrackError(exception);
                }
                catch (Exception exception)
                {
                    // Other exceptions are sorted by message text; a lost connection is treated
                    // the same as a not-found server.
                    if (exception.Message.Contains("connection with the server could not be established"))
                    {
                        isHttpNotFound = true;
                    }
                    else
                    {
                        hasError = true;
                    }

                    this.analyticsService.TrackError(exception);
                }
                finally
                {
                    // The finally block also runs on the return paths inside try, so loading is
                    // always cleared once saving starts.
                    this.IsLoading = false;
                }

                // handle error notification show here because await could not be called in catch expction
                if (isDuplicate)
                {
                    await UserDialogs.ShowMessageAsync(this.ResourceLoader.GetString("DuplicateRecordError"), this.ProductName);
                }
                else if (isUnauthorized)
                {
                    // After an unauthorized response, the user is logged out and sent to the login
                    // page.
                    await UserDialogs.ShowMessageAsync(this.ResourceLoader.GetString("UnauthorizedAccess"), this.ResourceLoader.GetString("Warning"));
                    await this.accountService.Logout();
                    await navigationService.Navigate<LoginPageViewModel>();
                }
                else if (isHttpAuthenticationRequried)
                {
                    await UserDialogs.ShowMessageAsync("Proxy Authentication Required", this.ResourceLoader.GetString("Warning"));
                }
                else if (isHttpNotFound)
                {
                    await UserDialogs.ShowMessageAsync("Connection with the server could not be established", this.ResourceLoader.GetString("Warning"));
                }
                else if (hasError)
                {
                    await UserDialogs.ShowMessageAsync(this.ResourceLoader.GetString("ErrorOccurred"), this.ResourceLoader.GetString("Warning"));
                }
            }
        }

        /// <summary>
        /// Configures the validation rules.
        /// </summary>
        private void ConfigureValidationRules()
        {
            try
            {
                // The same required message is used for all three names.
                string requiredMessage = this.ResourceLoader.GetString("Message_FS_Required");

                Validator.AddRequiredRule(() => this.SelectedSizeName, requiredMessage);
                Validator.AddRequiredRule(() => this.SelectedBrandName, requiredMessage);
                Validator.AddRequiredRule(() => this.SelectedPatternName, requiredMessage);
            }
            catch (Exception exception)
            {
                this.analyticsService.TrackError(exception);
                // The error is tracked and then rethrown, so the caller still sees the failure.
                throw;
            }
        }
    }
}
