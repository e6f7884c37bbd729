/*
 * Runs the main screen: a side drawer menu, a bottom tab bar and an options menu around one
 * fragment container whose content follows the selected module. OnCreate sets up the drawer and
 * tab bar and subscribes to three view-model events. It then waits for the view model's
 * initialization task, loads the fragment for the current tab and applies bindings. A tab tap maps
 * the tab's displayed title back to a module key, stores the chosen tab in the shared
 * Statics.menuOrder, asks the view model to navigate and swaps the fragment; LoadFragment and
 * ReloadBottonNavigationView both read that shared value.
 */
using System;
using System.Linq;
using AndroidX.AppCompat.Widget;
using Android.OS;
using Android.Views;
using Google.Android.Material.BottomNavigation;
using AndroidX.DrawerLayout.Widget;
using Google.Android.Material.Navigation;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Bindings;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Fragments;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Belvabex.ToolboxTouch.Droid.App.Utilities;
using MvvmCross.Binding.BindingContext;
using Refractored.Controls;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Android.Content.PM;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.App.Core.Messages;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Droid.App.Fragments.YardCheck;
using Belvabex.ToolboxTouch.Droid.App.Fragments.ScrappedInspection;
using Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker;
using Android.Content;
using Android.Net;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.App.Core.Enums;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
    /// <summary>
    /// Orientation and screen-size changes are declared as handled by the activity, so rotation
    /// does not recreate it; the orientation itself is set in code per module.
    /// </summary>
    [Android.App.Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class MainPageActivity : BaseActivity<MainPageViewModel>
    {
        /// <summary>
        /// Tab bar whose item titles come from ViewModel.TabTitles; items for modules absent from
        /// ViewModel.ModuleInfo are removed from its menu.
        /// </summary>
        private BottomNavigationView bottomBar;
        private DrawerLayout drawerLayout;
        private NavigationView navigationView;
        /// <summary>
        /// Kept from OnCreateOptionsMenu so item visibility can be changed later; while it is still
        /// null, visibility updates do nothing through the null-conditional calls.
        /// </summary>
        private IMenu optionsMenu;

        /// <summary>
        /// Because this is async void, control returns to Android at the await. The fragment load
        /// and the bindings run later, once the view model's initialization task finishes. Views
        /// and handlers are set up before the await so they exist when that continuation runs.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(null);

            SetContentView(Resource.Layout.view_mainpage_activity);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayoutMainPage);
            navigationView = FindViewById<NavigationView>(Resource.Id.navigationViewMainPage);

            this.TrySetActionBarWithFontAwesomeHomeIcon(ViewModel.HamburgerMenuIcon);

            InitializeNavigationView();

            InitializeBottomBar();

            // These three subscriptions are removed in OnDestroy with the same handler methods.
            ViewModel.onViewChanged += ViewModelOnViewRequest;
            ViewModel.onComposeEmailRequest += ViewModelOnComposeEmailRequest;
            ViewModel.onNavigationMessage += ViewModelOnNavigationMessage;

            // Starts in portrait; later tab changes set the orientation per module in
            // NavigateTranslate.
            RequestedOrientation = ScreenOrientation.Portrait;

            await HandleViewModelLoaded();

            // Runs only after the initialization task has completed and the first fragment has
            // been placed.
            SetBindings();
        }

        /// <summary>
        /// Back presses are consumed with no action, and the base handler is never called.
        /// </summary>
        public override void OnBackPressed()
        {
            return;
        }

        /// <summary>
        /// Inflates the options menu, gives the sync item a glyph icon, and applies the view
        /// model's visibility flags at once, so the first display of the menu already reflects
        /// them.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            optionsMenu = menu;
            MenuInflater.Inflate(Resource.Menu.mainpage_option_menu, menu);

            // The sync icon is drawn from a glyph string tinted white rather than from a drawable
            // resource.
            IMenuItem mnIcon = menu.FindItem(Resource.Id.mi_tirematics_sync);
            mnIcon.SetIconDrawable(this, "\uF021", Resource.Color.white);
            UpdateOptionsMenuItemsVisibility();

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Home opens the drawer from the start edge, and the other items forward to view-model
        /// commands. The sync command's task is started without being awaited, so the base call
        /// runs straight after it.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {

            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    drawerLayout.OpenDrawer(AndroidX.Core.View.GravityCompat.Start);
                    break;
                case Resource.Id.mi_edit:
                    ViewModel.AddCommand.Execute();
                    break;
                case Resource.Id.mi_add:
                    ViewModel.AddCommand.Execute();
                    break;
                case Resource.Id.mi_tirematics_mapping:
                    ViewModel.GoToTMSensorMappingCommand.Execute();
                    break;
                case Resource.Id.mi_tirematics_sync:                    
                    ViewModel.TrackerHomeViewModel.SyncCommand.ExecuteAsync(null);
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Detaches every handler attached during creation before base teardown, so view-model
        /// events raised later no longer reach this activity.
        /// </summary>
        protected override void OnDestroy()
        {
            bottomBar.NavigationItemSelected -= NavigationView_NavigationItemSelected;
            navigationView.NavigationItemSelected -= NavigationView_NavigationItemSelected;
            ViewModel.onViewChanged -= ViewModelOnViewRequest;
            ViewModel.onComposeEmailRequest -= ViewModelOnComposeEmailRequest;
            ViewModel.onNavigationMessage -= ViewModelOnNavigationMessage;
            base.OnDestroy();
        }

        /// <summary>
        /// Binds the page title and the drawer header's name, location and image to the view model.
        /// The image uses the BindBitmap extension target instead of a plain property.
        /// </summary>
        private void SetBindings()
        {
            var set = this.CreateBindingSet<MainPageActivity, MainPageViewModel>();
            set.Bind<TextView>(FindViewById<TextView>(Resource.Id.tvPageTitle))
                .For(control => control.Text)
                .To(vm => vm.PageTitleFull);
            set.Bind<TextView>(FindViewById<TextView>(Resource.Id.tvProfileName))
                .For(control => control.Text)
                .To(vm => vm.HamburgerFullName);
            set.Bind<TextView>(FindViewById<TextView>(Resource.Id.tvProfileLocation))
                .For(control => control.Text)
                .To(vm => vm.HamburgerLocation);
            set.Bind<CircleImageView>(FindViewById<CircleImageView>(Resource.Id.ivProfileImage))
                .For(control => control.BindBitmap())
                .To(vm => vm.HamburgerImage);
            set.Apply();
        }
        private void ViewPager_PageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            IMenuItem menuItem = bottomBar.Menu.GetItem(e.Position);
            bottomBar.SelectedItemId = menuItem.ItemId;
        }
        /// <summary>
        /// The displayed title is the only link from a tapped tab back to its module, so it is
        /// translated to a key before the fragment for that key is loaded.
        /// </summary>
        private void NavigationView_NavigationItemSelected(object sender, BottomNavigationView.NavigationItemSelectedEventArgs e)
        {
            NavigateTranslate(e.Item.TitleFormatted.ToString());
            LoadFragment();
        }

        /// <summary>
        /// Finds the TabTitles entry whose value equals the tapped title and switches on its key.
        /// Example: if the tracker tab shows the title T, the entry with value T has key "Tracker",
        /// so menuOrder becomes TRACKER and the view model navigates to "Tracker". Single needs
        /// exactly one matching title, so duplicate or unmatched titles make it throw.
        /// </summary>
        private void NavigateTranslate(string pageModule)
        {
            switch (ViewModel.TabTitles.Single(t => t.Value == pageModule).Key)
            {
                // Each case stores the tab in the shared Statics.menuOrder, which LoadFragment
                // reads next, and clears the remembered depot before navigating.
                case "Profile":
                    Statics.menuOrder = FleetBottomNavigationItem.PROFILE;
                    NavigationHelper.LastSelectedDepot = null;
                    ViewModel.Navigate("Profile");
                    break;
                case "In Service":
                    Statics.menuOrder = FleetBottomNavigationItem.INSTA;
                    NavigationHelper.LastSelectedDepot = null;
                    ViewModel.Navigate("In Service");
                    break;
                case "Out Service":
                    Statics.menuOrder = FleetBottomNavigationItem.OOSTA;
                    NavigationHelper.LastSelectedDepot = null;
                    ViewModel.Navigate("Out Service");
                    break;
                case "Tracker":
                    Statics.menuOrder = FleetBottomNavigationItem.TRACKER;
                    NavigationHelper.LastSelectedDepot = null;
                    ViewModel.Navigate("Tracker");
                    break;
                case "Yard Check":
                    Statics.menuOrder = FleetBottomNavigationItem.YARDCHECK;
                    NavigationHelper.LastSelectedDepot = null;
                    ViewModel.Navigate("Yard Check");
                    break;
            }

            // Every module other than "In Service" is shown in portrait; "In Service" switches to
            // landscape.
            if (ViewModel.ModuleName != "In Service")
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }
            else
            {
                RequestedOrientation = ScreenOrientation.Landscape;
            }
        }

        /// <summary>
        /// Checks the tab-bar item that matches Statics.menuOrder, so the bar shows the module
        /// restored at start. A null view or menu, or an item no longer in the menu, is skipped
        /// through the null-conditional calls.
        /// </summary>
        public void ReloadBottonNavigationView(BottomNavigationView view)
        {
            void SelectMenuItem(int resId)
            {
                view?.Menu?.FindItem(resId)?.SetChecked(true);
            }
            
            switch (Statics.menuOrder)
            {
                case FleetBottomNavigationItem.PROFILE:
                    SelectMenuItem(Resource.Id.bottomNav_profile);
                    break;
                case FleetBottomNavigationItem.INSTA:
                    SelectMenuItem(Resource.Id.bottomNav_inservice);
                    break;
                case FleetBottomNavigationItem.OOSTA:
                    SelectMenuItem(Resource.Id.bottomNav_outservice);
                    break;
                case FleetBottomNavigationItem.TRACKER:
                    SelectMenuItem(Resource.Id.bottomNav_tracker);
                    break;
                case FleetBottomNavigationItem.YARDCHECK:
                    SelectMenuItem(Resource.Id.bottomNav_yardcheck);
                    break;
            }
        }

        /// <summary>
        /// Builds the fragment for Statics.menuOrder from that module's child view model and puts
        /// it in the main container. If the child view model is null, or menuOrder matches no case,
        /// nothing is replaced and the current content stays.
        /// </summary>
        private void LoadFragment()
        {
            // Any exception from a fragment constructor or from the transaction ends the method
            // without changing the screen.
            try
            {
                Fragment fragment = null;
                switch (Statics.menuOrder)
                {
                    case FleetBottomNavigationItem.PROFILE:
                        if (ViewModel.GeneralViewModel != null)
                        {
                            fragment = new FleetViewPageView(ViewModel.GeneralViewModel);
                        }
                        break;
                    case FleetBottomNavigationItem.INSTA:
                        if (ViewModel.InserviceViewModel != null)
                        {
                            fragment = new DepotsPageView(ViewModel.InserviceViewModel);
                        }
                        break;
                    case FleetBottomNavigationItem.OOSTA:
                        if (ViewModel.ScrappedInspectionLocationsViewModel != null)
                        {
                            fragment = new ScrappedInspectionLocationsFragment(ViewModel.ScrappedInspectionLocationsViewModel);
                        }
                        break;
                    case FleetBottomNavigationItem.TRACKER:
                        if (ViewModel.TrackerHomeViewModel != null)
                        {
                            fragment = new TrackerHomeFragment(ViewModel.TrackerHomeViewModel);
                        }
                        break;
                    case FleetBottomNavigationItem.YARDCHECK:
                        if (ViewModel.YardCheckLocationsViewModel != null)
                        {
                            fragment = new YardCheckLocationsFragment(ViewModel.YardCheckLocationsViewModel);
                        }
                        break;
                }

                if (fragment == null)
                    return;

                // Replace removes whatever fragment holds the container. The fixed tag lets the
                // current page be found as "MainContainer", and each load adds a back-stack entry.
                SupportFragmentManager.BeginTransaction()
                 .Replace(Resource.Id.mainPageView, fragment, "MainContainer")
                 .AddToBackStack(null)
                 .Commit();
            }
            catch (Exception) { }

        }

        private void ViewModelOnComposeEmailRequest(object sender, EventArgs e)
        {
            OpenEmail("support@helpdesk.example", "");
        }

        /// <summary>
        /// Waits on the view model's initialization task, then loads the fragment and checks the
        /// tab for the stored menuOrder. This way the child view models that LoadFragment reads are
        /// read only after initialization.
        /// </summary>
        private async Task HandleViewModelLoaded()
        {
            await ViewModel.InitializeTask.TaskCompleted;
            LoadFragment();
            ReloadBottonNavigationView(bottomBar);
        }

        /// <summary>
        /// Re-applies the options-menu visibility flags each time the view model reports a
        /// navigation message.
        /// </summary>
        private void ViewModelOnNavigationMessage(PageDetailMessage pageDetailMessage)
        {
            UpdateOptionsMenuItemsVisibility();
        }

        /// <summary>
        /// Only the "INSERVICEINSPECTION" request is handled; it swaps in the vehicles fragment
        /// with the same tag and back-stack handling as LoadFragment. Any other value is ignored.
        /// </summary>
        private void ViewModelOnViewRequest(string view)
        {
            if (view == "INSERVICEINSPECTION")
            {
                Fragment fragment = new VehiclesPageViewFragment(ViewModel.VehiclesPageViewModel);
                SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.mainPageView, fragment, "MainContainer")
                    .AddToBackStack(null)
                    .Commit();
            }
        }

        /// <summary>
        /// This drawer handler shares its name with the tab handler but is a separate overload,
        /// chosen by event-args type. The item is marked checked first. Change-fleet is awaited,
        /// while the other commands are only started. The drawer closes in every case once the
        /// switch ends.
        /// </summary>
        private async void NavigationView_NavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            e.MenuItem.SetChecked(true);
            switch (e.MenuItem.ItemId)
            {
                case Resource.Id.navigation_changeFleet:
                    await ViewModel.GoHomeCommand.ExecuteAsync();
                    break;

                case Resource.Id.navigation_uploadAll:
                    ViewModel.HamburgerUploadFleet.Execute();
                    break;

                case Resource.Id.navigation_downloadFleet:
                    ViewModel.HamburgerRefreshFleet.Execute();
                    break;

                case Resource.Id.navigation_setting:
                    ViewModel.HamburgerSettingNavigation.Execute();
                    break;

                case Resource.Id.navigation_support:
                    ViewModel.HamburgerSupportCommand.Execute();
                    break;

                case Resource.Id.navigation_logout:
                    ViewModel.HamburgerLogoutCommand.Execute();
                    break;
            }
            drawerLayout.CloseDrawers();
        }

        #region Initialize

        /// <summary>
        /// The handler is attached and titles are set before any items are removed; removal reads
        /// ViewModel.ModuleInfo at this point, before initialization has been awaited.
        /// </summary>
        private void InitializeBottomBar()
        {
            bottomBar = FindViewById<BottomNavigationView>(Resource.Id.bottomBar);            

            bottomBar.NavigationItemSelected += NavigationView_NavigationItemSelected;            
            BottomNavigationViewExtensionMethods.SetShiftMode(bottomBar, false, false);
            SetTabMenuTitles();
            UpdateBottomBarItemsVisibility();
        }

        /// <summary>
        /// Gives each tab item the title stored under its module key. NavigateTranslate later
        /// matches these titles back to the same five keys, so the two must stay in step.
        /// </summary>
        private void SetTabMenuTitles()
        {
            var profileMenu = bottomBar.Menu.FindItem(Resource.Id.bottomNav_profile);
            var inServiceMenu = bottomBar.Menu.FindItem(Resource.Id.bottomNav_inservice);
            var outServiceMenu = bottomBar.Menu.FindItem(Resource.Id.bottomNav_outservice);
            var trackerMenu = bottomBar.Menu.FindItem(Resource.Id.bottomNav_tracker);
            var yardCheckMenu = bottomBar.Menu.FindItem(Resource.Id.bottomNav_yardcheck);

            profileMenu.SetTitle(ViewModel.TabTitles["Profile"]);
            inServiceMenu.SetTitle(ViewModel.TabTitles["In Service"]);
            outServiceMenu.SetTitle(ViewModel.TabTitles["Out Service"]);
            trackerMenu.SetTitle(ViewModel.TabTitles["Tracker"]);
            yardCheckMenu.SetTitle(ViewModel.TabTitles["Yard Check"]);
        }

        /// <summary>
        /// Removes each tab whose module name does not appear in ModuleInfo. Example: if ModuleInfo
        /// lists only "Profile" and "Tracker", the in-service, out-of-service and yard-check items
        /// are removed, leaving two tabs. Later calls do not re-add removed items, and when
        /// ModuleInfo is null nothing is removed.
        /// </summary>
        private void UpdateBottomBarItemsVisibility()
        {
            if (bottomBar == null || ViewModel.ModuleInfo == null)
                return;

            bool profileModule = ViewModel.ModuleInfo.Any(m => m.ModuleName.Equals("Profile"));
            bool inSerivceModule = ViewModel.ModuleInfo.Any(m => m.ModuleName.Equals("In Service"));
            bool outSerivceModule = ViewModel.ModuleInfo.Any(m => m.ModuleName.Equals("Out Service"));
            bool trackerModule = ViewModel.ModuleInfo.Any(m => m.ModuleName.Equals("Tracker"));
            bool yardCheckModule = ViewModel.ModuleInfo.Any(m => m.ModuleName.Equals("Yard Check"));

            if (!profileModule) bottomBar?.Menu.RemoveItem(Resource.Id.bottomNav_profile);
            if (!inSerivceModule) bottomBar?.Menu.RemoveItem(Resource.Id.bottomNav_inservice);
            if (!outSerivceModule) bottomBar?.Menu.RemoveItem(Resource.Id.bottomNav_outservice);
            if (!trackerModule) bottomBar?.Menu.RemoveItem(Resource.Id.bottomNav_tracker);
            if (!yardCheckModule) bottomBar?.Menu.RemoveItem(Resource.Id.bottomNav_yardcheck);
        }

        /// <summary>
        /// Picks the drawer text style from the selected theme, inflates the drawer menu, titles
        /// its items and then attaches the handler. Removing the handler before adding it keeps a
        /// single subscription if this runs again.
        /// </summary>
        private void InitializeNavigationView()
        {
            int style = ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Dark ? Resource.Style.NavigationDrawerTextStyle : Resource.Style.NavigationDrawerTextStyleDark;
            navigationView?.InflateMenu(Resource.Menu.home_navigation_menu_item);
            SetNavigationViewItemsTitle();
            navigationView?.SetItemTextAppearance(style);

            navigationView.NavigationItemSelected -= NavigationView_NavigationItemSelected;
            navigationView.NavigationItemSelected += NavigationView_NavigationItemSelected;
        }

        /// <summary>
        /// Titles come from the view model's string indexer by key; an item missing from the menu
        /// is skipped.
        /// </summary>
        private void SetNavigationViewItemsTitle()
        {
            navigationView?.Menu?.FindItem(Resource.Id.navigation_changeFleet)
                ?.SetTitle(ViewModel["ChangeFleet"]);
            navigationView?.Menu?.FindItem(Resource.Id.navigation_downloadFleet)
                ?.SetTitle(ViewModel["DownloadFleet"]);
            navigationView?.Menu?.FindItem(Resource.Id.navigation_uploadAll)
                ?.SetTitle(ViewModel["UploadAll"]);
            navigationView?.Menu?.FindItem(Resource.Id.navigation_setting)
                ?.SetTitle(ViewModel["lblSetting"]);
            navigationView?.Menu?.FindItem(Resource.Id.navigation_support)
                ?.SetTitle(ViewModel["ContactSupport"]);
            navigationView?.Menu?.FindItem(Resource.Id.navigation_logout)
                ?.SetTitle(ViewModel["Logout"]);
        }

        /// <summary>
        /// Each options item follows one view-model flag; the sync item follows the tracker view
        /// model's fleet-refresh flag.
        /// </summary>
        private void UpdateOptionsMenuItemsVisibility()
        {
            optionsMenu?.FindItem(Resource.Id.mi_edit)?.SetVisible(ViewModel.EditVisibility);
            optionsMenu?.FindItem(Resource.Id.mi_add)?.SetVisible(ViewModel.AddVisibility);
            optionsMenu?.FindItem(Resource.Id.mi_tirematics_mapping)?.SetVisible(ViewModel.TirematicsVisibility);
            optionsMenu?.FindItem(Resource.Id.mi_tirematics_sync)?.SetVisible(ViewModel.TrackerHomeViewModel.IsFleetRefreshVisible);
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Builds a mailto URI with an encoded subject and body and offers it through a chooser.
        /// Example: an empty body encodes to an empty string, so the URI ends in "&amp;body=". If
        /// no app can handle the intent, a short toast is shown; any other exception ends the
        /// method with no message.
        /// </summary>
        private void OpenEmail(string recipientEmail, string messageBody)
        {
            var uriText = "mailto:" + recipientEmail + "?" +
                            "subject=" + Android.Net.Uri.Encode("Belvabex Support") +
                            "&body=" + Android.Net.Uri.Encode(messageBody);

            var emailIntent = new Intent(Intent.ActionSendto); //open email apps only
            emailIntent.SetType("message/rfc822"); //set email type
            emailIntent.SetData(Android.Net.Uri.Parse(uriText));

            try
            {
                StartActivity(Intent.CreateChooser(emailIntent, "Send mail"));
            }
            catch (ActivityNotFoundException)
            {
                Toast.MakeText(this, "There are no email clients installed.", ToastLength.Short).Show();
            }
            catch (Exception)
            {

            }
        }

        #endregion
    }
}
