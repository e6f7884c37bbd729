/*
 * Drives a form for requesting a new retread product. Initialize reads fleet and retread ids from
 * the navigation parameters, reserves the next product id from the fleet service and loads the
 * size, brand and pattern lists. Choosing a size or brand clears the pattern choice and reloads
 * patterns for the current selection, while typed picker text is checked against the chosen name
 * to set error messages. DoSave copies the selections and parsed text into the product, validates
 * it, saves it and stores the new id in the session before closing the page. Save failures are
 * recorded as flags in the catch blocks and reported by one dialog after the finally block clears
 * the loading state.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// The view binds to the public properties, commands and actions. The selection and
    /// text-changed actions are the entry points for picker input, and SaveCommand is the entry
    /// point for persisting the product.
    /// </summary>
    public class RequestProductPageViewModel : BaseViewModel
    {
        #region fields

        private readonly IFleetService _fleetService;
        private readonly IMasterService _masterService;
        private readonly ISessionService _sessionService;
        private readonly IAccountService _accountService;
        private readonly IAnalyticsService analyticsService;
        private readonly IMvxNavigationService navigationService;
        private IReadOnlyCollection<Domain.Model.Size> _sizes;
        private IReadOnlyCollection<RetreadBrand> _retreadBrands;
        private int _selectedRetreadSizeId;
        private int _selectedRetreadBrandId;
        /// <summary>
        /// Initialize writes this field directly, so no change notification is raised for that
        /// first value.
        /// </summary>
        private int _selectedFleet;
        private int _selectedRetreadPatternId;
        private int _selectedRetreadOTDId;
        private IReadOnlyCollection<RetreadPattern> _retreadPatterns;
        private string _retreadSizeError;
        private string _retreadBrandError;
        private string _retreadPatternError;
        private bool _isPhotoAvailable;

        private string _retreadSizeText;
        private string _retreadBrandText;
        private string _retreadPatternText;
        private string _NbOfGroovesText;
        private string _retreadOTDText;
        private string _Comment;
        private string _selectedRetreadSizeName;
        private string _selectedRetreadBrandName;
        private string _selectedRetreadPatternName;
        private string _selectedRetreadOTDName;
        private FleetRetread _FleetRetread;
        private RetreadProduct _retreadProduct;
        private Product _product;
        private string _productName;
        private bool _isBrandVisible;
        private bool _isPatternVisible;
        /// <summary>
        /// Set from the "FleetId" navigation parameter, together with _RetreadId, only when the
        /// parameters contain "FleetRetreadId".
        /// </summary>
        private int _fleetId;
        private int _RetreadId;
        /// <summary>
        /// Holds the "NavigateFor" navigation parameter and is set on the same condition as
        /// _fleetId.
        /// </summary>
        private string NavigataionFor;
        #endregion

        #region properties

        public MvxCommand GoBackCommand { get; set; }
        public MvxCommand SaveCommand { get; set; }
        public MvxCommand<object> DeleteRowCommand { get; set; }
        public MvxCommand RemovePhotoCommand { get; set; }
        public MvxCommand TakePhotoCommand { get; set; }
        public MvxCommand TakePhotoFromLocalCommand { get; set; }
        /// <summary>
        /// The constructor wires these selection actions to their handlers, and the view invokes
        /// them with the picked item as the argument.
        /// </summary>
        public Action<object> RetreadSizeSelectedAction { get; private set; }
        public Action<object> RetreadBrandSelectedAction { get; private set; }
        public Action<object> RetreadPatternSelectedAction { get; private set; }

        #region pickers
        /// <summary>
        /// These receive the picker's current text. The size and brand actions also refresh the
        /// matching error message.
        /// </summary>
        public Action<object> RetreadSizeTextChangedAction { get; private set; }
        public Action<object> RetreadBrandTextChangedAction { get; private set; }
        public Action<object> RetreadPatternTextChangedAction { get; private set; }

        public IReadOnlyCollection<Domain.Model.Size> Sizes
        {
            get => _sizes;
            set
            {
                _sizes = value;
                RaisePropertyChanged(nameof(Sizes));
            }
        }
        public IReadOnlyCollection<RetreadBrand> RetreadBrands
        {
            get => _retreadBrands;
            set
            {
                _retreadBrands = value;
                RaisePropertyChanged(nameof(RetreadBrands));
            }
        }
        /// <summary>
        /// Holds the Id of the chosen Size, not its index in Sizes. The value 0 counts as nothing
        /// chosen in the pattern loading checks and is copied as is into the product on save.
        /// </summary>
        public int SelectedRetreadSizeId
        {
            get => _selectedRetreadSizeId;
            set
            {
                _selectedRetreadSizeId = value;
                RaisePropertyChanged(nameof(SelectedRetreadSizeId));
            }
        }
        public int SelectedRetreadBrandId
        {
            get => _selectedRetreadBrandId;
            set
            {
                _selectedRetreadBrandId = value;
                RaisePropertyChanged(nameof(SelectedRetreadBrandId));
            }
        }

        /// <summary>
        /// The setter is private and Initialize assigns the backing field, so bindings see the
        /// fleet only if they read it after Initialize.
        /// </summary>
        public int SelectedFleet
        {
            get => _selectedFleet;
            private set
            {
                _selectedFleet = value;
                RaisePropertyChanged(() => SelectedFleet);
            }
        }
        public int SelectedRetreadPatternId
        {
            get => _selectedRetreadPatternId;
            set
            {
                _selectedRetreadPatternId = value;
                RaisePropertyChanged(nameof(SelectedRetreadPatternId));
            }
        }

        public int SelectedRetreadOTDId
        {
            get => _selectedRetreadOTDId;
            set
            {
                _selectedRetreadOTDId = value;
                RaisePropertyChanged(nameof(SelectedRetreadOTDId));
            }
        }
        public IReadOnlyCollection<RetreadPattern> RetreadPatterns
        {
            get => _retreadPatterns;
            set
            {
                _retreadPatterns = value;
                RaisePropertyChanged(nameof(RetreadPatterns));
            }
        }
        /// <summary>
        /// An empty string means the typed size matches the selection. A non-empty value is a
        /// localized message set by IsRetreadSizeError.
        /// </summary>
        public string RetreadSizeError
        {
            get => _retreadSizeError;
            set
            {
                _retreadSizeError = value;
                RaisePropertyChanged(nameof(RetreadSizeError));
            }
        }
        public string RetreadBrandError
        {
            get => _retreadBrandError;
            set
            {
                _retreadBrandError = value;
                RaisePropertyChanged(nameof(RetreadBrandError));
            }
        }
        public string RetreadPatternError
        {
            get => _retreadPatternError;
            set
            {
                _retreadPatternError = value;
                RaisePropertyChanged(nameof(RetreadPatternError));
            }
        }

        public bool IsPhotoAvailable
        {
            get => _isPhotoAvailable;
            private set
            {
                _isPhotoAvailable = value;
                RaisePropertyChanged(() => IsPhotoAvailable);
            }
        }

        /// <summary>
        /// Written by RetreadSizeTextChanged and compared with SelectedRetreadSizeName to decide
        /// whether the typed size is valid.
        /// </summary>
        public string RetreadSizeText
        {
            get => _retreadSizeText;
            set
            {
                _retreadSizeText = value;
                RaisePropertyChanged(nameof(RetreadSizeText));
            }
        }
        public string RetreadBrandText
        {
            get => _retreadBrandText;
            set
            {
                _retreadBrandText = value;
                RaisePropertyChanged(nameof(RetreadBrandText));
            }
        }
        public string RetreadPatternText
        {
            get => _retreadPatternText;
            set
            {
                _retreadPatternText = value;
                RaisePropertyChanged(nameof(RetreadPatternText));
            }
        }

        /// <summary>
        /// Raw text that DoSave parses as an int. Blank or whitespace text is saved as no value.
        /// </summary>
        public string NbOfGroovesText
        {
            get => _NbOfGroovesText;
            set
            {
                _NbOfGroovesText = value;
                RaisePropertyChanged(nameof(NbOfGroovesText));
            }
        }
        /// <summary>
        /// Raw text that DoSave parses as a double using the current culture, so the decimal
        /// separator follows the device settings.
        /// </summary>
        public string RetreadOTDText
        {
            get => _retreadOTDText;
            set
            {
                _retreadOTDText = value;
                RaisePropertyChanged(nameof(RetreadOTDText));
            }
        }
        /// <summary>
        /// DoSave stores this text trimmed and turns null into an empty string.
        /// </summary>
        public string Comment
        {
            get => _Comment;
            set
            {
                _Comment = value;
                RaisePropertyChanged(nameof(Comment));
            }
        }
        /// <summary>
        /// Set only when an item is picked, so this is the exact name that typed text must equal to
        /// pass validation.
        /// </summary>
        public string SelectedRetreadSizeName
        {
            get => _selectedRetreadSizeName;
            set
            {
                _selectedRetreadSizeName = value;
                RaisePropertyChanged(nameof(SelectedRetreadSizeName));
            }
        }
        public string SelectedRetreadBrandName
        {
            get => _selectedRetreadBrandName;
            set
            {
                _selectedRetreadBrandName = value;
                RaisePropertyChanged(nameof(SelectedRetreadBrandName));
            }
        }
        public string SelectedRetreadPatternName
        {
            get => _selectedRetreadPatternName;
            set
            {
                _selectedRetreadPatternName = value;
                RaisePropertyChanged(nameof(SelectedRetreadPatternName));
            }
        }
        public string SelectedRetreadOTDName
        {
            get => _selectedRetreadOTDName;
            set
            {
                _selectedRetreadOTDName = value;
                RaisePropertyChanged(nameof(SelectedRetreadOTDName));
            }
        }

        /// <summary>
        /// Guards the photo commands so that they report as not executable while IsLoading is true.
        /// </summary>
        bool CanExecute()
        {
            return !IsLoading;
        }
        #endregion
        #region binding properties

        public FleetRetread FleetRetread
        {
            get => _FleetRetread;
            private set
            {
                _FleetRetread = value;
                RaisePropertyChanged(() => FleetRetread);
            }
        }
        /// <summary>
        /// Created in Initialize with the reserved id. DoSave fills in its fields just before
        /// validating and saving it.
        /// </summary>
        public RetreadProduct ReatreadProduct
        {
            get => _retreadProduct;
            private set
            {
                _retreadProduct = value;
                RaisePropertyChanged(() => ReatreadProduct);
            }
        }
        public Product Product
        {
            get => _product;
            private set
            {
                _product = value;
                RaisePropertyChanged(() => Product);
            }
        }
        /// <summary>
        /// Passed as the second argument of the duplicate-record dialog.
        /// </summary>
        public string ProductName
        {
            get => _productName;
            private set
            {
                _productName = value;
                RaisePropertyChanged(nameof(ProductName));
            }
        }
        public bool IsBrandVisible
        {
            get => _isBrandVisible;
            private set
            {
                _isBrandVisible = value;
                RaisePropertyChanged(() => IsBrandVisible);
            }
        }
        public bool IsPatternVisible
        {
            get => _isPatternVisible;
            private set
            {
                _isPatternVisible = value;
                RaisePropertyChanged(() => IsPatternVisible);
            }
        }
        #endregion
        #region localized labels
        public string TestCompletedLabel { get; set; }
        public string SelectOneOrMorePairOfTiresLabel { get; set; }
        public string WinnerLabel { get; set; }
        public string LoserLabel { get; set; }
        public string CommentLabel { get; set; }
        public string VSLabel { get; set; }
        #endregion

        #endregion

        #region methods
        /// <summary>
        /// Runs as async void, so the caller does not wait. The product and the lists arrive after
        /// this method returns, and DoSave must not run before ReatreadProduct is set.
        /// </summary>
        public async void Initialize(object navigationParameter)
        {
            var param = navigationParameter as PageNavigationParameter;
            // When "FleetRetreadId" is present, "NavigateFor" and "FleetId" must also be present,
            // or the dictionary indexer throws. The Convert.ToInt32 calls turn "12" into 12 and
            // throw on non-numeric text.
            if (param.Parameters.ContainsKey("FleetRetreadId"))
            {
                NavigataionFor = param.Parameters["NavigateFor"];

                this._fleetId = Convert.ToInt32(param.Parameters["FleetId"]);
                this._selectedFleet = this._fleetId;
                this._RetreadId = Convert.ToInt32(param.Parameters["FleetRetreadId"]);
            }
            // The product id is reserved before any list is loaded. A failure here stops the
            // method, so the lists are not loaded either.
            int productid = await _fleetService.GetNextRetreadProductIdAsync();
            ReatreadProduct = new RetreadProduct(productid);

            // The three lists load one after another. Each assignment raises its own change
            // notification, so the pickers fill one at a time.
            Sizes = await _masterService.GetSizesForRetreadProductsAsync();
            RetreadBrands = await _masterService.GetRetreadBrandsAsync();
            RetreadPatterns = await _masterService.GetRetreadPatternsAsync();
            IsBrandVisible = true;
            IsPatternVisible = true;
        }

        #endregion
        #region ctors

        /// <summary>
        /// Stores the services and creates the commands and actions. Nothing is loaded here, and
        /// data arrives only through Initialize.
        /// </summary>
        public RequestProductPageViewModel(
            IResourceLoader resourceLoader, IFleetService fleetServie, IMasterService masterService, ISessionService sessionService, 
            IAccountService accountService, IAnalyticsService analyticsService, IMvxNavigationService navigationService)
        {
            _fleetService = fleetServie;
            _masterService = masterService;

            ResourceLoader = resourceLoader;

            _sessionService = sessionService;
            _accountService = accountService;
            this.analyticsService = analyticsService;
            this.navigationService = navigationService;
            //Navigation commands
            GoBackCommand = new MvxCommand(DoGoBack);

            // SaveCommand has no can-execute check, unlike the photo commands, so it is not
            // blocked by IsLoading.
            SaveCommand = new MvxCommand(DoSave);
            RemovePhotoCommand = new MvxCommand(RemovePhoto, CanExecute);
            TakePhotoCommand = new MvxCommand(TakePhoto, CanExecute);
            TakePhotoFromLocalCommand = new MvxCommand(TakePhotoFromLocal, CanExecute);
            // The brand handler ends in Async but is still an async void method that fits
            // Action<object>.
            RetreadSizeSelectedAction = new Action<object>(RetreadSizeSelectedIndexChange);
            RetreadBrandSelectedAction = new Action<object>(RetreadBrandSelectedIndexChangeAsync);
            RetreadPatternSelectedAction = new Action<object>(RetreadPatternSelectedIndexChange);
            RetreadSizeTextChangedAction = new Action<object>(RetreadSizeTextChanged);
            RetreadBrandTextChangedAction = new Action<object>(RetreadBrandTextChanged);
            RetreadPatternTextChangedAction = new Action<object>(RetreadPatternTextChanged);

        }
        #endregion

        #region methods
        private void RemovePhoto()
        {
        }

        /// <summary>
        /// Returns false while a load or save is in progress.
        /// </summary>
        private bool CanGoBack()
        {
            return !IsLoading;
        }

        private bool CanExport()
        {
            return true;
        }

        /// <summary>
        /// Runs as async void from SaveCommand. Parse failures and failed validation end the method
        /// before IsLoading is set, so the loading state is left untouched on those paths.
        /// </summary>
        private async void DoSave()
        {
            #region Expecting all set to false
            bool isDuplicate = false;
            bool isUnauthorized = false;
            bool isHttpAuthenticationRequried = false;
            bool isHttpNotFound = false;
            bool hasError = false;
            #endregion

            // The ids are copied as they stand, so a picker that was never used gives 0 here.
            ReatreadProduct.SizeId = this.SelectedRetreadSizeId;
            ReatreadProduct.BrandId = SelectedRetreadBrandId;
            ReatreadProduct.PatternId = SelectedRetreadPatternId;

            // The typed text is trimmed before conversion, so " 12 " becomes 12 grooves. These
            // conversions run before the try block; an empty field is stored as no value, and
            // text that does not convert shows a message and stops the save.
            int grooves = 0;
            double otd = 0;
            // Example: a grooves text of "abc" fails int.TryParse, so the ErrorInvalid dialog is
            // shown and nothing is saved. A grooves text of "" with an OTD text of "12.5" passes
            // and goes on to the save.
            if ((!string.IsNullOrWhiteSpace(NbOfGroovesText) && !int.TryParse(NbOfGroovesText.Trim(), out grooves)) ||
                (!string.IsNullOrWhiteSpace(RetreadOTDText) && !double.TryParse(RetreadOTDText.Trim(), out otd)))
            {
                await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("ErrorInvalid"),
                    ResourceLoader.GetString("Warning"));
                return;
            }
            // Whitespace-only text is treated as empty in both the check above and here, so "   "
            // becomes null and is never parsed.
            ReatreadProduct.NoOfGrooves = string.IsNullOrWhiteSpace(NbOfGroovesText) ? (int?)null : grooves;
            ReatreadProduct.OTD = string.IsNullOrWhiteSpace(RetreadOTDText) ? (double?)null : otd;
            ReatreadProduct.Comment = (Comment ?? string.Empty).Trim();

            // The save runs only when the product's own validation passes.
            if (ReatreadProduct.ValidateProperties() && ReatreadProduct != null)
            {
                // Setting IsLoading makes CanExecute false, which blocks the photo commands until
                // the finally block clears it.
                IsLoading = true;
                LoadingText = "Saving";
                try
                {
                    // A false return is treated as a plain save failure, not an exception, and
                    // leaves the page open.
                    if (await _fleetService.SaveRetreadProductAsync(ReatreadProduct))
                    {
                        // The success dialog shows the product id as its second argument.
                        await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("SaveSuccessful"),
                                                           ReatreadProduct.Id.ToString());

                        // The id is stored under "NewRetreadId" before the page closes, so it is
                        // already in the session when navigation leaves this view model.
                        await _sessionService.Set("NewRetreadId", ReatreadProduct.Id);
                        DoGoBack();
                    }
                    else
                    {
                        await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("SaveError"),
                                                           ReatreadProduct.Id.ToString());
                    }
                }
                catch (DuplicateRecordException ex)
                {
                    // The catch blocks only set flags and track the error. Dialogs and navigation
                    // happen after the finally block.
                    isDuplicate = true;
                    analyticsService.TrackError(ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    // This flag later triggers a logout followed by navigation to the login page.
                    isUnauthorized = true;
                    analyticsService.TrackError(ex);
                }
                catch (HttpRequestException ex)
                {
                    // The HTTP error is sorted by its message text. A message containing "407"
                    // leads to the proxy authentication dialog, and one containing "404" leads to
                    // the connection dialog.
                    if (ex.Message.Contains("407"))
                    {
                        isHttpAuthenticationRequried = true;
                    }
                    else if (ex.Message.Contains("404"))
                    {
                        isHttpNotFound = true;
                    }
                    else if (ex.InnerException != null)
                    {
                        // This is an exact, case-sensitive match on the inner message. When no
                        // branch matches, no flag is set and the error is only tracked, so no
                        // dialog follows.
                        if (ex.InnerException.Message == "Unable to connect to the remote server")
                        {
                            isHttpNotFound = true;
                        }
                    }
                    analyticsService.TrackError(ex);
                }
                catch (Exception ex)
                {
                    // A message containing this phrase is reported as a connection problem. Any
                    // other exception falls back to the generic ErrorOccurred dialog.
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
                    // This runs on every path through the try block, including a successful save
                    // that has already closed the page.
                    IsLoading = false;
                }

                //handle all the above exceptions in one place
                //finally cannot have an await in that, its why we do these operations here

                if (isDuplicate)
                {
                    // Only one catch block can run, so at most one flag is set, and this chain
                    // shows at most one dialog.
                    await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("DuplicateRecordError"),
                                                       ProductName);
                }
                else if (isUnauthorized)
                {
                    await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("UnauthorizedAccess"),
                        ResourceLoader.GetString("Warning"));

                    // The session is logged out before navigating, so the login page opens without
                    // the old account.
                    await _accountService.Logout();
                    await navigationService.Navigate<LoginPageViewModel>();
                }
                else if (isHttpAuthenticationRequried)
                {
                    await UserDialogs.ShowMessageAsync("Proxy Authentication Required",
                        ResourceLoader.GetString("Warning"));
                }
                else if (isHttpNotFound)
                {
                    await UserDialogs.ShowMessageAsync("Connection with the server could not be established",
                        ResourceLoader.GetString("Warning"));
                }
                else if (hasError)
                {
                    await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("ErrorOccurred"),
                        ResourceLoader.GetString("Warning"));
                }
            }
        }
        /// <summary>
        /// Any non-null parameter must be a Size, or the cast throws. A null parameter changes
        /// nothing, but IsLoading is still set and cleared.
        /// </summary>
        public async void RetreadSizeSelectedIndexChange(object parameter)
        {
            IsLoading = true;
            if (parameter != null)
            {
                //mark others as null
                RetreadPatterns = null;

                SelectedRetreadPatternId = 0; //mark all others as not selected
                SelectedRetreadPatternName = null;
                RetreadPatternText = string.Empty;

                var value = (Domain.Model.Size)parameter;
                SelectedRetreadSizeId = value.Id; //selectedid is id for object, not an index
                SelectedRetreadSizeName = value.Name;

                // Example: with size 5 and brand 0 the pattern list stays null until a brand is
                // picked, and with size 5 and brand 3 patterns for that pair are loaded.
                if (SelectedRetreadSizeId != 0 && SelectedRetreadBrandId != 0)
                {
                    RetreadPatterns = await _masterService.GetRetreadPatternsByIdsAsync(SelectedRetreadSizeId, SelectedRetreadBrandId);
                }
            }
            IsLoading = false;
        }
        /// <summary>
        /// Any non-null parameter must be a RetreadBrand. Like the size handler, it clears the
        /// pattern choice first.
        /// </summary>
        public async void RetreadBrandSelectedIndexChangeAsync(object parameter)
        {
            IsLoading = true;
            if (parameter != null)
            {
                //mark others as null
                RetreadPatterns = null;

                SelectedRetreadPatternId = 0; //mark all others as not selected
                SelectedRetreadPatternName = null;
                RetreadPatternText = string.Empty;

                var value = (RetreadBrand)parameter;
                SelectedRetreadBrandId = value.Id;
                SelectedRetreadBrandName = value.Name;
                //load Patterns
                if (SelectedRetreadBrandId != 0)
                {
                    // Patterns are loaded by brand alone here, so the current size does not filter
                    // this list, unlike the size handler.
                    RetreadPatterns = await _masterService.GetRetreadPatternsByBrandIdAsync(SelectedRetreadBrandId);
                }
            }
            IsLoading = false;
        }
        /// <summary>
        /// This handler is synchronous, so IsLoading is set and cleared within one call and no
        /// loading state is visible in between.
        /// </summary>
        public void RetreadPatternSelectedIndexChange(object parameter)
        {
            IsLoading = true;
            if (parameter != null)
            {
                var value = (RetreadPattern)parameter;
                SelectedRetreadPatternId = value.Id; ////selectedid is id for object, not an index
                SelectedRetreadPatternName = value.Name;
            }
            IsLoading = false;
        }
        /// <summary>
        /// obj must not be null, because ToString is called on it. The Boolean result of the check
        /// is ignored, and its effect is the updated RetreadSizeError.
        /// </summary>
        private async void RetreadSizeTextChanged(object obj)
        {
            this.RetreadSizeText = obj.ToString();
            await IsRetreadSizeError();
        }
        private async void RetreadBrandTextChanged(object obj)
        {
            this.RetreadBrandText = obj.ToString();
            await IsRetreadBrandError();
        }
        /// <summary>
        /// Pattern text is only stored, and no error property is updated for it.
        /// </summary>
        private void RetreadPatternTextChanged(object obj)
        {
            this.RetreadPatternText = obj.ToString();
        }

        /// <summary>
        /// Contains no awaits, so it runs synchronously. Empty text gives the required message,
        /// text that differs from the picked name gives ErrorInvalid, and matching text clears the
        /// error. Example: with the picked name "X1", typing "x1" is invalid because Equals is
        /// ordinal and case-sensitive.
        /// </summary>
        private async Task<bool> IsRetreadSizeError()
        {
            if (string.IsNullOrEmpty(this.RetreadSizeText))
            {
                this.RetreadSizeError = ResourceLoader.GetString("Message_FS_Required");
                return true;
            }
            else
            {
                bool isValidationError = false;
                if (!string.IsNullOrEmpty(this.RetreadSizeText) && !this.RetreadSizeText.Equals(SelectedRetreadSizeName))
                {
                    isValidationError = true;
                    RetreadSizeError = ResourceLoader.GetString("ErrorInvalid");
                }
                else
                {
                    RetreadSizeError = string.Empty;
                }
                return isValidationError;
            }
        }

        /// <summary>
        /// Applies the same three outcomes as IsRetreadSizeError, using the brand text, the picked
        /// brand name and RetreadBrandError.
        /// </summary>
        private async Task<bool> IsRetreadBrandError()
        {
            if (string.IsNullOrEmpty(this.RetreadBrandText))
            {
                this.RetreadBrandError = ResourceLoader.GetString("Message_FS_Required");
                return true;
            }
            else
            {
                bool isValidationError = false;
                if (!string.IsNullOrEmpty(this.RetreadBrandText) && !this.RetreadBrandText.Equals(SelectedRetreadBrandName))
                {
                    isValidationError = true;
                    RetreadBrandError = ResourceLoader.GetString("ErrorInvalid");
                }
                else
                {
                    RetreadBrandError = string.Empty;
                }
                return isValidationError;
            }
        }


        /// <summary>
        /// Closes this view model through the navigation service. Both GoBackCommand and a
        /// successful save use it.
        /// </summary>
        private void DoGoBack()
        {
            //mvx 4 navigation implemented
            navigationService.Close(this);
        }



        #region photo
        private async void TakePhoto()
        {
        }

        private async void TakePhotoFromLocal()
        {
        }

        #endregion
        #endregion
    }
}
