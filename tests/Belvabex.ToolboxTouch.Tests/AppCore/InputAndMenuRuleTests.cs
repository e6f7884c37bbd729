using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.App.Core;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Tests.Common;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using Xunit;

namespace Belvabex.ToolboxTouch.Tests.AppCore
{
    /// <summary>
    /// What the user may type and where the screens send them: DOT codes on the tyre
    /// registration and scrap screens, the cursor's walk over an axle's inputs in the yard check,
    /// and the main menu built from the user's role features.
    /// </summary>
    public class InputAndMenuRuleTests
    {
        private static readonly IResourceLoader Resources = Fake.Of<IResourceLoader>(("GetString", a => (string)a[0]));

        public InputAndMenuRuleTests()
        {
            var provider = MvxIoCProvider.Initialize();
            if (!provider.CanResolve<IMvxMainThreadAsyncDispatcher>())
                provider.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(new MvxMainThreadAsyncDispatcher());
            // A tyre cell's commands report their use to the analytics service the app registers.
            if (!provider.CanResolve<IAnalyticsService>())
                provider.RegisterSingleton<IAnalyticsService>(Fake.Of<IAnalyticsService>());
        }

        public static IEnumerable<object[]> DotCodes()
        {
            yield return new object[] { "2319", true, 23, 19, null };
            yield return new object[] { "0519", true, 5, 19, null };
            yield return new object[] { "", true, null, null, "DotAgeIncorrect" };
            yield return new object[] { "", false, null, null, null };
            yield return new object[] { "5419", false, null, null, "DoTWeekIncorrect" };
            yield return new object[] { "2399", false, null, null, "DotYearIncorrect" };
            yield return new object[] { "5499", false, null, null, "DotAgeIncorrect" };
            yield return new object[] { "23", false, null, null, "DotYearIncorrect" };
            yield return new object[] { "5317", false, 53, 17, null };
            yield return new object[] { "5318", false, null, null, "DoTWeekIncorrect" };
            var now = DateTime.Now;
            yield return new object[] { "01" + (now.Year + 1 - 2000).ToString("00"), false, null, null, "DotYearIncorrect" };
            var thisWeek = new GregorianCalendar().GetWeekOfYear(now, CalendarWeekRule.FirstFullWeek, DayOfWeek.Sunday);
            if (thisWeek < 52)
                yield return new object[] { (thisWeek + 1).ToString("00") + (now.Year - 2000).ToString("00"), false, null, null, "DoTWeekIncorrect" };
        }

        /// <summary>
        /// A DOT is "WWYY": week 1–52 (53 only in a year that has one), year from 2000 up to this
        /// year, and no week of this year yet to come. An empty DOT is an error only where the
        /// fleet requires it. A bad DOT gives no parts and names the bad half (or both); a good one
        /// gives its parts, which the screens save as year 2000+YY and show again as typed.
        /// </summary>
        [Theory]
        [MemberData(nameof(DotCodes))]
        public void Dot_ParsesWeekAndYear_OrNamesTheBadPart(string dot, bool required, int? week, int? year, string error)
        {
            var dotHelper = new DotHelper(Resources);

            var parsed = dotHelper.ParseDotStringAsDateParts(dot, required);

            Assert.Equal((week, year, error), (parsed.WeekPart, parsed.YearPart, parsed.ErrorMessage));
            if (week != null)
                Assert.Equal(dot, dotHelper.GetDisplayStringForDateParts(parsed.WeekPart, 2000 + parsed.YearPart));
        }

        /// <summary>
        /// A retread cannot be older than its casing: the year counts before the week, the same
        /// week is fine, and a retread DOT that is empty or unreadable is left to its own error.
        /// </summary>
        [Theory]
        [InlineData("2319", "1020", true)]
        [InlineData("2319", "2319", true)]
        [InlineData("2319", "1019", false)]
        [InlineData("0120", "5019", false)]
        [InlineData("2319", "", true)]
        [InlineData("2319", "9919", true)]
        public void RetreadDot_MayNotBeOlderThanTheCasingDot(string casingDot, string retreadDot, bool valid)
        {
            Assert.Equal(valid, new DotHelper(Resources).IsRetreadDotValid(casingDot, retreadDot, true, false));
        }

