/*
 * Drives the retread registration form, whose two pages share one layout, by binding its views to
 * RegisterRetreadPageViewModel through MvvmCross. OnCreate picks a theme, inflates the layout,
 * keeps the yearly purchase and price fields, and subscribes to the view model's title and load
 * events. It then builds one binding set that the first-page, second-page and navigation helpers
 * each add to, and applies it once. Formatting of the two numeric fields is attached only when the
 * view model raises onLoaded. Any touch clears focus and hides the keyboard, and leaving the
 * screen goes through the toolbar's home arrow, since system back does nothing.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Belvabex.Common.App.Core;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Google.Android.Material.Tabs;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
    public class RegisterRetreadPageActivity : MvxActivity<RegisterRetreadPageViewModel>
    {
        /// <summary>
        /// Kept as fields so the onLoaded handler and SetFormats can reach these views after
        /// OnCreate returns. BindRetreadYearlyPurchase and BindRetreadPrice look up the same
        /// resource ids into locals, so the formatter and the text binding act on the same views.
        /// </summary>
        EditText txtYearlyPurchase;
        EditText txtPrice;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Later lines read ViewModel, which the MvvmCross base prepares during this call, so
            // this has to run before any of them.
            base.OnCreate(savedInstanceState);
            // The theme has to be set before SetContentView so that the inflated layout picks up
            // the themed styles. The light setting takes the Agricultural style; any other value falls
            // back to the Earthmover style.
            if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Light)
            {
                SetTheme(Resource.Style.RegisterRetreadPageActivity_Agricultural);
            }
            else
            {
                SetTheme(Resource.Style.RegisterRetreadPageActivity_Earthmover);
            }
            // Every FindViewById below depends on this layout being inflated first; before this
            // call they would find nothing.
            SetContentView(Resource.Layout.RegisterRetreadPage);
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            var toolbarTitle = FindViewById<TextView>(Resource.Id.toolbar_title);
            txtYearlyPurchase = FindViewById<EditText>(Resource.Id.txtYearlyPurchase);
            txtPrice = FindViewById<EditText>(Resource.Id.txtPrice);
            // The toolbar must be the support action bar for its navigation arrow to arrive in
            // OnOptionsItemSelected as Android.Resource.Id.Home.
            SetSupportActionBar(toolbar);
            toolbar.SetNavigationIcon(Resource.Drawable.arrow_left);
            // The title is copied once here and then refreshed by the handler below each time the
            // view model raises onTitleUpdated. It is not part of the binding set.
            toolbarTitle.Text = ViewModel.Title;
            ViewModel.onTitleUpdated += (sender, e) =>
            {
                toolbarTitle.Text = ViewModel.Title;
            };
            // Formatters are attached only once the view model reports it has loaded. Both fields
            // are capped at the same maximum, and the price formatter also takes the view model's
            // CurrencyValue.
            ViewModel.onLoaded += (sender, eventArgs) =>
            {
                FormatterBindingHelper.BindMaxValueFormatter(txtYearlyPurchase, 999999999);
                FormatterBindingHelper.BindCurrencyFormatter(txtPrice, ViewModel.CurrencyValue, 999999999);
                // Runs right after the formatters are attached, so the text the fields already
                // hold at that moment is reformatted too.
                SetFormats();
            };
            SetupBindings();
        }
        /// <summary>
        /// Rewrites both fields in place through FormatterHelper, using the same cap and
        /// CurrencyValue as the onLoaded handler. It is only called from that handler, so it runs
        /// after the fields have been found and ViewModel is available.
        /// </summary>
        private void SetFormats()
        {
            txtYearlyPurchase.Text = FormatterHelper.MaxValueFormatter(txtYearlyPurchase.Text, 999999999);
            txtPrice.Text = FormatterHelper.CurrencyFormatter(txtPrice.Text, ViewModel.CurrencyValue);
        }
        /// <summary>
        /// The empty override swallows the system back press. The only exit this class wires up is
        /// the toolbar home arrow, which runs GoBackCommand.
        /// </summary>
        public override void OnBackPressed()
        {

        }
        /// <summary>
        /// Every touch anywhere on the screen first drops focus from whatever view holds it and
        /// hides the soft keyboard. The event is still passed to base, so a tapped field can take
        /// focus again.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            View view = CurrentFocus;
            // CurrentFocus is null when no view is focused, in which case nothing is cleared and
            // the touch is dispatched as usual.
            if (view != null)
            {
                view.ClearFocus();
                var inputMethodManager = (InputMethodManager) view.Context.GetSystemService(Context.InputMethodService);
                // The window token comes from the view that was focused. Flag 0 passes no extra
                // hide options.
                inputMethodManager.HideSoftInputFromWindow(view.WindowToken, 0);
            }
            return base.DispatchTouchEvent(ev);
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Home is the toolbar's navigation arrow set in OnCreate. After GoBackCommand
                // runs, the item still goes on to base, as every other item does.
                case Android.Resource.Id.Home:
                    ViewModel.GoBackCommand.Execute();
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// A single binding set collects the bindings from every helper. None of them take effect
        /// until Apply runs at the end, so any new helper must be called before that line.
        /// </summary>
        private void SetupBindings()
        {
            var bindingSet = this.CreateBindingSet<RegisterRetreadPageActivity, RegisterRetreadPageViewModel>();

            SetupBindingsForFirstPage(bindingSet);
            SetupBindingsForSecondPage(bindingSet);
            SetupBindingsForNavigation(bindingSet);

            bindingSet.Apply();
        }
        /// <summary>
        /// Binds the first page of the form. Its container follows PatternOriginVisibility, the
        /// same property that shows the btnTireProductPreviousSecondScreen button, so that button
        /// appears together with this page.
        /// </summary>
        private void SetupBindingsForFirstPage(MvxFluentBindingDescriptionSet<RegisterRetreadPageActivity, RegisterRetreadPageViewModel> bindingSet)
        {
            var llPatternOriginVisible = FindViewById<LinearLayout>(Resource.Id.llPatternOriginVisible);
            bindingSet.Bind(llPatternOriginVisible)
                .For(v => v.BindVisible())
                .To(vm => vm.PatternOriginVisibility);

            BindRetreadSizeSearch(bindingSet);
            BindRetreadBrandSearch(bindingSet);
            BindRetreadPatternSearch(bindingSet);
            BindRetreadRequestNotFinding(bindingSet);
            BindRetreadRequestNewEntry(bindingSet);
            BindRetreadYearlyPurchase(bindingSet);
            BindRetreadPrice(bindingSet);
        }

        /// <summary>
        /// Tapping the size field runs SearchCommand with the tag "SIZE", and the chosen name comes
        /// back through SelectedSizeName. The error text is read from Errors under the key
        /// "SelectedSizeName", so that key has to match the one the view model fills.
        /// </summary>
        private void BindRetreadSizeSearch(MvxFluentBindingDescriptionSet<RegisterRetreadPageActivity, RegisterRetreadPageViewModel> bindingSet)
        {
            var txtSelectedSize = FindViewById<EditText>(Resource.Id.txtSelectedSize);
            bindingSet.Bind(txtSelectedSize)
                .For(v => v.BindClick())
                .To(vm => vm.SearchCommand)
                .CommandParameter("SIZE");
            bindingSet.Bind(txtSelectedSize)
                .For(v => v.Text)
                .To(vm => vm.SelectedSizeName);
            bindingSet.Bind(txtSelectedSize)
                .For(v => v.Hint)
                .To(vm => vm.TireSizeSearchPrompt);
            bindingSet.Bind(txtSelectedSize)
                .For(v => v.Error)
                .To(vm => vm.Errors["SelectedSizeName"]);
        }
        /// <summary>
        /// Same pattern as the size search, with the tag "BRAND" and the SelectedBrandName property
        /// and error key.
        /// </summary>
        private void BindRetreadBrandSearch(MvxFluentBindingDescriptionSet<RegisterRetreadPageActivity, RegisterRetreadPageViewModel> bindingSet)
        {
            var txtSelectedBrand = FindViewById<EditText>(Resource.Id.txtSelectedBrand);
            bindingSet.Bind(txtSelectedBrand)
               .For(v => v.BindClick())
               .To(vm => vm.SearchCommand)
               .CommandParameter("BRAND");
            bindingSet.Bind(txtSelectedBrand)
                .For(v => v.Text)
                .To(vm => vm.SelectedBrandName);
            bindingSet.Bind(txtSelectedBrand)
                .For(v => v.Hint)
                .To(vm => vm.TireBrandSearchPrompt);
            bindingSet.Bind(txtSelectedBrand)
                .For(v => v.Error)
                .To(vm => vm.Errors["SelectedBrandName"]);
        }
        /// <summary>
        /// Same pattern again, with the tag "PATTERN" and the SelectedPatternName property and
        /// error key.
        /// </summary>
        private void BindRetreadPatternSearch(MvxFluentBindingDescriptionSet<RegisterRetreadPageActivity, RegisterRetreadPageViewModel> bindingSet)
        {
            var txtSelectedPattern = FindViewById<EditText>(Resource.Id.txtSelectedPattern);
            bindingSet.Bind(txtSelectedPattern)
                .For(v => v.BindClick())
                .To(vm => vm.SearchCommand)
                .CommandParameter("PATTERN");
            bindingSet.Bind(txtSelectedPattern)
                .For(v => v.Text)
                .To(vm => vm.SelectedPatternName);
            bindingSet.Bind(txtSelectedPattern)
                .For(v => v.Hint)
                .To(vm => vm.TirePatternSearchPrompt);
            bindingSet.Bind(txtSelectedPattern)
                .For(v => v.Error)
                .To(vm => vm.Errors["SelectedPatternName"]);
        }
        /// <summary>
        /// Text only; this label has no click binding.
        /// </summary>
        private void BindRetreadRequestNotFinding(MvxFluentBindingDescriptionSet<RegisterRetreadPageActivity, RegisterRetreadPageViewModel> bindingSet)
        {
            var tvProductNotFound = FindViewById<TextView>(Resource.Id.tvProductNotFound);
            bindingSet.Bind(tvProductNotFound)
                .For(v => v.Text)
                .To(vm => vm.RequestNotFindingText);
        }
        /// <summary>
        /// The description label is clickable and runs RequestProductRetreadButtonClickCommand,
        /// which has no parameter, unlike the search fields.
        /// </summary>
        private void BindRetreadRequestNewEntry(MvxFluentBindingDescriptionSet<RegisterRetreadPageActivity, RegisterRetreadPageViewModel> bindingSet)
        {
            var tvRegisterRetreadPageDescription = FindViewById<TextView>(Resource.Id.tvRegisterRetreadPageDescription);
            bindingSet.Bind(tvRegisterRetreadPageDescription)
                .For(v => v.BindClick())
                .To(vm => vm.RequestProductRetreadButtonClickCommand);
            bindingSet.Bind(tvRegisterRetreadPageDescription)
                .For(v => v.Text)
                .To(vm => vm.RequestNewEntryText);
        }
        /// <summary>
        /// The text is bound to a property nested under FleetRetread and passes through
        /// NullableValueConverter in both directions. The formatter attached in onLoaded also
        /// rewrites this same text.
        /// </summary>
        private void BindRetreadYearlyPurchase(MvxFluentBindingDescriptionSet<RegisterRetreadPageActivity, RegisterRetreadPageViewModel> bindingSet)
        {
            var txtYearlyPurchase = FindViewById<EditText>(Resource.Id.txtYearlyPurchase);
            bindingSet.Bind(txtYearlyPurchase)
                .For(v => v.Text)
                .To(vm => vm.FleetRetread.YearlyPurchase)
                .WithConversion<NullableValueConverter>();
            bindingSet.Bind(txtYearlyPurchase)
                .For(v => v.Hint)
                .To(vm => vm.TireYearlyPurchasePrompt);
        }
        /// <summary>
        /// Like the yearly purchase binding, but for FleetRetread.Price. This is the field that
        /// gets the currency formatter in onLoaded.
        /// </summary>
        private void BindRetreadPrice(MvxFluentBindingDescriptionSet<RegisterRetreadPageActivity, RegisterRetreadPageViewModel> bindingSet)
        {
            var txtPrice = FindViewById<EditText>(Resource.Id.txtPrice);
            bindingSet.Bind(txtPrice)
                .For(v => v.Text)
                .To(vm => vm.FleetRetread.Price)
                .WithConversion<NullableValueConverter>();
            bindingSet.Bind(txtPrice)
                .For(v => v.Hint)
                .To(vm => vm.TirePricePrompt);
        }


        /// <summary>
        /// Binds the second page. Its removal-life container follows UseRemovalLifeVisibility,
        /// which also drives the btnTireProductPreviousFirstScreen button.
        /// </summary>
        private void SetupBindingsForSecondPage(MvxFluentBindingDescriptionSet<RegisterRetreadPageActivity, RegisterRetreadPageViewModel> bindingSet)
        {
            var rrbRemovalLife = FindViewById<LinearLayout>(Resource.Id.rrbRemovalLife);
            bindingSet.Bind(rrbRemovalLife)
                .For(v => v.BindVisible())
                .To(vm => vm.UseRemovalLifeVisibility);

            var tvRegisterRetreadParameterInUse = FindViewById<TextView>(Resource.Id.tvRegisterRetreadParameterInUse);
            bindingSet.Bind(tvRegisterRetreadParameterInUse)
                .For(v => v.Text)
                .To(vm => vm.InUseText);
            var tvRegisterRetreadParameterRemovalLife = FindViewById<TextView>(Resource.Id.tvRegisterRetreadParameterRemovalLife);
            bindingSet.Bind(tvRegisterRetreadParameterRemovalLife)
                .For(v => v.Text)
                .To(vm => vm.RemovalLifeText);

            BindSteer(bindingSet);
            BindDrive(bindingSet);
            BindFreeRolling(bindingSet);
            BindTrailer(bindingSet);
        }

        /// <summary>
        /// The steer switch is bound to FitmentFront. That same property enables the steer
        /// removal-life field, so the field can only be edited while the switch is on. Nothing here
        /// clears the field's value when the switch is turned off.
        /// </summary>
        private void BindSteer(MvxFluentBindingDescriptionSet<RegisterRetreadPageActivity, RegisterRetreadPageViewModel> bindingSet)
        {
            var tvRetreadRegisterSteerText = FindViewById<TextView>(Resource.Id.tvRetreadRegisterSteerText);
            bindingSet.Bind(tvRetreadRegisterSteerText)
                .For(v => v.Text)
                .To(vm => vm.SteerText);

            var chkRetreadRegisterSteer = FindViewById<Android.Widget.Switch>(Resource.Id.chkRetreadRegisterSteer);
            bindingSet.Bind(chkRetreadRegisterSteer)
                .For(v => v.Checked)
                .To(vm => vm.FitmentFront);

            var txtRetreadRegisterSteerRemovalLife = FindViewById<EditText>(Resource.Id.txtRetreadRegisterSteerRemovalLife);
            bindingSet.Bind(txtRetreadRegisterSteerRemovalLife)
                .For(v => v.Text)
                .To(vm => vm.SteerRemovalLife)
                .WithConversion<NullableValueConverter>();
            bindingSet.Bind(txtRetreadRegisterSteerRemovalLife)
                .For(v => v.Enabled)
                .To(vm => vm.FitmentFront);
        }
        /// <summary>
        /// Same pattern as steer: FitmentDrive drives both the drive switch and whether its
        /// removal-life field is enabled.
        /// </summary>
        private void BindDrive(MvxFluentBindingDescriptionSet<RegisterRetreadPageActivity, RegisterRetreadPageViewModel> bindingSet)
        {
            var tvRetreadRegisterDriveText = FindViewById<TextView>(Resource.Id.tvRetreadRegisterDriveText);
            bindingSet.Bind(tvRetreadRegisterDriveText)
                .For(v => v.Text)
                .To(vm => vm.DriveText);
            var chkRetreadRegisterDrive = FindViewById<Android.Widget.Switch>(Resource.Id.chkRetreadRegisterDrive);
            bindingSet.Bind(chkRetreadRegisterDrive)
                .For(v => v.Checked)
                .To(vm => vm.FitmentDrive);

            var txtRetreadRegisterDriveRemovalLife = FindViewById<EditText>(Resource.Id.txtRetreadRegisterDriveRemovalLife);
            bindingSet.Bind(txtRetreadRegisterDriveRemovalLife)
                .For(v => v.Text)
                .To(vm => vm.DriveRemovalLife)
                .WithConversion<NullableValueConverter>();
            bindingSet.Bind(txtRetreadRegisterDriveRemovalLife)
                .For(v => v.Enabled)
                .To(vm => vm.FitmentDrive);
        }
        /// <summary>
        /// Same pattern, with FitmentFreeRolling controlling its switch and its removal-life field.
        /// </summary>
        private void BindFreeRolling(MvxFluentBindingDescriptionSet<RegisterRetreadPageActivity, RegisterRetreadPageViewModel> bindingSet)
        {
            var tvRetreadRegisterFreeRollingText = FindViewById<TextView>(Resource.Id.tvRetreadRegisterFreeRollingText);
            bindingSet.Bind(tvRetreadRegisterFreeRollingText)
                .For(v => v.Text)
                .To(vm => vm.FreeRollingText);
            var chkRetreadRegisterFreeRolling = FindViewById<Android.Widget.Switch>(Resource.Id.chkRetreadRegisterFreeRolling);
            bindingSet.Bind(chkRetreadRegisterFreeRolling)
                .For(v => v.Checked)
                .To(vm => vm.FitmentFreeRolling);

            var txtRetreadRegisterFreeRollingRemovalLife = FindViewById<EditText>(Resource.Id.txtRetreadRegisterFreeRollingRemovalLife);
            bindingSet.Bind(txtRetreadRegisterFreeRollingRemovalLife)
                .For(v => v.Text)
                .To(vm => vm.FreeRollingRemovalLife)
                .WithConversion<NullableValueConverter>();
            bindingSet.Bind(txtRetreadRegisterFreeRollingRemovalLife)
                .For(v => v.Enabled)
                .To(vm => vm.FitmentFreeRolling);
        }
        /// <summary>
        /// Same pattern, with FitmentTrailer controlling its switch and its removal-life field.
        /// </summary>
        private void BindTrailer(MvxFluentBindingDescriptionSet<RegisterRetreadPageActivity, RegisterRetreadPageViewModel> bindingSet)
        {
            var tvRetreadRegisterTrailerText = FindViewById<TextView>(Resource.Id.tvRetreadRegisterTrailerText);
            bindingSet.Bind(tvRetreadRegisterTrailerText)
                .For(v => v.Text)
                .To(vm => vm.TrailerText);
            var chkRetreadRegisterTrailer = FindViewById<Android.Widget.Switch>(Resource.Id.chkRetreadRegisterTrailer);
            bindingSet.Bind(chkRetreadRegisterTrailer)
                .For(v => v.Checked)
                .To(vm => vm.FitmentTrailer);

            var txtRetreadRegisterTrailerRemovalLife = FindViewById<EditText>(Resource.Id.txtRetreadRegisterTrailerRemovalLife);
            bindingSet.Bind(txtRetreadRegisterTrailerRemovalLife)
                .For(v => v.Text)
                .To(vm => vm.TrailerRemovalLife)
                .WithConversion<NullableValueConverter>();
            bindingSet.Bind(txtRetreadRegisterTrailerRemovalLife)
                .For(v => v.Enabled)
                .To(vm => vm.FitmentTrailer);
        }

        /// <summary>
        /// Binds the three footer buttons. Each one gets its text, its command and its visibility
        /// from the view model, so which buttons show depends on the page flags rather than on any
        /// code in this activity.
        /// </summary>
        private void SetupBindingsForNavigation(MvxFluentBindingDescriptionSet<RegisterRetreadPageActivity, RegisterRetreadPageViewModel> bindingSet)
        {
            var btnTireProductPreviousFirstScreen = FindViewById<Button>(Resource.Id.btnTireProductPreviousFirstScreen);
            bindingSet.Bind(btnTireProductPreviousFirstScreen)
                .For(v => v.Text)
                .To(vm => vm.BackText);
            bindingSet.Bind(btnTireProductPreviousFirstScreen)
                .For(v => v.BindClick())
                .To(vm => vm.MovePreviousCommand);
            bindingSet.Bind(btnTireProductPreviousFirstScreen)
                .For(v => v.BindVisible())
                .To(vm => vm.UseRemovalLifeVisibility);

            // Despite its id, this button shows NextText and runs MoveNextCommand. It is visible
            // with the first page through PatternOriginVisibility.
            var btnTireProductPreviousSecondScreen = FindViewById<Button>(Resource.Id.btnTireProductPreviousSecondScreen);
            bindingSet.Bind(btnTireProductPreviousSecondScreen)
                .For(v => v.Text)
                .To(vm => vm.NextText);
            bindingSet.Bind(btnTireProductPreviousSecondScreen)
                .For(v => v.BindClick())
                .To(vm => vm.MoveNextCommand);
            bindingSet.Bind(btnTireProductPreviousSecondScreen)
                .For(v => v.BindVisible())
                .To(vm => vm.PatternOriginVisibility);

            // Save has its own visibility flag, SaveVisibility, which does not depend on either
            // page flag used above.
            var btnTireProductSave = FindViewById<Button>(Resource.Id.btnTireProductSave);
            bindingSet.Bind(btnTireProductSave)
                .For(v => v.Text)
                .To(vm => vm.SaveText);
            bindingSet.Bind(btnTireProductSave)
                .For(v => v.BindClick())
                .To(vm => vm.SaveNewTireCommand);
            bindingSet.Bind(btnTireProductSave)
                .For(v => v.BindVisible())
                .To(vm => vm.SaveVisibility);
        }
    }
}
