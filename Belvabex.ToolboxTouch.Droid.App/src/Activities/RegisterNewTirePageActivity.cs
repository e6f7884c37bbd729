/*
 * Runs the Android screen for registering a new tire as a two-page form driven by MvvmCross
 * bindings to RegisterNewTirePageViewModel. OnCreate picks a theme, inflates the layout and keeps
 * the three numeric fields. It then wires a title-update handler and a load handler that attaches
 * number and currency formatters, and builds one binding set for both pages and the navigation
 * buttons, applied once. Visibility bindings switch pages: the first page and Next follow
 * PatternOriginVisibility, the second page and Back follow UseRemovalLifeVisibility, and Save
 * follows SaveVisibility. Each touch hides the keyboard, the hardware back key does nothing, and
 * the toolbar home icon runs GoBackCommand.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Hardware.Display;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Java.Security;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
    /// <summary>
    /// Hosts both form pages in a single activity; which page shows depends only on view model
    /// visibility flags, not on separate activities or fragments.
    /// </summary>
    public class RegisterNewTirePageActivity : MvxActivity<RegisterNewTirePageViewModel>
    {
        /// <summary>
        /// Kept as fields because the onLoaded handler and SetFormats read them after OnCreate
        /// returns; they are assigned before either can run.
        /// </summary>
        private EditText txtYearlyPurchase;
        private EditText txtCasingValue;
        private EditText txtPrice;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            // Runs first because the code below reads ViewModel, which the MvvmCross base activity
            // provides.
            base.OnCreate(savedInstanceState);

            // The theme must be set before SetContentView so that the inflated views take their
            // styles from it; any value other than Light falls back to the dark picker theme.
            if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Light)
            {
                SetTheme(Resource.Style.AppThemeLight_Pickerow);

            }
            else
            {
                SetTheme(Resource.Style.AppDarkTheme_Pickerow);
            }


            // FindViewById can only find views after the layout is inflated here, so every lookup
            // in this class depends on this call.
            SetContentView(Resource.Layout.RegisterNewTirePageLayout);

            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            var toolbarTitle = FindViewById<TextView>(Resource.Id.toolbarTitle);
            txtYearlyPurchase = FindViewById<EditText>(Resource.Id.txtYearlyPurchase);
            txtCasingValue = FindViewById<EditText>(Resource.Id.txtCasingValue);
            txtPrice = FindViewById<EditText>(Resource.Id.txtPrice);

            // Registering the toolbar as the support action bar makes a tap on its navigation icon
            // arrive in OnOptionsItemSelected as Android.Resource.Id.Home.
            SetSupportActionBar(toolbar);
            toolbar.SetNavigationIcon(Resource.Mipmap.Appbar_button_left);

            // The title is not part of the binding set; it is copied here once and again on each
            // onTitleUpdated event.
            toolbarTitle.Text = ViewModel.Title;

            ViewModel.onTitleUpdated += (sender, e) =>
            {
                toolbarTitle.Text = ViewModel.Title;
            };

            // Formatters are attached only once the view model reports it has loaded, because they
            // need ViewModel.CurrencyValue. The casing field gets a limit of 99999999, one digit
            // shorter than the 999999999 used for yearly purchase and price.
            ViewModel.onLoaded += (sender, eventArgs) =>
            {
                txtYearlyPurchase.BindMaxValueFormatter(999999999);
                txtCasingValue.BindCurrencyFormatter(ViewModel.CurrencyValue, 99999999);
                txtPrice.BindCurrencyFormatter(ViewModel.CurrencyValue, 999999999);

                // Reformats text that is already in the fields. Without this, values shown before
                // the formatters were attached would keep their raw form until edited.
                SetFormats();
            };

            SetupBindings();
        }

        /// <summary>
        /// Passes each field's current text through FormatterHelper, using the same limit and
        /// currency as the formatters attached in the onLoaded handler, and writes the result back
        /// into the field.
        /// </summary>
        private void SetFormats()
        {
            txtYearlyPurchase.Text = FormatterHelper.MaxValueFormatter(txtYearlyPurchase.Text, 999999999);
            txtCasingValue.Text = FormatterHelper.CurrencyFormatter(txtCasingValue.Text, ViewModel.CurrencyValue);
            txtPrice.Text = FormatterHelper.CurrencyFormatter(txtPrice.Text, ViewModel.CurrencyValue);
        }

        /// <summary>
        /// Left empty, so the hardware back key is swallowed; the screen can only be left through
        /// the toolbar home icon or the view model's commands.
        /// </summary>
        public override void OnBackPressed()
        {

        }

        /// <summary>
        /// For every touch anywhere on the screen, the focused view loses focus and the soft
        /// keyboard is hidden before the event is passed on as usual. The touch then still reaches
        /// its target, so tapping another field both closes the keyboard and selects that field.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            var view = CurrentFocus;
            // CurrentFocus is null when no view holds focus; then nothing is hidden and only
            // normal dispatch happens.
            if(view != null)
            {
                view.ClearFocus();
                // The input method manager comes from the focused view's context, and its window
                // token identifies which window's keyboard to hide.
                var inputMethodManager = (InputMethodManager)view.Context.GetSystemService(InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
            }

            return base.DispatchTouchEvent(ev);
        }

        /// <summary>
        /// Only the home item is handled here. The base call still runs afterwards, so its return
        /// value decides whether the event counts as consumed.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    ViewModel.GoBackCommand.Execute();
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void SetupBindings()
        {
            // One set collects the bindings of both pages and the navigation buttons; none of them
            // take effect until Apply is called at the end.
            var set = this.CreateBindingSet<RegisterNewTirePageActivity, RegisterNewTirePageViewModel>();
            SetupBindingsForFirstPage(set);
            SetupBindingsForSecondPage(set);
            SetupBindingsForNavigation(set);

            set.Apply();
        }

        #region First Page
        /// <summary>
        /// The first-page container is shown according to PatternOriginVisibility, the same flag
        /// that shows the Next button.
        /// </summary>
        private void SetupBindingsForFirstPage(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<RegisterNewTirePageActivity, RegisterNewTirePageViewModel> bindingSet)
        {
            var layout = FindViewById<LinearLayout>(Resource.Id.firstPageLayout);
            bindingSet.Bind(layout).For(v => v.BindVisible()).To(vm => vm.PatternOriginVisibility);

            BindTireSizeSearch(bindingSet);
            BindTireBrandSearch(bindingSet);
            BindTirePatternSearch(bindingSet);
            BindTireRequestNotFinding(bindingSet);
            BindTireRequestNewEntry(bindingSet);
            BindTireOriginSearch(bindingSet);
            BindTireYearlyPurchase(bindingSet);
            BindTireCasingValue(bindingSet);
            BindTirePrice(bindingSet);
        }

        /// <summary>
        /// The size field works as a launcher: a click runs the shared SearchCommand with "SIZE",
        /// and the other search fields pass "BRAND", "PATTERN" and "ORIGIN" so the one command can
        /// tell them apart. The chosen name comes back through Text, and the Error binding reads
        /// the Errors entry keyed by the property name so validation messages appear on the field.
        /// </summary>
        private void BindTireSizeSearch(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<RegisterNewTirePageActivity, RegisterNewTirePageViewModel> bindingSet)
        {
            var edtSizeSearch = FindViewById<EditText>(Resource.Id.edtSizeSearch);

            bindingSet.Bind(edtSizeSearch).For(v => v.BindClick()).To(vm => vm.SearchCommand).CommandParameter("SIZE");

            bindingSet.Bind(edtSizeSearch).For(v => v.Text).To(vm => vm.SelectedSizeName);
            bindingSet.Bind(edtSizeSearch).For(v => v.Hint).To(vm => vm.TireSizeSearchPrompt);
            bindingSet.Bind(edtSizeSearch).For(v => v.Error).To(vm => vm.Errors["SelectedSizeName"]);
        }

        /// <summary>
        /// Same pattern as the size field, with "BRAND" as the command parameter and
        /// SelectedBrandName as both the text source and the error key.
        /// </summary>
        private void BindTireBrandSearch(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<RegisterNewTirePageActivity, RegisterNewTirePageViewModel> bindingSet)
        {
            var edtBrandSearch = FindViewById<EditText>(Resource.Id.edtBrandSearch);

            bindingSet.Bind(edtBrandSearch).For(v => v.BindClick()).To(vm => vm.SearchCommand).CommandParameter("BRAND");

            bindingSet.Bind(edtBrandSearch).For(v => v.Text).To(vm => vm.SelectedBrandName);
            bindingSet.Bind(edtBrandSearch).For(v => v.Hint).To(vm => vm.TireBrandSearchPrompt);
            bindingSet.Bind(edtBrandSearch).For(v => v.Error).To(vm => vm.Errors["SelectedBrandName"]);
        }

        /// <summary>
        /// Same pattern again, with "PATTERN" and SelectedPatternName.
        /// </summary>
        private void BindTirePatternSearch(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<RegisterNewTirePageActivity, RegisterNewTirePageViewModel> bindingSet)
        {
            var edtPatternSearch = FindViewById<EditText>(Resource.Id.edtPatternSearch);

            bindingSet.Bind(edtPatternSearch).For(v => v.BindClick()).To(vm => vm.SearchCommand).CommandParameter("PATTERN");

            bindingSet.Bind(edtPatternSearch).For(v => v.Text).To(vm => vm.SelectedPatternName);
            bindingSet.Bind(edtPatternSearch).For(v => v.Hint).To(vm => vm.TirePatternSearchPrompt);
            bindingSet.Bind(edtPatternSearch).For(v => v.Error).To(vm => vm.Errors["SelectedPatternName"]);
        }

        /// <summary>
        /// Displays the view model's not-finding text only; no click is bound to this view.
        /// </summary>
        private void BindTireRequestNotFinding(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<RegisterNewTirePageActivity, RegisterNewTirePageViewModel> bindingSet)
        {
            var txtNotFindingRequest = FindViewById<TextView>(Resource.Id.txtNotFindingRequest);

            bindingSet.Bind(txtNotFindingRequest).For(v => v.Text).To(vm => vm.RequestNotFindingText);
        }

        /// <summary>
        /// Unlike the label above, this text is clickable and runs
        /// RequestProductNewTireButtonClickCommand.
        /// </summary>
        private void BindTireRequestNewEntry(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<RegisterNewTirePageActivity, RegisterNewTirePageViewModel> bindingSet)
        {
            var txtNewEntry = FindViewById<TextView>(Resource.Id.txtNewEntry);

            bindingSet.Bind(txtNewEntry).For(v => v.BindClick()).To(vm => vm.RequestProductNewTireButtonClickCommand);
            bindingSet.Bind(txtNewEntry).For(v => v.Text).To(vm => vm.RequestNewEntryText);
        }

        /// <summary>
        /// Opens the search with "ORIGIN" and shows SelectedOeRepString. Unlike size, brand and
        /// pattern, this field has no Error binding.
        /// </summary>
        private void BindTireOriginSearch(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<RegisterNewTirePageActivity, RegisterNewTirePageViewModel> bindingSet)
        {
            var edtTireOrigin = FindViewById<EditText>(Resource.Id.edtTireOrigin);

            bindingSet.Bind(edtTireOrigin).For(v => v.BindClick()).To(vm => vm.SearchCommand).CommandParameter("ORIGIN");

            bindingSet.Bind(edtTireOrigin).For(v => v.Text).To(vm => vm.SelectedOeRepString);
            bindingSet.Bind(edtTireOrigin).For(v => v.Hint).To(vm => vm.TireOriginSearchPrompt);
        }

        /// <summary>
        /// Looks the field up again by the same id as txtYearlyPurchase and binds into the nested
        /// FleetNewTire object. NullableValueConverter converts between the field's text and the
        /// nullable value.
        /// </summary>
        private void BindTireYearlyPurchase(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<RegisterNewTirePageActivity, RegisterNewTirePageViewModel> bindingSet)
        {
            var edtYearlyPurchase = FindViewById<EditText>(Resource.Id.txtYearlyPurchase);
            bindingSet.Bind(edtYearlyPurchase)
                .For(v => v.Text)
                .To(vm => vm.FleetNewTire.YearlyPurchase)
                .WithConversion<NullableValueConverter>();

            bindingSet.Bind(edtYearlyPurchase).For(v => v.Hint).To(vm => vm.TireYearlyPurchasePrompt);
        }

        /// <summary>
        /// Binds the casing value the same way as yearly purchase, again through the same view
        /// already held in txtCasingValue.
        /// </summary>
        private void BindTireCasingValue(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<RegisterNewTirePageActivity, RegisterNewTirePageViewModel> bindingSet)
        {
            var edtCasingValue = FindViewById<EditText>(Resource.Id.txtCasingValue);
            bindingSet.Bind(edtCasingValue)
                .For(v => v.Text)
                .To(vm => vm.FleetNewTire.CasingValue)
                .WithConversion<NullableValueConverter>();

            bindingSet.Bind(edtCasingValue).For(v => v.Hint).To(vm => vm.TireCasingValuePrompt);
        }

        /// <summary>
        /// Binds the price the same way as the other two numeric fields, through the view held in
        /// txtPrice.
        /// </summary>
        private void BindTirePrice(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<RegisterNewTirePageActivity, RegisterNewTirePageViewModel> bindingSet)
        {
            var edtTirePrice = FindViewById<EditText>(Resource.Id.txtPrice);
            bindingSet.Bind(edtTirePrice)
                .For(v => v.Text)
                .To(vm => vm.FleetNewTire.Price)
                .WithConversion<NullableValueConverter>();

            bindingSet.Bind(edtTirePrice).For(v => v.Hint).To(vm => vm.TirePricePrompt);
        }
        #endregion

        #region Second Page

        /// <summary>
        /// The second-page container follows UseRemovalLifeVisibility, the same flag as the Back
        /// button, so Back appears only on this page.
        /// </summary>
        private void SetupBindingsForSecondPage(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<RegisterNewTirePageActivity, RegisterNewTirePageViewModel> bindingSet)
        {
            var layout = FindViewById<LinearLayout>(Resource.Id.secondPageLayout);
            bindingSet.Bind(layout).For(v => v.BindVisible()).To(vm => vm.UseRemovalLifeVisibility);

            var txtInUseText = FindViewById<TextView>(Resource.Id.txtInUseText);
            bindingSet.Bind(txtInUseText).For(v => v.Text).To(vm => vm.InUseText);

            var txtRemovalLifeText = FindViewById<TextView>(Resource.Id.txtRemovalLifeText);
            bindingSet.Bind(txtRemovalLifeText).For(v => v.Text).To(vm => vm.RemovalLifeText);

            BindSteer(bindingSet);
            BindDrive(bindingSet);
            BindFreeRolling(bindingSet);
            BindTrailer(bindingSet);
        }

        #region Steer
        /// <summary>
        /// Each wheel position has a label, a switch and a years field. The switch's Checked and
        /// the field's Enabled are bound to the same property, here FitmentFront, so switching
        /// steer off also disables its removal-life entry.
        /// </summary>
        private void BindSteer(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<RegisterNewTirePageActivity, RegisterNewTirePageViewModel> bindingSet)
        {
            var txtSteer = FindViewById<TextView>(Resource.Id.txtSteer);
            bindingSet.Bind(txtSteer).For(v => v.Text).To(vm => vm.SteerText);

            var switchSteer = FindViewById<Switch>(Resource.Id.switchSteer);
            bindingSet.Bind(switchSteer).For(v => v.Checked).To(vm => vm.FitmentFront);

            var edtSteerYears = FindViewById<EditText>(Resource.Id.edtSteerYears);
            bindingSet.Bind(edtSteerYears)
                .For(v => v.Text)
                .To(vm => vm.SteerRemovalLife)
                .WithConversion<NullableValueConverter>();

            bindingSet.Bind(edtSteerYears).For(v => v.Enabled).To(vm => vm.FitmentFront);
        }
        #endregion

        #region Drive
        /// <summary>
        /// Drive follows the steer pattern, with FitmentDrive controlling both the switch and
        /// whether DriveRemovalLife can be edited.
        /// </summary>
        private void BindDrive(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<RegisterNewTirePageActivity, RegisterNewTirePageViewModel> bindingSet)
        {
            var txtDrive = FindViewById<TextView>(Resource.Id.txtDrive);
            bindingSet.Bind(txtDrive).For(v => v.Text).To(vm => vm.DriveText);

            var switchDrive = FindViewById<Switch>(Resource.Id.switchDrive);
            bindingSet.Bind(switchDrive).For(v => v.Checked).To(vm => vm.FitmentDrive);

            var edtDriveYears = FindViewById<EditText>(Resource.Id.edtDriveYears);
            bindingSet.Bind(edtDriveYears)
                .For(v => v.Text)
                .To(vm => vm.DriveRemovalLife)
                .WithConversion<NullableValueConverter>();

            bindingSet.Bind(edtDriveYears).For(v => v.Enabled).To(vm => vm.FitmentDrive);
        }

        #endregion

        #region FreeRolling
        /// <summary>
        /// Free rolling uses FitmentFreeRolling for the switch and for enabling
        /// FreeRollingRemovalLife.
        /// </summary>
        private void BindFreeRolling(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<RegisterNewTirePageActivity, RegisterNewTirePageViewModel> bindingSet)
        {
            var txtFreeRolling = FindViewById<TextView>(Resource.Id.txtFreeRolling);
            bindingSet.Bind(txtFreeRolling).For(v => v.Text).To(vm => vm.FreeRollingText);

            var switchFreeRolling = FindViewById<Switch>(Resource.Id.switchFreeRolling);
            bindingSet.Bind(switchFreeRolling).For(v => v.Checked).To(vm => vm.FitmentFreeRolling);

            var edtFreeRollingYears = FindViewById<EditText>(Resource.Id.edtFreeRollingYears);
            bindingSet.Bind(edtFreeRollingYears)
                .For(v => v.Text)
                .To(vm => vm.FreeRollingRemovalLife)
                .WithConversion<NullableValueConverter>();

            bindingSet.Bind(edtFreeRollingYears).For(v => v.Enabled).To(vm => vm.FitmentFreeRolling);
        }

        #endregion

        #region Trailer
        /// <summary>
        /// Trailer uses FitmentTrailer for the switch and for enabling TrailerRemovalLife.
        /// </summary>
        private void BindTrailer(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<RegisterNewTirePageActivity, RegisterNewTirePageViewModel> bindingSet)
        {
            var txtTrailer = FindViewById<TextView>(Resource.Id.txtTrailer);
            bindingSet.Bind(txtTrailer).For(v => v.Text).To(vm => vm.TrailerText);

            var switchTrailer = FindViewById<Switch>(Resource.Id.switchTrailer);
            bindingSet.Bind(switchTrailer).For(v => v.Checked).To(vm => vm.FitmentTrailer);

            var edtTrailerYears = FindViewById<EditText>(Resource.Id.edtTrailerYears);
            bindingSet.Bind(edtTrailerYears)
                .For(v => v.Text)
                .To(vm => vm.TrailerRemovalLife)
                .WithConversion<NullableValueConverter>();

            bindingSet.Bind(edtTrailerYears).For(v => v.Enabled).To(vm => vm.FitmentTrailer);
        }
        #endregion
        #endregion

        /// <summary>
        /// The three buttons get their text, command and visibility from the view model; Back and
        /// Next share the visibility flags of the second and first page containers, while Save has
        /// its own flag.
        /// </summary>
        private void SetupBindingsForNavigation(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<RegisterNewTirePageActivity, RegisterNewTirePageViewModel> bindingSet)
        {
            var btnBack = FindViewById<Button>(Resource.Id.btnBack);
            bindingSet.Bind(btnBack).For(v => v.Text).To(vm => vm.BackText);
            bindingSet.Bind(btnBack).For(v => v.BindClick()).To(vm => vm.MovePreviousCommand);
            bindingSet.Bind(btnBack).For(v => v.BindVisible()).To(vm => vm.UseRemovalLifeVisibility);

            var btnNext = FindViewById<Button>(Resource.Id.btnNext);
            bindingSet.Bind(btnNext).For(v => v.Text).To(vm => vm.NextText);
            bindingSet.Bind(btnNext).For(v => v.BindClick()).To(vm => vm.MoveNextCommand);
            bindingSet.Bind(btnNext).For(v => v.BindVisible()).To(vm => vm.PatternOriginVisibility);

            var btnSave = FindViewById<Button>(Resource.Id.btnSave);
            bindingSet.Bind(btnSave).For(v => v.Text).To(vm => vm.SaveText);
            bindingSet.Bind(btnSave).For(v => v.BindClick()).To(vm => vm.SaveNewTireCommand);
            bindingSet.Bind(btnSave).For(v => v.BindVisible()).To(vm => vm.SaveVisibility);
        }
    }
}