        /// <summary>
        /// In the yard check the cursor walks an axle side's inputs in the order outer depth, inner
        /// depth, outer pressure, inner pressure, stepping over what the inspection group does not
        /// ask for, a tyre that is not there and a pressure that cannot be taken (inaccessible
        /// valve, auto-inflating axle); stepping back walks the same inputs in reverse.
        /// </summary>
        [Theory]
        [InlineData(true, true, "outer inner", "", "OuterTreadDepth InnerTreadDepth OuterPressure InnerPressure")]
        [InlineData(true, false, "outer inner", "", "OuterPressure InnerPressure")]
        [InlineData(false, true, "outer inner", "", "OuterTreadDepth InnerTreadDepth")]
        [InlineData(true, true, "outer", "", "OuterTreadDepth OuterPressure")]
        [InlineData(true, true, "inner", "", "InnerTreadDepth InnerPressure")]
        [InlineData(true, true, "outer inner", "inner valve inaccessible", "OuterTreadDepth InnerTreadDepth OuterPressure")]
        [InlineData(true, true, "outer inner", "auto-inflating", "OuterTreadDepth InnerTreadDepth")]
        [InlineData(false, false, "outer inner", "", "")]
        public void AxleInputs_AreWalkedInOrder_SkippingThoseNotAskedFor(bool pressureCheck, bool depthCheck, string tyres, string special, string expected)
        {
            var group = new UntrackedVehicleInspectionGroup { PressureCheckNeeded = pressureCheck, PullPointCheckNeeded = depthCheck };
            var cells = tyres.Split(' ').Select(tyre => Cell(group, tyre == "outer",
                inaccessibleValve: special == "inner valve inaccessible" && tyre == "inner",
                autoInflate: special == "auto-inflating")).ToList();
            var axle = AxleHolder.Create(new VehicleLayoutAxle { AxleNumber = 2 }, null, cells);

            var forward = new List<WheelPositionInputPosition>();
            for (var p = axle.NextAvailableInputPosition(WheelPositionInputPosition.PreviousAxle); p != WheelPositionInputPosition.NextAxle && forward.Count < 5; p = axle.NextAvailableInputPosition(p.Value))
                forward.Add(p.Value);
            var backward = new List<WheelPositionInputPosition>();
            for (var p = axle.PreviousAvailableInputPosition(WheelPositionInputPosition.NextAxle); p != WheelPositionInputPosition.PreviousAxle && backward.Count < 5; p = axle.PreviousAvailableInputPosition(p.Value))
                backward.Add(p.Value);

            Assert.Equal(expected, string.Join(" ", forward));
            backward.Reverse();
            Assert.Equal(expected, string.Join(" ", backward));
        }

