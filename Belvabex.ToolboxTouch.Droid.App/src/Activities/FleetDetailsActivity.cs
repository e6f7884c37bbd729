/*
 * Shows and edits one fleet record's details on a portrait Android screen bound to
 * FleetDetailsPageViewModel. OnCreate applies the drawer theme chosen in ApplicationHelper,
 * inflates the layout, caches five numeric text fields and binds the title, photo buttons, image
 * and loading spinner. The numeric fields are filled and wired only after the view model raises
 * onLoaded, because they read ViewModel.Fleet. Edited numbers flow back to Fleet when a field
 * loses focus, and every touch clears focus, so tapping anywhere commits the field being edited.
 */
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Views;
using System;
using System.Globalization;


namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
    /// <summary>
    /// Orientation and screen-size changes are declared as handled by the activity, so Android
    /// keeps this instance on those changes instead of recreating it.
    /// </summary>
    [Activity(Label = "", Theme = "@style/Light", LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class FleetDetailsActivity : MvxActivity<FleetDetailsPageViewModel>
    {
        /// <summary>
        /// Numeric inputs that are written from Fleet in SetFormats and written back to Fleet by
        /// their focus-loss handlers.
        /// </summary>
        private EditText txtBSShare;
        private EditText txtBDGShare;
        private EditText txtNoOfVehicles;
        private EditText txtRetreadDemand;
        private EditText txtNewTireDemand;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The base call comes first so ViewModel is ready for the subscription and bindings
            // below, and the theme is set before SetContentView so the inflated layout uses it.
            base.OnCreate(savedInstanceState);
            if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Dark)
            {
                this.SetTheme(Resource.Style.MaterialDrawerTheme_Dark_NoActionBar);
            }
            else
            {
                SetTheme(Resource.Style.MaterialDrawerTheme_Light_NoActionBar);
            }
            SetContentView(Resource.Layout.fleet_details_page);
            Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            // Tapping this icon arrives in OnOptionsItemSelected as Android.Resource.Id.Home.
            toolbar.SetNavigationIcon(Resource.Drawable.back_button);

            txtBSShare = FindViewById<EditText>(Resource.Id.txtBSShare);
            txtBDGShare = FindViewById<EditText>(Resource.Id.txtBDGShare);
            txtNoOfVehicles = FindViewById<EditText>(Resource.Id.txtNoOfVehicles);
            txtRetreadDemand = FindViewById<EditText>(Resource.Id.txtRTDY);
            txtNewTireDemand = FindViewById<EditText>(Resource.Id.txtNTDY);

            // Formatting waits for onLoaded because Fleet may not be filled when OnCreate runs.
            ViewModel.onLoaded += (object sender, EventArgs e) =>
            {
                SetFormats();
                LoadPicture();
            };

            SetupBindings();
        }

        /// <summary>
        /// Not calling base keeps the hardware back key from closing the screen; leaving goes
        /// through the toolbar home item and GoBackCommand.
        /// </summary>
        public override void OnBackPressed()
        {

        }

        private void SetFormats()
        {
            // The user's language culture governs parsing in the handlers below, so which decimal
            // separator is accepted depends on LanguageCode.
            CultureInfo culture = CultureInfo.CreateSpecificCulture(DownloadedDataHelper.GetInstance().UserInfo.LanguageCode);
            // Initial text comes from Fleet; each numeric second argument is the same bound later
            // passed to the input binder for that field.
            txtBDGShare.Text = FormatterHelper.PercentageFormatter(ViewModel.Fleet.RetreadBdgShare.ToString(), 100);
            txtBSShare.Text = FormatterHelper.PercentageFormatter(ViewModel.Fleet.NewTireBsShare.ToString(), 100);
            txtNoOfVehicles.Text = FormatterHelper.MaxValueFormatter(ViewModel.Fleet.TotalNoOfUnits.ToString(), 999999);
            txtRetreadDemand.Text = FormatterHelper.MaxValueFormatter(ViewModel.Fleet.RetreadYearlyDemand.ToString(), 999999999);
            txtNewTireDemand.Text = FormatterHelper.MaxValueFormatter(ViewModel.Fleet.NewTireYearlyDemand.ToString(), 999999999);

            // Live input formatting is attached only after the initial text has been written.
            FormatterBindingHelper.BindPercentageFormatter(txtBSShare);
            FormatterBindingHelper.BindPercentageFormatter(txtBDGShare);
            FormatterBindingHelper.BindMaxValueFormatter(txtNoOfVehicles, 999999);
            FormatterBindingHelper.BindMaxValueFormatter(txtRetreadDemand, 999999999);
            FormatterBindingHelper.BindMaxValueFormatter(txtNewTireDemand, 999999999);

            // Values are committed only on focus loss; if parsing fails, the Fleet property keeps
            // its previous value.
            txtBDGShare.FocusChange += (sender, eventArgs) =>
            {
                if (eventArgs.HasFocus == false)
                {
                    // Parsing into a byte with AllowDecimalPoint accepts "45" or "45.0" as 45, but
                    // rejects "45.5" and anything above 255, such as "300".
                    if (byte.TryParse(FormatterHelper.RemovePercentageFormatter(txtBDGShare.Text), NumberStyles.AllowDecimalPoint, culture, out byte result))
                        ViewModel.Fleet.RetreadBdgShare = result;
                }
            };
            txtBSShare.FocusChange += (sender, eventArgs) =>
            {
                if (eventArgs.HasFocus == false)
                {
                    if (byte.TryParse(FormatterHelper.RemovePercentageFormatter(txtBSShare.Text), NumberStyles.AllowDecimalPoint, culture, out byte result))
                        ViewModel.Fleet.NewTireBsShare = result;
                }
            };
            txtNoOfVehicles.FocusChange += (sender, eventArgs) =>
            {
                if (eventArgs.HasFocus == false)
                {
                    // Only a decimal point is allowed, so any sign or group separator left after
                    // RemoveNonDecimalFormatter makes parsing fail and the old value stays.
                    if (double.TryParse(FormatterHelper.RemoveNonDecimalFormatter(txtNoOfVehicles.Text), NumberStyles.AllowDecimalPoint, culture, out double result))
                        ViewModel.Fleet.TotalNoOfUnits = result;
                }
            };
            txtRetreadDemand.FocusChange += (sender, eventArgs) =>
            {
                if (eventArgs.HasFocus == false)
                {
                    if (double.TryParse(FormatterHelper.RemoveNonDecimalFormatter(txtRetreadDemand.Text), NumberStyles.AllowDecimalPoint, culture, out double result))
                        ViewModel.Fleet.RetreadYearlyDemand = result;
                }
            };
            txtNewTireDemand.FocusChange += (sender, eventArgs) =>
            {
                if (eventArgs.HasFocus == false)
                {
                    if (double.TryParse(FormatterHelper.RemoveNonDecimalFormatter(txtNewTireDemand.Text), NumberStyles.AllowDecimalPoint, culture, out double result))
                        ViewModel.Fleet.NewTireYearlyDemand = result;
                }
            };
        }

        public override bool DispatchTouchEvent(MotionEvent ev)
        {

            // Clearing focus on any touch fires the focus-loss handlers, which commit the edited
            // value, and the keyboard is hidden as well.
            var v = CurrentFocus;
            if (v is not null)
            {
                v.ClearFocus();
                var inputMethodManager = (Android.Views.InputMethods.InputMethodManager)v.Context.GetSystemService(InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(v.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
            }
            // The touch is still dispatched afterwards, so tapping a field focuses it again.
            return base.DispatchTouchEvent(ev);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The inflated top_menu supplies the btnSave item handled below.
            MenuInflater.Inflate(Resource.Menu.top_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The cast to BaseViewModel is what exposes GoBackCommand.
                case Android.Resource.Id.Home:
                    ((BaseViewModel)this.ViewModel).GoBackCommand.Execute();
                    break;
                case Resource.Id.btnSave:
                    this.ViewModel.SaveFleetCommand.Execute();
                    break;
            }
            // Base is still called after either command runs.
            return base.OnOptionsItemSelected(item);
        }

        private void LoadPicture()
        {
            // An empty image path only clears IsPhotoAvailable; this method never sets it to true.
            if (string.IsNullOrEmpty(ViewModel.Fleet.Image))
            {
                ViewModel.IsPhotoAvailable = false;
            }
        }

        private void SetupBindings()
        {
            // None of these bindings take effect until Apply is called at the end.
            var set = this.CreateBindingSet<FleetDetailsActivity, FleetDetailsPageViewModel>();

            set.Bind(FindViewById<TextView>(Resource.Id.txtFleetDetailsPage)).To(vm => vm.Title);
            set.Bind(FindViewById<ImageButton>(Resource.Id.btnCamera)).For(btnCamera => btnCamera.BindClick()).To(vm => vm.TakePhotoCommand);
            set.Bind(FindViewById<ImageButton>(Resource.Id.btnBrowse)).For(btnBrowse => btnBrowse.BindClick()).To(vm => vm.SelectPhotoCommand);
            set.Bind(FindViewById<ImageButton>(Resource.Id.btnDeleteImg)).For(btnDelete => btnDelete.BindClick()).To(vm => vm.RemovePhotoCommand);
            // Fleet.Image holds a path, which PathToBitmapConverter turns into the bitmap shown.
            set.Bind(FindViewById<ImageView>(Resource.Id.imgCarFleet)).For(iv => iv.BindBitmap()).To(vm => vm.Fleet.Image).WithConversion(new PathToBitmapConverter());
            // The progress bar is visible exactly while IsPhotoLoading is true.
            set.Bind(FindViewById<ProgressBar>(Resource.Id.photoLoading)).For(pb => pb.BindVisible()).To(vm => vm.IsPhotoLoading);

            set.Apply();
        }
    }
}
