using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.NavigationArgs.Policies;
using Belvabex.Common.App.Core.ViewModels.Policy;
using Belvabex.Common.App.Core.ViewModels.Profile;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Services.Formatting;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Xunit;

namespace Belvabex.ToolboxTouch.Tests.Common
{
    /// <summary>
    /// The rules of the two add-maintenance-policy pages, as the user meets them: the details page
    /// (AddPolicyValidator, run on every edit and on GoForward) and the per-axle page
    /// (AddPolicyDetailValidationRunner with the unit validators). The resource loader hands back
    /// the key, so a message reads as its resource key plus the bounds.
    /// </summary>
    public class PolicyPageValidationTests : IDisposable
    {
        private const int FleetId = 12;
        private const int LayoutId = 7;
        private readonly CultureInfo culture = CultureInfo.CurrentCulture;

        public PolicyPageValidationTests()
        {
            // The messages print their bounds with the current culture.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose() => CultureInfo.CurrentCulture = culture;

        /// <summary>
        /// Warning limit 0 to 20 %, critical limit 0 to 50 % and not below the warning limit; each
        /// failure shows under its own field, and an edit that mends it clears the message.
        /// </summary>
        [Theory]
        [InlineData(0, 0, "", "")]
        [InlineData(20, 50, "", "")]
        [InlineData(21, 50, "MustBeBetween 0 - 20", "")]
        [InlineData(-1, 50, "MustBeBetween 0 - 20", "")]
        [InlineData(10, 51, "", "MustBeBetween 0 - 50")]
        [InlineData(10, 10, "", "")]
        [InlineData(10, 9, "", "GreaterThanOrEqual WarningLimit")]
        public async Task DetailsPage_WarningAndCriticalLimits(int warning, int critical, string warningError, string criticalError)
        {
            var page = await DetailsPage(PressureUnit.Bar, policy: null);
            page.Vm.CriticalLimitValue = 60;
            Assert.Equal("MustBeBetween 0 - 50", page.Vm.CriticalLimitValueError);

            page.Vm.WarningLimitValue = warning;
            page.Vm.CriticalLimitValue = critical;

            Assert.Equal(warningError, page.Vm.WarningLimitValueError);
            Assert.Equal(criticalError, page.Vm.CriticalLimitValueError);
        }

        /// <summary>
        /// The dual pressure mismatch starts at the default of the fleet country's pressure unit
        /// and must lie within that unit's bounds (bar 0.25-2, psi 3-30, kPa 25-200); the signed-in
        /// user's own unit (psi here) plays no part.
        /// </summary>
        [Theory]
        [InlineData(PressureUnit.Bar, 0.5, 2, "")]
        [InlineData(PressureUnit.Bar, 0.5, 2.01, "MustBeBetween 0.25 - 2")]
        [InlineData(PressureUnit.Bar, 0.5, 0.24, "MustBeBetween 0.25 - 2")]
        [InlineData(PressureUnit.Kpa, 50, 200, "")]
        [InlineData(PressureUnit.Kpa, 50, 201, "MustBeBetween 25 - 200")]
        [InlineData(PressureUnit.Psi, 5, 3, "")]
        [InlineData(PressureUnit.Psi, 5, 31, "MustBeBetween 3 - 30")]
        public async Task DetailsPage_PressureMismatch_UsesTheFleetCountryUnit(PressureUnit fleetUnit, double expectedDefault, double mismatch, string expectedError)
        {
            var page = await DetailsPage(fleetUnit, policy: null);
            Assert.Equal(expectedDefault, page.Vm.DualPressureMismatchValue);
            Assert.Equal("", page.Vm.PressureMismatchValueError);

            page.Vm.DualPressureMismatchValue = mismatch;

            Assert.Equal(expectedError, page.Vm.PressureMismatchValueError);
        }

        /// <summary>
        /// On GoForward the name is required for a fleet policy, at most 200 characters, and must
        /// not match another policy of the fleet (asked of the fleet service); a vehicle's own
        /// policy may go without a name and is never checked for duplicates, and passes on to the
        /// axle page. (The new fleet policy has no layout yet, so it stops on this page.)
        /// </summary>
        [Theory]
        [InlineData(false, 0, false, "Message_FS_Required")]
        [InlineData(false, 200, false, "")]
        [InlineData(false, 201, false, "MaxCharacterLimitReached")]
        [InlineData(false, 5, true, "DuplicateNameExists")]
        [InlineData(true, 0, false, "")]
        [InlineData(true, 5, true, "")]
        public async Task DetailsPage_GoForward_PolicyNameRules(bool vehiclePolicy, int nameLength, bool nameTaken, string expectedError)
        {
            var page = await DetailsPage(PressureUnit.Bar, vehiclePolicy ? new Vehicle { Id = 3, VehicleLayoutId = LayoutId } : null, nameTaken);
            page.Vm.PolicyNameValue = new string('n', nameLength);

            await page.Vm.GoForwardCommand.ExecuteAsync();

            Assert.Equal(expectedError, page.Vm.PolicyNameValueError);
            Assert.Equal(vehiclePolicy ? "" : "Message_FS_Required", page.Vm.VehicleLayoutValueError);
            var askedForDuplicates = Fake.CallsOf(page.Fleet).Contains(nameof(IFleetService.CheckForExistingPolicyWithMatchingName));
            Assert.Equal(!vehiclePolicy && nameLength > 0, askedForDuplicates);
            Assert.Equal(vehiclePolicy, Fake.CallsOf(page.Navigation).Contains(nameof(IMvxNavigationService.Navigate)));
        }

        /// <summary>
        /// The recommended pressure on an axle must lie within the fleet country unit's range:
        /// 0-200 psi, 0-20 bar, 0-2000 kPa.
        /// </summary>
        [Theory]
        [InlineData(PressureUnit.Psi, 200, "")]
        [InlineData(PressureUnit.Psi, 201, "MustBeBetween 0 - 200")]
        [InlineData(PressureUnit.Psi, -1, "MustBeBetween 0 - 200")]
        [InlineData(PressureUnit.Bar, 20, "")]
        [InlineData(PressureUnit.Bar, 20.01, "MustBeBetween 0 - 20")]
        [InlineData(PressureUnit.Kpa, 2000, "")]
        [InlineData(PressureUnit.Kpa, 2001, "MustBeBetween 0 - 2000")]
        public async Task AxlePage_PressureRange_FollowsTheFleetPressureUnit(PressureUnit fleetUnit, double pressure, string expectedError)
        {
            var vm = await AxlePage(fleetUnit, TreadDepthUnit.Millimeters);

            vm.PressureValue = pressure;

            Assert.Equal(expectedError, vm.PressureErrorLabel);
        }

        /// <summary>
        /// The pull point must lie within the fleet country's tread depth range: 0-200 mm,
        /// 0-256 thirty-seconds or 0-8 inches.
        /// </summary>
        [Theory]
        [InlineData(TreadDepthUnit.Millimeters, 200, "")]
        [InlineData(TreadDepthUnit.Millimeters, 200.1, "MustBeBetween 0 - 200")]
        [InlineData(TreadDepthUnit.ThirtySeconds, 256, "")]
        [InlineData(TreadDepthUnit.ThirtySeconds, 257, "MustBeBetween 0 - 256")]
        [InlineData(TreadDepthUnit.Inches, 8, "")]
        [InlineData(TreadDepthUnit.Inches, 8.1, "MustBeBetween 0 - 8")]
        public async Task AxlePage_PullPointRange_FollowsTheFleetTreadDepthUnit(TreadDepthUnit fleetUnit, double pullPoint, string expectedError)
        {
            var vm = await AxlePage(PressureUnit.Psi, fleetUnit);

            vm.PullPointValue = pullPoint;

            Assert.Equal(expectedError, vm.PullPointErrorLabel);
        }

        /// <summary>
        /// Moving on to the next axle needs a pressure and a pull point within range; otherwise
        /// the page stays on the axle and says what is missing or wrong. When it moves, the
        /// values are kept in the first axle's standard.
        /// </summary>
        [Theory]
        [InlineData(32.0, 6.0, true, "", "")]
        [InlineData(null, 6.0, false, "Message_FS_Required", "")]
        [InlineData(32.0, null, false, "", "Message_FS_Required")]
        [InlineData(32.0, 250.0, false, "", "MustBeBetween 0 - 200")]
        [InlineData(null, 250.0, false, "Message_FS_Required", "MustBeBetween 0 - 200")]
        public async Task AxlePage_GoForward_RequiresPressureAndPullPoint(double? pressure, double? pullPoint, bool moves, string pressureError, string pullPointError)
        {
            var vm = await AxlePage(PressureUnit.Psi, TreadDepthUnit.Millimeters);
            vm.PressureValue = pressure;
            vm.PullPointValue = pullPoint;

            vm.GoForwardCommand.Execute();

            Assert.Equal(moves ? "Axle 2" : "Axle 1", vm.Title);
            if (moves)
            {
                var first = vm.PolicyAdapter.VehicleDefaultStandards[0];
                Assert.Equal((pressure, pullPoint), (first.Pressure, first.Pullpoint));
                return;
            }
            Assert.Equal(pressureError, vm.PressureErrorLabel);
            Assert.Equal(pullPointError, vm.PullPointErrorLabel);
        }

        private sealed class Page
        {
            public AddMaintenancePolicyDetailsPageViewModel Vm;
            public IFleetService Fleet;
            public IMvxNavigationService Navigation;
        }

        private static FleetVehicleLayout Layout() => new FleetVehicleLayout
        {
            Id = 70,
            FleetId = FleetId,
            VehicleLayoutId = LayoutId,
            VehicleLayout = new VehicleLayout
            {
                Id = LayoutId,
                Chassis = "4x2",
                AxleDetails = new List<VehicleLayoutAxle>
                {
                    new VehicleLayoutAxle { AxleNumber = 1, VehicleLayoutId = LayoutId },
                    new VehicleLayoutAxle { AxleNumber = 2, VehicleLayoutId = LayoutId }
                }
            }
        };

        private static IResourceLoader ResourceKeys() => Fake.Of<IResourceLoader>(("GetString", a => (string)a[0]));

        /// <summary>The signed-in user works in psi and millimetres.</summary>
        private static IAccountService PsiUser() => Fake.Of<IAccountService>(
            ("get_CurrentUser", _ => new User { PressureUnit = (byte)PressureUnit.Psi, UOMTreadDepth = (byte)TreadDepthUnit.Millimeters }),
            ("get_CurrentUserCultureInfo", _ => CultureInfo.InvariantCulture));

        private static async Task<Page> DetailsPage(PressureUnit fleetUnit, IVehicleDefaults policy, bool nameTaken = false)
        {
            var account = PsiUser();
            var fleet = Fake.Of<IFleetService>(
                (nameof(IFleetService.GetFleetVehicleLayoutsAsync), _ => new List<FleetVehicleLayout> { Layout() }),
                (nameof(IFleetService.GetCountryPressureUnitByFleetIdAsync), _ => fleetUnit),
                (nameof(IFleetService.CheckForExistingPolicyWithMatchingName), _ => nameTaken));
            var navigation = Fake.Of<IMvxNavigationService>((nameof(IMvxNavigationService.Navigate), _ => new PolicyNavigationReturnArgs()));
            var vm = new AddMaintenancePolicyDetailsPageViewModel(ResourceKeys(), navigation, Fake.Of<ISelectableObjectFactory>(),
                Fake.Of<IDialogManager>(), fleet, Fake.Of<IVehicleService>(), new PressureFormatService(account),
                Fake.Of<IPlatformService>(), account);
            vm.Prepare(new AddPolicyNavigationArgs(FleetId, policy));
            await vm.Initialize();
            return new Page { Vm = vm, Fleet = fleet, Navigation = navigation };
        }

        private static async Task<AddMaintenancePolicyAxleDetailsPageViewModel> AxlePage(PressureUnit fleetPressureUnit, TreadDepthUnit fleetTreadDepthUnit)
        {
            var account = PsiUser();
            var resources = ResourceKeys();
            var fleet = Fake.Of<IFleetService>(
                (nameof(IFleetService.GetCountryPressureUnitByFleetIdAsync), _ => fleetPressureUnit),
                (nameof(IFleetService.GetCountryTreadDepthUnitByFleetIdAsync), _ => fleetTreadDepthUnit));
            var policy = new FleetVehicleDefault
            {
                FleetVehicleLayout = Layout(),
                FleetVehicleLayoutId = 70,
                VehicleDefaultStandards = new List<IVehicleStandard>
                {
                    new FleetVehicleDefaultStandard { AxleCode = "1" },
                    new FleetVehicleDefaultStandard { AxleCode = "2" }
                }
            };
            var vm = new AddMaintenancePolicyAxleDetailsPageViewModel(resources, Fake.Of<IDialogManager>(), fleet,
                Fake.Of<IVehicleLayoutUserControlViewModel>(), Fake.Of<IMvxNavigationService>(),
                new PressureFormatService(account), new TreadDepthFormatService(account, resources),
                Fake.Of<IVehicleService>(), Fake.Of<IPlatformService>(), account);
            vm.Prepare(new AddPolicyAxleDetailNavigationArgs(FleetId, policy, false));
            await vm.Initialize();
            return vm;
        }
    }
}
