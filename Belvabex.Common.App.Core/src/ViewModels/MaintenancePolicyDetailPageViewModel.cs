/*
 * Shows the details of one maintenance policy passed in through the navigation arguments. Most
 * properties read straight from that policy or from localized strings, so Prepare must run before
 * any of them is read. Initialize loads the per-axle standards for the policy, sets the fleet
 * country's pressure unit on the shared format service, builds one axle view model per standard
 * sorted by axle number, then raises every property and fires OnLoaded. On Android, ViewAppeared
 * re-announces AxleInfo and OnLoaded once axles exist. The back command closes the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ModelExtensionMethods;
using Belvabex.Common.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.Common.App.Core.ViewModels
{
    public class MaintenancePolicyDetailPageViewModel : MvxViewModel<MaintenancePolicyNavigationArgs>
    {
        #region Fields

        /// <summary>
        /// Set only in Prepare; every policy-based getter dereferences it, so reading them earlier
        /// throws.
        /// </summary>
        private FleetVehicleDefault policy;
        private readonly IMvxNavigationService navigationService;
        private readonly IResourceLoader resourceLoader;
        private readonly IFleetService fleetService;
        private readonly IAccountService accountService;
        private readonly IPressureFormatService pressureFormatService;
        private List<AxlePolicyDetailsViewModel> axleInfo;

        #endregion

        #region Constructor

        public MaintenancePolicyDetailPageViewModel(IResourceLoader resourceLoader,
                                                    IMvxNavigationService navigationService,
                                                    IFleetService fleetService,
                                                    IPressureFormatService pressureFormatService,
                                                    IAccountService accountService)
        {
            this.GoBackCommand = new MvxAsyncCommand(this.GotoProfile);
            this.resourceLoader = resourceLoader;
            this.navigationService = navigationService;
            this.fleetService = fleetService;
            this.pressureFormatService = pressureFormatService;
            this.accountService = accountService;
        }

        #endregion

        #region Properties

       
        public IMvxAsyncCommand GoBackCommand { get; private set; }

        public string LayoutPrompt => this.resourceLoader.GetString("LAYOUT");

        public string LayoutValue => this.policy.FleetVehicleLayout.VehicleLayout.Chassis ?? string.Empty;

        public string PermittedTireSizePrompt => this.resourceLoader.GetString("PermittedTireSizes");
        /// <summary>
        /// The tire-size text is comma separated, so "A, B" becomes ["A", "B"] after splitting and
        /// trimming leading spaces; a missing size group yields an empty list.
        /// </summary>
        public List<string> PermittedTireSizes => this.policy.FleetVehicleSizeGroupRef?
                                                                                    .GetTireSizesText(this.resourceLoader, AxleDetailLevel.Full)
                                                                                    .Split(',')
                                                                                    .Select(s => s.TrimStart())
                                                                                    .ToList()
                                                 ?? new List<string>();

        public string WarningPrompt => this.resourceLoader.GetString("WarningLimit");

        public double? WarningValue => (double?)this.policy.WarningLimit.Value;

        public string CriticalPrompt => this.resourceLoader.GetString("CriticalLimit");

        public string Title => this.resourceLoader.GetString("PolicyDetails");

        public string NameLabelText => this.resourceLoader.GetString("Name");

        public double? CriticalValue => (double?)this.policy.CriticalLimit.Value;

        public string PressureMismatchPrompt => this.resourceLoader.GetString("DualPressureMismatch");

        public string PressureMismatchValue => this.policy.MaxPressureMismatch.ToString() ?? string.Empty;

        public string PolicyName => this.policy.Name;

        public string AxleSectionPrompt => this.resourceLoader.GetString("axles");

        /// <summary>
        /// Raised with a null sender once the axle data is ready.
        /// </summary>
        public event EventHandler OnLoaded;
        public List<AxlePolicyDetailsViewModel> AxleInfo { get => axleInfo;
            set => SetProperty(ref axleInfo, value); }

        #endregion

        #region IMvxViewModel implementation

        public override void Prepare(MaintenancePolicyNavigationArgs parameter)
        {
            this.policy = parameter.ProfileMaintenancePolicyViewModel.Policy;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            var fleetVehicleDefaultStandards = await this.fleetService.GetFleetVehicleDefaultStandardsAsync(this.policy.Id);

            // Must run before the axle view models are built, because each one receives the
            // pressure unit read from the format service at construction time.
            await this.SetupPressureUnit();

            // Each standard is paired with the layout axle whose AxleNumber, as text, equals its
            // AxleCode; First throws if no axle matches. Sorting parses the code as an integer, so
            // codes "10" and "2" come out as 2 then 10 rather than in string order, and a
            // non-numeric code throws.
            this.AxleInfo = fleetVehicleDefaultStandards
                        .Select(axle => new AxlePolicyDetailsViewModel(axle,
                                                                this.policy.FleetVehicleLayout.VehicleLayout.AxleDetails.First(x => x.AxleNumber.ToString() == axle.AxleCode),
                                                                this.resourceLoader,
                                                                this.accountService,
                                                                this.pressureFormatService.GetCurrentPressureUnit()))
                        .OrderBy(axle => int.Parse(axle.AxleCode)).ToList();
           
            // The computed properties all depend on the policy, so a full refresh is raised
            // instead of naming each one.
            this.RaiseAllPropertiesChanged();
            this.OnLoaded?.Invoke(null, EventArgs.Empty);
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // Only on Android and only once axles are loaded; clearing OnLoaded afterwards means
            // later appearances still refresh AxleInfo but no longer notify handlers.
            if (this.ShouldPerformAndroidLoadException())
            {
                this.RaisePropertyChanged(nameof(this.AxleInfo));
                this.OnLoaded?.Invoke(null, EventArgs.Empty);
                this.OnLoaded = null;
            }
        }

        #endregion

        #region Private methods.

        private async Task SetupPressureUnit()
        {
            // The pressure unit comes from the country of the fleet that owns the policy's layout.
            var fleetId = this.policy.FleetVehicleLayout.FleetId;
            var country = await this.fleetService.GetCountryPressureUnitByFleetIdAsync(fleetId);

            this.pressureFormatService.SetPressureUnit(country);
        }

        private bool ShouldPerformAndroidLoadException()
        {
            return ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android && (this.AxleInfo is not null && this.AxleInfo.Count > 0);
        }

        /// <summary>
        /// Bound to GoBackCommand; it just closes this page.
        /// </summary>
        public async Task GotoProfile()
        {
            await this.navigationService.Close(this);
        }
        #endregion
    }
}
