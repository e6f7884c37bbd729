using System;
using System.Globalization;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Utilities;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// View model for the login page
    /// </summary>
    public class LoginPageViewModel : BaseViewModel
    {
        /// <summary>
        /// The terms condition search
        /// </summary>
        public const string TERMSCONDITION_SEARCH = "TERMSANDCONDITION";

        /// <summary>
        /// The privacy search
        /// </summary>
        public const string PRIVACY_SEARCH = "PRIVACYPOLICY";

        private readonly IAccountService _accountService;

        private readonly IPlatformService _platformService;
        private readonly IAnalyticsService analyticsService;
        private readonly IMvxNavigationService navigationService;

        private bool IsPasswordResetDone = false;

        private bool _isReturningUser;
        private string _userName;
        private string _password;
        private bool _isDataError;
        private bool _isLoginInvalid;
        private bool _isLogout;
        private bool _isLoading;

        /// <summary>
        /// Start the login process
        /// </summary>
        public MvxAsyncCommand LoginCommand { get; private set; }

        public MvxAsyncCommand SizeErrorCommand { get; private set; }

        /// <summary>
        /// Opens the compliance page
        /// </summary>
        public MvxAsyncCommand<string> OpenComplianceCommand { get; private set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="LoginPageViewModel" /> class.
        /// </summary>
        /// <param name="resourceLoader">The resource loader.</param>
        /// <param name="accountService">The account service</param>
        public LoginPageViewModel(IPlatformService platformService, IResourceLoader resourceLoader, IAccountService accountService, IAnalyticsService analyticsService, IMvxNavigationService navigationService)
        {
            ResourceLoader = resourceLoader;
            _accountService = accountService;
            _platformService = platformService;
            this.analyticsService = analyticsService;
            this.navigationService = navigationService;
            LoginCommand = new MvxAsyncCommand(LoginAsync);
            SizeErrorCommand = new MvxAsyncCommand(ShowINsufficientSizeErrorMessage);
            OpenComplianceCommand = new MvxAsyncCommand<string>(DoOpenCompliance);
        }

        /// <summary>
        /// Gets the username text
        /// </summary>
        public string UsernameHintText
        {
            get
            {
                return ResourceLoader.GetString("lblUsername");
            }
        }

        /// <summary>
        /// Gets the password text
        /// </summary>
        public string PasswordHintText
        {
            get
            {
                return ResourceLoader.GetString("password");
            }
        }

        /// <summary>
        /// Gets the login button text
        /// </summary>
        public string LoginButtonText
        {
            get
            {
                return ResourceLoader.GetString("Login")?.ToUpper();
            }
        }

        /// <summary>
        /// Gets the url used for compliance
        /// </summary>
        public string WebUrl
        {
            get
            {
                return ApplicationContext.WebUrl ?? "";
            }
        }

        /// <summary>
        /// Gets the compliance type
        /// </summary>
        public string ComplianceText
        {
            get
            {
                return ResourceLoader.GetStringByDeviceCulture("ComplianceText");
            }
        }

        /// <summary>
        /// Gets the lbl copy right.
        /// </summary>
        /// <value>
        /// The lbl copy right.
        /// </value>
        public string CopyRightText
        {
            get
            {
                return "© 2018-2021, Belvabex Corporation";
            }
        }

        /// <summary>
        /// When navigated to the login page, call the initialize class method to chheck if the user is a returning user. If user is returning
        /// then load the user name
        /// </summary>
        /// <returns></returns>
        public async override Task Initialize()
        {
            await Initialize(null);
        }

        /// <summary>
        /// The controller can use this method to set the currently logged in user
        /// </summary>
        /// <param name="navigationParameter"></param>
        public async Task Initialize(string navigationParameter)
        {
            bool isTampered = false;
            // A parameter of "true" marks the stored data as tampered, which disables login. Null
            // or any text that is not a bool counts as no error.
            if (navigationParameter != null && bool.TryParse(navigationParameter.ToString(), out isTampered))
            {
                IsDataError = isTampered;
            }
            else
            {
                IsDataError = false;
            }

            // The stored user is read only when the data is not already flagged. If the read
            // throws, the data is treated as tampered too.
            if (!IsDataError)
            {
                try
                {
                    var user = await _accountService.GetUserAsync();

                    if (user != null)
                    {
                        UserName = user.UserName;

                        IsReturningUser = true;
                    }
                    else
                    {
                        IsReturningUser = false;
                    }
                }
                catch (Exception ex)
                {
                    analyticsService.TrackError(ex);
                    IsDataError = true;
                }
            }

            // This runs after both the parameter check and the failed read, so the user sees the
            // same message either way.
            if (IsDataError)
            {
                await UserDialogs.ShowMessageAsync("User data has been tampered with. Login is disabled.", "Error");
            }
        }

        /// <summary>
        /// Determines whether this instance can login.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance can login; otherwise, <c>false</c>.
        /// </returns>
        private bool CanLogin()
        {
            // Login stays disabled while loading or after a data error. For this reason every
            // setter of these values calls RaiseCanExecuteChanged.
            return !(string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(Password) || IsLoading || IsDataError);
        }

        /// <summary>
        /// Gets the is user is returning user
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is returning user]; otherwise, <c>false</c>.
        /// </value>
        [RestorableState]
        public bool IsReturningUser
        {
            get
            {
                return _isReturningUser;
            }
            private set
            {
                _isReturningUser = value;
                RaisePropertyChanged(() => IsReturningUser);
            }
        }

        /// <summary>
        /// Gets the user name.
        /// </summary>
        /// <value>
        /// The user name.
        /// </value>
        [RestorableState]
        public string UserName
        {
            get
            {
                return _userName;
            }

            set
            {
                _userName = value;
                LoginCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => UserName);
            }
        }

        /// <summary>
        /// Gets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        [RestorableState]
        public string Password
        {
            get
            {
                return _password;
            }

            set
            {
                _password = value;
                LoginCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => Password);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is data error (i.e. is the data stored against the device tampared with).
        /// </summary>
        [RestorableState]
        public bool IsDataError
        {
            get
            {
                return _isDataError;
            }
            private set
            {
                _isDataError = value;
                LoginCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => IsDataError);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is login invalid.
        /// </summary>
        [RestorableState]
        public bool IsLoginInvalid
        {
            get
            {
                return _isLoginInvalid;
            }
            private set
            {
                _isLoginInvalid = value;
                RaisePropertyChanged(() => IsLoginInvalid);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user has successfully completed a logout.
        /// </summary>
        public bool IsLogout
        {
            get
            {
                return _isLogout;
            }
            private set
            {
                _isLogout = value;
                RaisePropertyChanged(() => IsLogout);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is loading.
        /// </summary>
        public override bool IsLoading
        {
            get
            {
                return _isLoading;
            }

            set
            {
                _isLoading = value;

                // The busy indicator follows this flag. Setting it false more than once, as
                // LoginAsync does in each branch and again in finally, just hides the indicator
                // again.
                if (_isLoading == false)
                {
                    UserDialogs.HideBusyIndicator();
                }
                else
                {
                    UserDialogs.ShowBusyIndicator("Loading");

                }

                LoginCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => IsLoading);
            }
        }

        public async Task ShowINsufficientSizeErrorMessage()
        {
            await UserDialogs.ShowMessageAsync(this["NotEnoughStorageMessage"], this["NotEnoughStorage"]);
        }

        /// <summary>
        /// Logs the in async.
        /// </summary>
        private async Task LoginAsync()
        {
            // The command checks this itself as well, because LoginCommand is built without a
            // can-execute delegate.
            if (CanLogin())
            {
                IsLoading = true;
                bool hasError = false;
                bool hasHttpRequestError = false;
                // Each resource lookup passes a fallback text for when the key is missing.
                string InvalidLogin = ResourceLoader.GetString("ErrorInvalidLogin", "Error Invalid Login");
                string LoginFailed = ResourceLoader.GetString("LoginFailed", "Login Failed");
                string InternetConnectionRequired = ResourceLoader.GetString("InternetConnetionRequired", "Internet Connection Required");
                string ErrorOccurred = ResourceLoader.GetString("ErrorOccurred", "Error Occurred");
                string UnableToConnectToServer = ResourceLoader.GetString("UnableToConnectToServer", "Unable to Connect the Server");
                try
                {
                    if (await _platformService.IsConnectedToNetwork())
                    {
                        var user = await _accountService.LoginAsync(UserName, Password);

                        if (user != null)
                        {
                            IsLoading = false;
                            if (user.IsPasswordRequiredToReset)
                            {
                                // When the reset screen returns null, the user stays on the login
                                // page.
                                var result =
                                    await navigationService.Navigate<ResetPasswordViewModel, ResetPasswordArgs, ResetPasswordArgs>(new ResetPasswordArgs());
                                if (result != null)
                                {
                                    await navigationService.Navigate<HomePageViewModel>();
                                }

                            }
                            else
                            {
                                await navigationService.Navigate<HomePageViewModel>();
                            }
                        }
                        else
                        {
                            IsLoading = false;
                            await UserDialogs.ShowMessageAsync(InvalidLogin, LoginFailed);
                        }
                    }
                    else
                    {
                        IsLoading = false;
                        await UserDialogs.ShowMessageAsync(InternetConnectionRequired, LoginFailed);
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    hasError = true;
                }
                catch (HttpRequestException httpRequestException)
                {
                    hasHttpRequestError = true;
                    analyticsService.TrackError(httpRequestException);
                }
                catch (Exception ex)
                {
                    hasError = true;
                    analyticsService.TrackError(ex);
                }
                finally
                {
                    // This guarantees the busy indicator is hidden on every path before any error
                    // dialog is shown below.
                    IsLoading = false;
                }

                //do not move UI code in Catch Block to avoid ‘A task was canceled’ exception
                if (hasHttpRequestError)
                {
                    await UserDialogs.ShowMessageAsync(UnableToConnectToServer, LoginFailed);
                }
                else if (hasError)
                {
                    await UserDialogs.ShowMessageAsync(ErrorOccurred, LoginFailed);
                }
            }
        }

        /// <summary>
        /// Does the compliance check
        /// </summary>
        /// <param name="value">Type of compliance</param>
        /// <returns>Opens the browser</returns>
        private async Task DoOpenCompliance(string value)
        {
            // The two-letter language of the current culture is appended as the lang query value,
            // for example "en".
            string cultureLang = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            switch (value)
            {
                case TERMSCONDITION_SEARCH:
                    // WebUrl is empty when the context has none, which leaves only the relative
                    // page name here.
                    await _platformService.OpenBrowserLink(WebUrl + "termsandconditions.html?lang=" + cultureLang);
                    break;
                case PRIVACY_SEARCH:
                    await _platformService.OpenBrowserLink(WebUrl + "privacypolicy.html?lang=" + cultureLang);
                    break;
                // Any other value does nothing.
                default:
                    break;
            }
        }

        public Match CheckComplianceTextRegexPattern(string text)
        {
            // This matches text containing exactly two anchor elements and captures five groups:
            // the text before, inside and between them, then the text after. The ".*" patterns are
            // greedy, so if there are extra anchors the groups split at the last possible
            // positions.
            Regex regexPattern = new Regex(@"^(.*)<a.*>(.*)<\/a>(.*)<a.*>(.*)<\/a>(.*)", RegexOptions.IgnoreCase);
            return regexPattern.Match(text);
        }
    }
}