        /// <summary>
        /// The main menu, in its fixed order, with the screen each entry opens: Profile if any of
        /// its view features is allowed; In Service and Out Service unless their feature is
        /// there and not allowed; Tracker if tyre database or fit-and-remove viewing is allowed;
        /// Yard Check only if allowed. Keys match whatever their case; a user with no entry gets
        /// no menu (so the home page builds it again).
        /// </summary>
        [Theory]
        [InlineData("", "In Service, Out Service")]
        [InlineData("FleetAudit.InSvcTire.View=false", "Out Service")]
        [InlineData("fleetprofile.contact.view=true", "Profile, In Service, Out Service")]
        [InlineData("FleetTracker.TireDB.FitAndRem.View=true FleetAudit.YardCheck.View=true FleetAudit.OutSvcTire.View=false", "In Service, Tracker, Yard Check")]
        [InlineData("FleetTracker.TireDB.TireDB.View=true FleetProfile.General.View=false FleetAudit.YardCheck.View=false", "In Service, Out Service, Tracker")]
        [InlineData("FleetAudit.InSvcTire.View=false FleetAudit.OutSvcTire.View=false", null)]
        public void MainMenu_ShowsTheModulesTheRoleAllows(string features, string expected)
        {
            var roleId = Guid.NewGuid();
            var roleFeatures = features.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Select(f => new UserRoleFeatures { RoleId = roleId, Key = f.Split('=')[0], IsAllowed = bool.Parse(f.Split('=')[1]) })
                .ToList();
            var account = Fake.Of<IAccountService>(
                ("get_CurrentUser", a => new User { RoleId = roleId }),
                ("GetUserRoleFeatureByRoleIdAsync", a => (Guid)a[0] == roleId ? roleFeatures : new List<UserRoleFeatures>()));
            var menu = new ModuleManager();

            menu.Initialize(Resources, account);

            var opens = new Dictionary<string, Type>
            {
                ["Profile"] = typeof(FleetViewPageViewModel), ["In Service"] = typeof(DepotsPageViewModel), ["Out Service"] = typeof(DepotsPageViewModel),
                ["Tracker"] = typeof(TrackerHomeViewModel), ["Yard Check"] = typeof(YardCheckLocationsViewModel),
            };
            var modules = menu.GetModulesForSplitView();
            Assert.Equal(expected, modules == null ? null : string.Join(", ", modules.Select(m => m.ModuleName)));
            foreach (var entry in opens)
                Assert.Equal(expected?.Split(", ").Contains(entry.Key) == true ? entry.Value : null, menu.GetModuleStartupType(entry.Key));
        }

        /// <summary>
        /// The new yard check page offers to share the survey only where the user's role allows
        /// it; a role without that entry, or a user with no role, opens the page without it. A
        /// view bound to CanShareSurvey shows what its last change notice said.
        /// </summary>
        [Theory]
        [InlineData("FleetAudit.YardCheck.ShareWith=true", true, true)]
        [InlineData("FleetAudit.YardCheck.View=true", true, false)]
        [InlineData("FleetAudit.YardCheck.ShareWith=true", false, false)]
        public async System.Threading.Tasks.Task AddYardCheck_OffersSharingOnlyWhereTheRoleAllowsIt(string features, bool hasRole, bool expected)
        {
            var roleId = Guid.NewGuid();
            var roleFeatures = features.Split(' ').Select(f => new UserRoleFeatures { RoleId = roleId, Key = f.Split('=')[0], IsAllowed = bool.Parse(f.Split('=')[1]) }).ToList();
            var account = Fake.Of<IAccountService>(
                ("get_CurrentUser", a => new User { RoleId = hasRole ? roleId : null }),
                ("GetUserRoleFeatureByRoleIdAsync", a => (Guid)a[0] == roleId ? roleFeatures : new List<UserRoleFeatures>()));
            var page = new AddYardCheckPageViewModel(Fake.Of<IMvxNavigationService>(), Resources, Fake.Of<IUntrackedInspectionService>(), account,
                Fake.Of<ICompanyService>(("RetrieveAllCompanies", a => new List<Company>())), Fake.Of<Belvabex.Common.App.Core.ViewModels.Selection.ISelectableObjectFactory>());
            var shown = new List<bool>();
            page.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(page.CanShareSurvey)) shown.Add(page.CanShareSurvey); };
            page.Prepare(new Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.AddYardCheckArgs { DepotId = 1 });

            await page.Initialize();

