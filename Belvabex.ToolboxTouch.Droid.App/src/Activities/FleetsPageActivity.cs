/*
 * Hosts the fleets screen and keeps its views in step with FleetsPageViewModel through MvvmCross
 * bindings. OnCreate builds the toolbar and navigation drawer, subscribes to two view model
 * events, and applies the bindings. Drawer items and toolbar actions are routed to view model
 * commands. The view model's email request opens a mail chooser, and its keyboard request hides
 * the keyboard. The subscriptions made in OnCreate are removed in OnDestroy, so the two methods
 * must stay paired.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using Belvabex.ToolboxTouch.App.Core.Enums;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Constants;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Droid.App.Bindings;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Belvabex.ToolboxTouch.Droid.App.Utilities;
using Google.Android.Material.Navigation;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using Refractored.Controls;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
    [Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class FleetsPageActivity : BaseActivity<FleetsPageViewModel>
    {
        DrawerLayout drawerLayout;
        NavigationView navigationView;
        Toolbar toolbar;
        TextView toolbarTitle;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Records Carriers as the current bottom navigation item in a shared static field as
            // soon as this screen is created.
            Statics.menuOrder = FleetBottomNavigationItem.Carriers;

            // The layout must be set before any FindViewById call below, or those lookups find
            // nothing.
            SetContentView(Resource.Layout.fleetspage_layout);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.fleetspage_drawerLayoutDrawerLayout);
            navigationView = FindViewById<NavigationView>(Resource.Id.fleetspage_drawerLayoutNavigationView);
            toolbar = FindViewById<Toolbar>(Resource.Id.fleetspage_toolbarToolbar);
            toolbar.TextAlignment = TextAlignment.Center;
            toolbarTitle = FindViewById<TextView>(Resource.Id.fleetspage_toolbarTextViewTitleText);
            // SupportActionBar is only available after SetSupportActionBar, so these two lines
            // must keep their order. With home-as-up enabled, the navigation icon reports
            // Android.Resource.Id.Home, which OnOptionsItemSelected turns into opening the drawer.
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            //renders the FontAwesome as ActionBarIndicator for the toolbar
            this.TrySetActionBarWithFontAwesomeHomeIcon(ViewModel.HamburgerMenuIcon);

            // Picks the drawer item text style by theme: light text for the dark theme, dark text
            // for every other theme.
            if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Dark)
            {
                navigationView.SetItemTextAppearance(Resource.Style.NavigationViewStyle_LightText);
            }
            else
            {
                navigationView.SetItemTextAppearance(Resource.Style.NavigationViewStyle_DarkText);
            }

            // Attaches the drawer item handler once per activity instance.
            SetupDrawerContent(navigationView);
            // Both handlers are removed again in OnDestroy, so the view model does not keep
            // calling into a destroyed activity.
            ViewModel.onComposeEmailRequest += ViewModel_onComposeEmailRequest;

            ViewModel.RequestKeyboardDismissal += ViewModelRequestKeyboardDismissal;

            SetupBindings();
        }

        protected override void OnPause()
        {
            base.OnPause();

            // Hands the activity to the blur manager each time it leaves the foreground.
            BackgroundBlurManager.SetBlurImage(this);
        }
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            navigationView.InflateMenu(Resource.Menu.drawer_view);

            // Localises each drawer item by using its current title as a key into the view model's
            // indexer. A title such as "Settings" is looked up as "Settings". The item titled
            // "Download" is the one exception and uses the key "DownloadMasterData".
            for (int i = 0; i < navigationView.Menu.Size(); i++)
            {
                if (navigationView.Menu.GetItem(i).TitleFormatted.ToString() != "Download")
                {

                    navigationView.Menu.GetItem(i).SetTitle(ViewModel[navigationView.Menu.GetItem(i).TitleFormatted.ToString()]);
                }
                else
                {
                    navigationView.Menu.GetItem(i).SetTitle(ViewModel["DownloadMasterData"]);
                }
            }

            // The toolbar's own actions, including the fleets map item, come from a separate menu
            // resource.
            MenuInflater.Inflate(Resource.Menu.view_tools_legacy, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home opens the drawer from the start edge, and the map item runs the map command.
            // Any other id falls through, and base handling runs in every case.
            switch (item.ItemId) {
                case Android.Resource.Id.Home:
                    drawerLayout.OpenDrawer(GravityCompat.Start);
                    break;
                case Resource.Id.viewtools_fleetsMapLegacy:
                    ViewModel.OpenFleetSearchMapCommand.Execute();
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// With an empty body and no base call, the back button does nothing on this screen.
        /// </summary>
        public override void OnBackPressed()
        {
           
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel.onComposeEmailRequest -= ViewModel_onComposeEmailRequest;
            ViewModel.RequestKeyboardDismissal -= ViewModelRequestKeyboardDismissal;
        }

        private void SetupBindings()
        {
            // None of these bindings takes effect until Apply is called at the end.
            var set = this.CreateBindingSet<FleetsPageActivity, FleetsPageViewModel>();

            set.Bind(toolbarTitle).For(c => c.Text).To(vm => vm.TitleText);

            // There are two toolbar images. One closes the advanced search and the other opens it.
            set.Bind(FindViewById(Resource.Id.fleetspage_toolbarImageViewAdvancedSearch))
               .For(x => x.BindClick())
               .To(vm => vm.CloseAdvancedSearchCommand);

            set.Bind(FindViewById(Resource.Id.fleetspage_toolbarImageViewAdvancedSearchIcon))
               .For(x => x.BindClick())
               .To(vm => vm.ShowAdvancedSearchCommand);

            // The search layout and the fleet header follow the same IsAdvancedSearching flag,
            // through the inverse converter and the plain converter respectively.
            set.Bind(FindViewById(Resource.Id.fleetspage_searchLayoutLegacy))
               .For(r => r.Visibility)
               .To(vm => vm.IsAdvancedSearching)
               .WithConversion(new BooleanInverseVisibilityConverter());

            set.Bind(FindViewById(Resource.Id.fleetspage_fleetHeaderLayout))
               .For(r => r.Visibility)
               .To(vm => vm.IsAdvancedSearching)
               .WithConversion(new BoolToVisibilityConverter());

            // The fleet type radio group is shown or hidden by IsSearching. Its selected index is
            // bound separately, to SelectedFleetTypeIndex.
            set.Bind(FindViewById(Resource.Id.fleetspage_fleetTypeRadioGroup))
               .For(x => x.Visibility)
               .To(vm => vm.IsSearching)
               .WithConversion(new BooleanInverseVisibilityConverter());

            set.Bind(FindViewById<RadioGroup>(Resource.Id.fleetspage_fleetTypeRadioGroup))
                .For(x => x.BindBySelectedIndex())
                .To(vm => vm.SelectedFleetTypeIndex);

            // The four advanced search text fields feed the view model's name, address, city and
            // state texts. The search button then runs AdvancedSearchCommand.
            set.Bind(FindViewById<TextView>(Resource.Id.fleetspage_searchLayoutCustomerNoText))
               .For(c => c.Text)
               .To(vm => vm.NameAdvancedSearchText);

            set.Bind(FindViewById<TextView>(Resource.Id.fleetspage_searchLayoutAddressText))
               .For(c => c.Text)
               .To(vm => vm.AddressAdvancedSearchText);

            set.Bind(FindViewById<TextView>(Resource.Id.fleetspage_searchLayoutCityText))
               .For(c => c.Text)
               .To(vm => vm.CityAdvancedSearchText);

            set.Bind(FindViewById<TextView>(Resource.Id.fleetspage_searchLayoutStateText))
               .For(c => c.Text)
               .To(vm => vm.StateAdvancedSearchText);

           

            set.Bind(FindViewById<Button>(Resource.Id.fleetspage_searchLayoutButtonSearch))
               .For(x => x.BindClick())
               .To(vm => vm.AdvancedSearchCommand);

            // The drawer header shows the user's name, location and profile bitmap, all taken from
            // the view model.
            set.Bind(FindViewById<TextView>(Resource.Id.fleetspage_drawerLayoutUserFullNameText))
            .For(c => c.Text)
            .To(vm => vm.HamburgerFullName);

            set.Bind(FindViewById<TextView>(Resource.Id.fleetspage_drawerLayoutUserLocationText))
            .For(c => c.Text)
            .To(vm => vm.HamburgerLocation);

            set.Bind(FindViewById<CircleImageView>(Resource.Id.fleetspage_drawerLayoutUserProfile))
            .For(c => c.BindBitmap())
            .To(vm => vm.HamburgerImage);

            set.Apply();
        }

        private void SetupDrawerContent(NavigationView navigationView)
        {
            // Async commands are started without being awaited, so the drawer closes at once while
            // they run. The drawer also closes for ids that match no case.
            navigationView.NavigationItemSelected += (sender, e) =>
            {
                switch (e.MenuItem.ItemId)
                {
                    case Resource.Id.drawerview_goToHomepageItem:
                        ViewModel.HamburgerHomeNavigation.Execute();
                        break;
                    case Resource.Id.drawerview_uploadAllItem:
                        ViewModel.HamburgerUploadAllCommand.ExecuteAsync();
                        break;
                    case Resource.Id.drawerview_downloadMasterDataItem:
                        ViewModel.HamburgerMasterDownloadCommand.ExecuteAsync();
                        break;
                    case Resource.Id.drawerview_settingsItem:
                        ViewModel.HamburgerSettingNavigation.Execute();
                        break;
                    case Resource.Id.drawerview_supportItem:
                        ViewModel.HamburgerSupportCommand.Execute();
                        break;
                    case Resource.Id.drawerview_logoutItem:
                        ViewModel.HamburgerLogoutCommand.Execute();
                        break;
                }

                drawerLayout.CloseDrawers();
            };
        }

        /// <summary>
        /// Hiding the keyboard touches views, so the work is posted to the UI thread whichever
        /// thread raised the event.
        /// </summary>
        private void ViewModelRequestKeyboardDismissal(object sender, EventArgs e)
        {
            this.RunOnUiThread(()=>this.HideKeyboard());
        }

        private void ViewModel_onComposeEmailRequest(object sender, EventArgs e)
        {
            // Always uses the fixed support recipient and an empty message body.
            OpenEmail("support@helpdesk.example", string.Empty);
        }

        private void OpenEmail(string recipientEmail, string messageBody)
        {
            // The subject and body are URI-encoded so spaces and reserved characters survive in
            // the query string. Subject "Belvabex Support" becomes "Belvabex%20Support", and an empty
            // body gives an empty body parameter.
            var URIText = "mailto:" + recipientEmail + "?subject=" + Android.Net.Uri.Encode("Belvabex Support") +
                          "&body=" + Android.Net.Uri.Encode(messageBody);

            // ActionSendto with a mailto URI asks for apps that handle mail addresses. The chooser
            // lets the user pick one of them.
            var sendIntent = new Android.Content.Intent(Android.Content.Intent.ActionSendto);
            sendIntent.SetType("message/rfc822");
            sendIntent.SetData(Android.Net.Uri.Parse(URIText));

            try
            {
                // If no app can take the intent, the user gets a short toast instead of a crash.
                StartActivity(Android.Content.Intent.CreateChooser(sendIntent, "Send mail"));
            }
            catch (Android.Content.ActivityNotFoundException ex)
            {
                Android.Widget.Toast.MakeText(this, "There are no email clients installed.", ToastLength.Short).Show();
            }
            catch (System.Exception ex)
            {
            }
        }

    }
}
