/*
 * Builds the app's module menu from the signed-in user's role features. Initialize stores the
 * resource loader and awaits SetUp, which fetches the feature list once and runs five visibility
 * checks; each passing check adds one Module to _modules under its module name. The add methods
 * read resourceLoader, so they depend on Initialize having set it first. GetModuleStartupType,
 * GetAllModuleInfo, GetModulesForSplitView and ResetIconsWhite all read _modules and handle it
 * being null. ResetModuleManager clears the dictionary and the flag so the menu can be rebuilt for
 * another user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.Models;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core
{
    public class ModuleManager : IModuleManager
    {
        /// <summary>
        /// Keyed by module name ("Profile", "In Service", "Out Service", "Tracker", "Yard Check").
        /// It stays null until a visible module is added, so a user with no visible modules leaves
        /// it null rather than empty.
        /// </summary>
        public Dictionary<string, Module> _modules;
        /// <summary>
        /// Assigned only in Initialize; every Add*Module method reads it to build its caption.
        /// </summary>
        IResourceLoader resourceLoader { get; set; }
        public bool IsInitialized { get; set; }

        /// <summary>
        /// Runs setup only on the first call; later calls are ignored until something sets
        /// IsInitialized back to false, as ResetModuleManager does. The returned task ends once
        /// the modules are built.
        /// </summary>
        public async Task Initialize(IResourceLoader _resourceLoader, IAccountService accountService)
        {
            if (IsInitialized)
            {
                return;
            }
            resourceLoader = _resourceLoader;
            await SetUp(accountService);
            IsInitialized = true;
        }

        /// <summary>
        /// Keeps at most the first seven characters: "Tracker Home" becomes "Tracker", and a
        /// five-character label is returned unchanged.
        /// </summary>
        string TrimNavigationLabel(string Label)
        {
            return Label.Length >= 7 ? Label.Substring(0, 7) : Label;
        }

        /// <summary>
        /// Initialize awaits this, so _modules is built before IsInitialized is set. Any exception,
        /// including a null RoleId, is swallowed and leaves the menu empty.
        /// </summary>
        async Task SetUp(IAccountService _accountService)
        {
            if (_accountService.CurrentUser != null)
            {
                try
                {
                    // All five visibility checks below share this one feature list, so it is
                    // fetched only once per setup.
                    List<UserRoleFeatures> FeatureList = await _accountService.GetUserRoleFeatureByRoleIdAsync(_accountService.CurrentUser.RoleId.Value);

                    // The checks run in this order inside the try. If any check or add throws, the
                    // modules added before it stay in _modules and the later ones are skipped.
                    AddModule(() => IsProfileVisible(FeatureList), AddProfileModule);
                    AddModule(() => IsInstaVisible(FeatureList), AddInstaModule);
                    AddModule(() => IsOostaVisible(FeatureList), AddOostaModule);
                    AddModule(() => IsTrackerVisible(FeatureList), AddTrackerModule);
                    AddModule(() => IsYardCheckVisible(FeatureList), AddYardCheckModule);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Creates the dictionary only when a module is actually visible, which is why _modules can
        /// still be null after a successful setup.
        /// </summary>
        void AddModule(Func<bool> isModuleVisible, Action addModule)
        {
            if (isModuleVisible())
            {
                if (_modules == null)
                {
                    _modules = new Dictionary<string, Module>();
                }
                addModule();
            }
        }

        /// <summary>
        /// Hidden by default. The key is matched without regard to case, the first match decides,
        /// and a missing key leaves the module hidden.
        /// </summary>
        bool IsYardCheckVisible(IEnumerable<UserRoleFeatures> featureList)
        {
            bool visible = false;
            var yardCheckFeature = featureList.FirstOrDefault(a => a.Key.ToLower() == "FleetAudit.YardCheck.View".ToLower());
            if (yardCheckFeature != null)
            {
                visible = yardCheckFeature.IsAllowed;
            }
            return visible;
        }

        void AddYardCheckModule()
        {
            var module = new Module
            {
                ModuleName = "Yard Check",
                ColorName = "Transparent",
                Caption = TrimNavigationLabel(resourceLoader.GetString("YardCheck").Trim()),
                StartupViewModelType = typeof(YardCheckLocationsViewModel),
                DisplayedImage = "TrackerIcon"
            };
            // Dictionary.Add throws if the key is already present. Inside SetUp, that exception is
            // caught, and adding stops at this module.
            _modules.Add("Yard Check", module);
        }

        bool IsTrackerVisible(IEnumerable<UserRoleFeatures> featureList)
        {
            // A missing key gives false through the ?. and == true pattern. Either permission
            // alone is enough to show Tracker.
            var existingRecords = featureList.FirstOrDefault(a => a.Key.ToLower() == "FleetTracker.TireDB.TireDB.View".ToLower())?.IsAllowed == true;
            var newRecords = featureList.FirstOrDefault(a => a.Key.ToLower() == "FleetTracker.TireDB.FitAndRem.View".ToLower())?.IsAllowed == true;
            return existingRecords || newRecords;
        }

        void AddTrackerModule()
        {
            var module = new Module
            {
                ModuleName = "Tracker",
                ColorName = "Transparent",
                Caption = TrimNavigationLabel(resourceLoader.GetString("NavTracker").Trim()),
                StartupViewModelType = typeof(TrackerHomeViewModel),
                DisplayedImage = "TrackerIcon"
            };
            _modules.Add("Tracker", module);
        }

        bool IsOostaVisible(IEnumerable<UserRoleFeatures> featureList)
        {
            var accessOutSvcTire = featureList.FirstOrDefault(a => a.Key.ToLower() == "FleetAudit.OutSvcTire.View".ToLower());
            // The default is the reverse of Tracker and Yard Check: with no matching key the
            // module is shown, and it is hidden only when the key is present and not allowed.
            return accessOutSvcTire == null || accessOutSvcTire.IsAllowed;
        }

        void AddOostaModule()
        {
            var module = new Module
            {
                ModuleName = "Out Service",
                ColorName = "Transparent",
                Caption = TrimNavigationLabel(resourceLoader.GetString("NavQuickChecksScraps").Trim()),
                StartupViewModelType = typeof(DepotsPageViewModel),
                DisplayedImage = "OOSTAIcon"
            };
            _modules.Add("Out Service", module);
        }

        bool IsInstaVisible(IEnumerable<UserRoleFeatures> featureList)
        {
            var accessInSvcTire = featureList.FirstOrDefault(a => a.Key.ToLower() == "FleetAudit.InSvcTire.View".ToLower());
            // As with Out Service, a missing key means visible.
            return accessInSvcTire == null || accessInSvcTire.IsAllowed;
        }

        void AddInstaModule()
        {
            // Both In Service and Out Service open DepotsPageViewModel; only their name, caption
            // and icon differ.
            var module = new Module
            {
                ModuleName = "In Service",
                ColorName = "Transparent",
                Caption = TrimNavigationLabel(resourceLoader.GetString("NavQuickChecksOnVehicle").Trim()),
                StartupViewModelType = typeof(DepotsPageViewModel),
                DisplayedImage = "InserviceIcon"
            };
            _modules.Add("In Service", module);
        }

        bool IsProfileVisible(IEnumerable<UserRoleFeatures> FeatureList)
        {
            bool isVisible;
            bool general = FeatureList.FirstOrDefault(a => a.Key.ToLower() == "FleetProfile.General.View".ToLower())?.IsAllowed == true;
            bool location = FeatureList.FirstOrDefault(a => a.Key.ToLower() == "FleetProfile.Location.View".ToLower())?.IsAllowed == true;
            bool contacts = FeatureList.FirstOrDefault(a => a.Key.ToLower() == "FleetProfile.Contact.View".ToLower())?.IsAllowed == true;
            bool newTire = FeatureList.FirstOrDefault(a => a.Key.ToLower() == "FleetProfile.Tire.NewTire.View".ToLower())?.IsAllowed == true;
            bool retreadTire = FeatureList.FirstOrDefault(a => a.Key.ToLower() == "FleetProfile.Tire.Retread.View".ToLower())?.IsAllowed == true;
            bool vlView = FeatureList.FirstOrDefault(a => a.Key.ToLower() == "FleetProfile.Vehicle.VehicleLayout.View".ToLower())?.IsAllowed == true;
            bool vehProfile = FeatureList.FirstOrDefault(a => a.Key.ToLower() == "FleetProfile.Vehicle.View".ToLower())?.IsAllowed == true;
            bool activitySummaryView = FeatureList.FirstOrDefault(a => a.Key.ToLower() == "FleetProfile.Activity.View".ToLower())?.IsAllowed == true;

            // Any one of the eight Profile permissions is enough. For example, only
            // "FleetProfile.Contact.View" allowed still makes Profile visible.
            isVisible = general || location || contacts || newTire || retreadTire || vlView || vehProfile || activitySummaryView;
            return isVisible;
        }

        void AddProfileModule()
        {
            var module = new Module
            {
                ModuleName = "Profile",
                ColorName = "Transparent",
                Caption = TrimNavigationLabel(resourceLoader.GetString("NavFleetProfile").Trim()),
                StartupViewModelType = typeof(FleetViewPageViewModel),
                DisplayedImage = "ProfileIcon"
            };
            _modules.Add("Profile", module);
        }

        /// <summary>
        /// Returns null both before the menu is built and for unknown names. A null moduleName
        /// reaches ContainsKey, which throws ArgumentNullException, but only once _modules exists.
        /// </summary>
        public Type GetModuleStartupType(string moduleName)
        {
            if (_modules == null)
            {
                return null;
            }
            else if (_modules.ContainsKey(moduleName))
            {
                return _modules[moduleName].StartupViewModelType;
            }
            else
            {
                return null;
            }
        }

        public IEnumerable<Module> GetAllModuleInfo()
        {
            // Returns an empty sequence when _modules is null, as it is before setup completes or
            // after ResetModuleManager.
            return _modules?.Values ?? Enumerable.Empty<Module>();
        }

        /// <summary>
        /// Copies the dictionary so the returned Values view is not affected by later adds to
        /// _modules or by a reset. The Module objects are still shared, so icon changes made by
        /// ResetIconsWhite show up here too. Unlike GetAllModuleInfo, this returns null when there
        /// are no modules.
        /// </summary>
        public IEnumerable<Module> GetModulesForSplitView()
        {
            if (_modules != null)
            {
                var _mod = new Dictionary<string, Module>(_modules);
                return _mod.Values;
            }
            return null;
        }

        /// <summary>
        /// Looks up each icon by the module's ModuleName, not by its dictionary key; both use the
        /// same strings here.
        /// </summary>
        public void ResetIconsWhite()
        {
            // change all modules icons to their white versions
            if (_modules == null)
            {
                return;
            }
            foreach (var mod in _modules)
            {
                var whiteIcon = GetWhiteDisplayIcon(mod.Value.ModuleName);
                if (!string.IsNullOrEmpty(whiteIcon))
                {
                    mod.Value.DisplayedImage = whiteIcon;
                }
                else
                {
                    // no white icon, keep the original icon.
                    mod.Value.DisplayedImage = mod.Value.DisplayedImage;
                }
            }
        }

        /// <summary>
        /// Any name not listed, including "Yard Check", gives an empty string, and ResetIconsWhite
        /// then leaves that module's icon as it is.
        /// </summary>
        string GetWhiteDisplayIcon(string moduleName)
        {
            var whiteIcon = string.Empty;
            switch (moduleName)
            {
                case "In Service":
                    whiteIcon = "InserviceIcon";
                    break;
                case "Profile":
                    whiteIcon = "ProfileIcon";
                    break;
                case "Out Service":
                    whiteIcon = "OOSTAIcon";
                    break;
                case "Tracker":
                    whiteIcon = "TrackerIcon";
                    break;
            }
            return whiteIcon;
        }

        public void ResetModuleManager()
        {
            // Clears the menu and IsInitialized, so a later Initialize call rebuilds it.
            _modules = null;
            IsInitialized = false;
        }
    }
}
