/*
 * View model for a page that creates or edits a fleet depot and hands the saved depot back to the
 * page that opened it. Navigation passes a string to Prepare, and Initialize reads it as
 * "DepotId,<n>" to load an existing depot or as "FleetId,<n>" to start a new depot with an id from
 * the fleet service. The save command checks the network and the required-name rule, fills in the
 * fleet for a new depot, and saves through the fleet service. On success it closes the page; on
 * failure it records the kind of error and then shows a matching dialog.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// The string parameter arrives in Prepare, and the Depot result is returned through
    /// navigationService.Close(this, Depot) after a successful save.
    /// </summary>
    public class RegisterDepotsPageViewModel : 
        BaseViewModel,
        IMvxViewModel<string, Depot>
    {
        #region Constants

        public const int MAX_NAME_LENGTH = 50;

        #endregion

        #region Properties

        private readonly IFleetService fleetService;
        private readonly IAccountService accountService;
        private readonly IAnalyticsService analyticsService;
        private readonly IPlatformService platformService;

        private readonly IMvxNavigationService navigationService;
        private readonly IDialogManager dialogManager;

        
        /// <summary>
        /// Set by Prepare and read once in Initialize. If it stays null or blank, Depot remains the
        /// empty one created in the constructor.
        /// </summary>
        private string navigationParameter = default;
        /// <summary>
        /// Set only by the "FleetId" branch and zero otherwise. SaveDepots copies it into a depot
        /// whose FleetId is zero or less.
        /// </summary>
        private int selectedFleetId;
       
        #endregion

        #region Bindable Properties

        public string DepotNamePlaceholder => ResourceLoader.GetString("DepotName");
        public IMvxCommand SaveDepotsCommand { get; }


        public Depot Depot
        {
            get => depot;
            // SetProperty raises change notification, so bindings refresh when Initialize replaces
            // the whole depot.
            private set => SetProperty(ref depot, value);
        }

        private Depot depot;


        public RegisterDepotsPageViewModel(IResourceLoader resourceLoader, 
                                       IFleetService fleetService,
                                       IAccountService accountService,
                                       IAnalyticsService analyticsService,
                                       IPlatformService platformService,
                                       IMvxNavigationService navigationService,
                                       IDialogManager dialogManager)
        {
            ResourceLoader = resourceLoader;
            this.fleetService = fleetService;
            this.accountService = accountService;
            this.analyticsService = analyticsService;
            this.platformService = platformService;
            this.navigationService = navigationService;
            this.dialogManager = dialogManager;

            // Gives bindings and the validation rule a non-null depot before Initialize has loaded
            // or created the real one.
            Depot = new Depot();
            GoBackCommand = new MvxCommand(DoGoBack);
            SaveDepotsCommand = new MvxCommand(SaveDepots);
        }

        #endregion

        #region Lifecycle

        public void Prepare(string parameter)
        {
            this.navigationParameter = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // While IsLoading is true, SaveDepots neither checks the network nor saves, so the
            // save command is inert during loading.
            IsLoading = true;

            ConfigureValidationRules();

            if (!string.IsNullOrWhiteSpace(navigationParameter))
            {
                // For example, "FleetId,7" splits into ["FleetId", "7"], so selectedFleetId
                // becomes 7. Any other first item leaves Depot unchanged.
                string[] items = navigationParameter.Split(',');
                if (items[0].Equals("DepotId"))
                {
                    Depot = await fleetService.GetFleetDepotsByIdAsync(Convert.ToInt32(items[1]));
                    // When editing, the page title is the loaded depot's name.
                    Title = Depot.Name;
                }
                else if (items[0].Equals("FleetId"))
                {
                    this.selectedFleetId = Convert.ToInt32(items[1]);
                    int id = await fleetService.GetNextNewFleetDepotIdAsync();
                    // The new depot gets the next id from the service but no fleet yet; its fleet
                    // is assigned when it is saved.
                    Depot = new Depot(id);
                    Title = ResourceLoader.GetString("AddDepot");
                }
            }

            IsLoading = false;
        }

        #endregion

        #region Validation

        /// <summary>
        /// Rules used in the <see cref="FluentValidation"/> framework
        /// </summary>
        private void ConfigureValidationRules()
        {
            try
            {
                var val = ResourceLoader.GetString("Message_FS_Required");

                // The rule names the Depot.Name property through an expression rather than
                // capturing one depot object.
                Validator.AddRequiredRule(() => Depot.Name, val);
            }
            catch (Exception ex)
            {
                // The error is tracked and then rethrown, so Initialize fails instead of
                // continuing without the required-name rule.
                analyticsService.TrackError(ex);
                throw;
            }
        }

        #endregion

        #region Command Actions

        private void DoGoBack()
        {
            navigationService.Close(this, null);
        }
         
        /// <summary>
        /// Command handler. async void means MvxCommand does not wait for it, and the work
        /// continues after the first await.
        /// </summary>
        private async void SaveDepots()
        {
            // When offline, the user is warned and returns before validation runs.
            if (!IsLoading && !await platformService.IsConnectedToNetwork())
            {
                await dialogManager.ShowMessageAsync("Connection with the server could not be established", ResourceLoader.GetString("Warning"));
                return;
            }

            // Validation must run here, before HasErrors is read on the next condition.
            this.ValidateAllProperties();

            if (!IsLoading && !HasErrors && Depot != null)
            {
                LoadingText = "Saving";
                IsLoading = true;
                bool isDuplicate = false;
                bool isUnauthorized = false;
                bool isHttpAuthenticationRequried = false;
                bool isHttpNotFound = false;
                bool hasError = false;
                // Each catch only sets a flag and tracks the error. The dialogs come after the
                // finally block, so IsLoading is already false before any message or navigation.
                try
                {
                    // A FleetId of zero or less marks a depot started from a "FleetId" parameter.
                    // It takes the remembered fleet and is made active, while an edited depot
                    // keeps its own fleet.
                    if (Depot.FleetId <= 0)
                    {
                        Depot.FleetId = selectedFleetId;
                        Depot.IsActive = true;
                    }

                    var isSuccessful = await fleetService.SaveFleetDepotAsync(Depot);
                    if (isSuccessful)
                    {
                        // Closing with the depot returns it as the navigation result to the
                        // caller.
                        await navigationService.Close(this, Depot);
                    }
                    else
                    {
                        // The service reported failure without throwing, so the page stays open.
                        await dialogManager.ShowMessageAsync(ResourceLoader.GetString("SaveError"), DepotNamePlaceholder);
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
                    // The status is inferred from the message text. "407" means proxy
                    // authentication; "404", or an inner connection failure, shows the connection
                    // message. Any other HttpRequestException sets no flag and is only tracked.
                    if (ex.Message.Contains("407"))
                    {
                        isHttpAuthenticationRequried = true;
                    }
                    else if (ex.Message.Contains("404"))
                    {
                        isHttpNotFound = true;
                    }
                    else if (ex.InnerException != null && ex.InnerException.Message == "Unable to connect to the remote server")
                    {
                        isHttpNotFound = true;
                    }
                    analyticsService.TrackError(ex);
                }
                catch (Exception ex)
                {
                    // A message containing the connection-failure text is reported as a connection
                    // problem, and everything else as a generic error.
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

                // Only one catch block runs, so at most one flag is set and at most one dialog
                // appears.
                if (isDuplicate)
                {
                    await dialogManager.ShowMessageAsync(ResourceLoader.GetString("DuplicateRecordError"), Depot.Name);
                }
                else if (isUnauthorized)
                {
                    await dialogManager.ShowMessageAsync(ResourceLoader.GetString("UnauthorizedAccess"), ResourceLoader.GetString("Warning"));
                    // After the warning, the session is ended and the user is sent to the login
                    // page.
                    await accountService.Logout();
                    await navigationService.Navigate<LoginPageViewModel>();
                }
                else if (isHttpAuthenticationRequried)
                {
                    await dialogManager.ShowMessageAsync("Proxy Authentication Required", ResourceLoader.GetString("Warning"));
                }
                else if (isHttpNotFound)
                {
                    await dialogManager.ShowMessageAsync("Connection with the server could not be established", ResourceLoader.GetString("Warning"));
                }
                else if (hasError)
                {
                    await dialogManager.ShowMessageAsync(ResourceLoader.GetString("ErrorOccurred"), ResourceLoader.GetString("Warning"));
                }
            }
        }

        #endregion
    }
}