            Assert.Equal(expected, page.IsAbleToShareSurvey);
            Assert.Equal(expected, shown.Last());
        }

        /// <summary>
        /// An edited yard check shared with a company stays shared when the user leaves the share
        /// picker without Done: by back (the picker's cancelled result) or with no result at all.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async System.Threading.Tasks.Task AddYardCheck_LeavingTheSharePickerKeepsTheShare(bool back)
        {
            var roleId = Guid.NewGuid();
            var account = Fake.Of<IAccountService>(
                ("get_CurrentUser", a => new User { RoleId = roleId }),
                ("GetUserRoleFeatureByRoleIdAsync", a => new List<UserRoleFeatures> { new() { RoleId = roleId, Key = "FleetAudit.YardCheck.ShareWith", IsAllowed = true } }));
            var navigation = Fake.Of<IMvxNavigationService>(("Navigate", a => back ? Belvabex.Common.App.Core.ViewModels.Selection.BaseSelectionResult.CancelledSelectionResult(null) : null));
            var page = new AddYardCheckPageViewModel(navigation, Resources, Fake.Of<IUntrackedInspectionService>(), account,
                Fake.Of<ICompanyService>(("RetrieveAllCompanies", a => new List<Company> { new() { Id = 7, Name = "Partner", IsShareSurvey = true } })),
                new Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.SelectableObjectFactory(Resources));
            page.Prepare(new Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.AddYardCheckArgs
            {
                DepotId = 1,
                UntrackedVehicleInspectionGroup = new UntrackedVehicleInspectionGroup { Id = 5, FleetDepotId = 1, Date = DateTime.Today, ShareWithCompanyId = 7 },
            });
            await page.Initialize();

            await ((MvvmCross.Commands.IMvxAsyncCommand)page.ShareSurveyCommand).ExecuteAsync();

            Assert.Equal(7, page.UntrackedVehicleInspectionGroup.ShareWithCompanyId);
            Assert.Equal("Partner", page.SelectedCompanyToShareSurveyWith?.Name);
        }

        /// <summary>
        /// Typing in the option picker's search box narrows its options to those whose text
        /// holds what was typed, whatever its case.
        /// </summary>
        [Fact]
        public void SearchPicker_NarrowsItsOptionsAsTheUserTypes()
        {
            var picker = new SearchViewModel(Fake.Of<MvvmCross.Plugin.Messenger.IMvxMessenger>(), Fake.Of<ISessionService>(), Fake.Of<IMvxNavigationService>());
            picker.Initialize(new List<Belvabex.ToolboxTouch.Domain.SearchViewHelper>
            {
                new() { Id = 1, Value = "TRK-001", Key = "VEHICLES" }, new() { Id = 2, Value = "TRK-002", Key = "VEHICLES" }, new() { Id = 3, Value = "TPMS-003", Key = "VEHICLES" },
            });

            picker.Searchstring = "trk";

            Assert.Equal(new[] { "TRK-001", "TRK-002" }, picker.FilteredCollectionList.Select(i => i.Value));
        }

        /// <summary>
        /// The Out Service tab's location list binds its empty-list text as soon as it is shown,
        /// before the fleet's depots have loaded: it then says there are no locations.
        /// </summary>
        [Fact]
        public void OutServiceLocations_SayNoLocationsUntilTheDepotsHaveLoaded()
        {
            var locations = new ScrappedInspectionLocationsViewModel(Fake.Of<IFleetService>(), Resources, Fake.Of<IMvxNavigationService>());

            Assert.Equal("NoLocations", locations.EmptyDepotsText);
        }

        private static InspectionDetailCellViewModel Cell(UntrackedVehicleInspectionGroup group, bool outer, bool inaccessibleValve, bool autoInflate)
        {
            return new InspectionDetailCellViewModel(Resources, Fake.Of<IMvxNavigationService>(), Fake.Of<IAccountService>(), Fake.Of<IMasterService>(),
                Fake.Of<IPressureFormatService>(), Fake.Of<ITreadDepthFormatService>(), Fake.Of<IDialogManager>())
            {
                InspectionGroup = group,
                MountingPosition = new VehicleLayoutMountingPosition { MountingPositionCode = outer ? "2LO" : "2LI", AxleNumber = 2, IsOuterTire = outer },
                InspectionDetail = new UntrackedInspectionDetail { MountingPositionCode = outer ? "2LO" : "2LI", InAccessibleValve = inaccessibleValve },
                AxleDetail = new VehicleAxleDetail { AutoInflation = autoInflate },
            };
        }
    }
}
