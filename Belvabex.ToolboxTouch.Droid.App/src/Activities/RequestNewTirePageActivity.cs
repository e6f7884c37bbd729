/*
 * Runs the Android form screen for requesting a new tire and ties each of its input fields to
 * RequestNewTirePageViewModel through MvvmCross bindings. OnCreate picks the theme, inflates the
 * layout and sets up the toolbar, then SetupBindings wires hints, values, error messages and
 * search commands into one binding set that takes effect only when it is applied at the end. The
 * toolbar's close and save items call the view model's GoBack and Save commands, and the hardware
 * back button is ignored. Every touch dispatched while a view has focus first clears that focus
 * and hides the soft keyboard.
 */
using System;
using System.Diagnostics;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using AndroidX.AppCompat.Widget;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.Common.App.Core;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Binding;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Android.Widget;
using Android.Views.InputMethods;
using Android.Text;
using Google.Android.Material.TextField;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
    /// <summary>
    /// ConfigurationChanges tells Android not to recreate the activity on orientation, UI mode or
    /// screen layout changes. SingleInstance launch mode keeps it alone in its own task.
    /// </summary>
    [Activity(Label = "",
        Theme = "@style/Light",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout,
        LaunchMode = LaunchMode.SingleInstance,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class RequestNewTirePageActivity : MvxActivity<RequestNewTirePageViewModel>
    {
        #region CONSTANTS

        /// <summary>
        /// The view model's SearchCommand receives these strings as its parameter to tell which
        /// field asked for a search, so changing a literal changes what the view model receives.
        /// </summary>
        private const string SIZE_SEARCH = "SIZE";
        private const string BRAND_SEARCH = "BRAND";
        private const string PATTERN_SEARCH = "PATTERN";
        private const string PRODUCT_CATEGORY_SEARCH = "PRODUCT_CATEGORY";
        private const string STAR_RATING_SEARCH = "STAR_RATING";
        private const string TRA_CODE_SEARCH = "TRA_CODE";
        private const string SPEED_SYMBOL_SEARCH = "SPEED_SYMBOL";

        #endregion

        #region Lifecyles

        /// <summary>
        /// The order matters: the theme is set before the layout is inflated, and bindings are set
        /// up only after the views exist.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Any theme other than Light gets the dark brand style. It is applied after
            // base.OnCreate but before SetContentView, so the inflated views pick it up.
            if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Light)
                SetTheme(Resource.Style.AppTheme_Brand_Default);
            else
                SetTheme(Resource.Style.AppTheme_Brand_Dark);

            SetContentView(Resource.Layout.RequestNewTirePageView);

            // The toolbar must become the support action bar before its navigation icon is set.
            // The icon then raises the Android.Resource.Id.Home item handled in
            // OnOptionsItemSelected.
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            toolbar.SetNavigationIcon(Resource.Drawable.ic_toolbar_close);

            // This must follow SetContentView, because FindViewById only finds views in the
            // inflated layout.
            SetupBindings();
        }

        #endregion

        #region Events

        /// <summary>
        /// Android calls this for every touch event, including down, move and up. While any view
        /// holds focus, each one clears that focus and hides the keyboard.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            View view = CurrentFocus;
            if (view != null)
            {
                view.ClearFocus();
                var inpuMethodManager = (InputMethodManager)view.Context.GetSystemService(InputMethodService);
                inpuMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
            }
            // The event is still passed on, so the touched control receives it as usual. A tap on
            // another EditText can focus it again after the clearing above.
            return base.DispatchTouchEvent(ev);
        }

        /// <summary>
        /// Base is not called, so the hardware back button does nothing. The user can only leave
        /// through the toolbar close icon, which goes through GoBackCommand.
        /// </summary>
        public override void OnBackPressed()
        {
            //do nothing
        }

        /// <summary>
        /// Inflates the menu that holds the new_tire_save action checked in OnOptionsItemSelected.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.new_tire_page_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Handled items still fall through to base, so the return value is whatever base gives,
        /// not a fixed true.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home: // close this screen
                    ViewModel.GoBackCommand.Execute();
                    break;
                case Resource.Id.new_tire_save: // call to action
                    ViewModel.SaveCommand.Execute();
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        #endregion

        #region Databindings

        /// <summary>
        /// Every binding goes into one set, and none is live until Apply runs at the end. Most
        /// fields follow one pattern: the TextInputLayout hint is bound to a label property, and
        /// the EditText is bound to the value and, for validated fields, to an Errors entry.
        /// </summary>
        private void SetupBindings()
        {
            var bindingSet = this.CreateBindingSet<RequestNewTirePageActivity, RequestNewTirePageViewModel>();

            var toolbar = FindViewById<TextView>(Resource.Id.toolbar_title);
            bindingSet.Bind(toolbar).For(c => c.Text).To(vm => vm.Title);

            var sizeLayout = FindViewById<TextInputLayout>(Resource.Id.size_layout);
            bindingSet.Bind(sizeLayout).For(control => control.Hint).To(vm => vm.SizeText);

            var sizeText = FindViewById<EditText>(Resource.Id.size_text);
            bindingSet.Bind(sizeText).For(control => control.Text).To(vm => vm.SelectedSizeName);
            // Errors is indexed by the view model property name. An entry for SelectedSizeName
            // shows as the EditText's error text.
            bindingSet.Bind(sizeText).For(c => c.Error).To(vm => vm.Errors["SelectedSizeName"]);
            // Search opens on a long click, so a plain tap still lets the user type a size
            // directly.
            bindingSet.Bind(sizeText).For(control => control.BindLongClick()).To(vm => vm.SearchCommand).CommandParameter(SIZE_SEARCH);
            // TextChanged fires for typed input and also when the binding writes SelectedSizeName
            // into the field. OnSizeSelected therefore runs in both cases.
            sizeText.TextChanged += async (s, e) => await ViewModel.OnSizeSelected(((EditText)s).Text);

            var brandLayout = FindViewById<TextInputLayout>(Resource.Id.brand_layout);
            bindingSet.Bind(brandLayout).For(control => control.Hint).To(vm => vm.BrandText);

            var brandText = FindViewById<EditText>(Resource.Id.brand_text);
            bindingSet.Bind(brandText).For(control => control.Text).To(vm => vm.SelectedBrandName);
            bindingSet.Bind(brandText).For(c => c.Error).To(vm => vm.Errors["SelectedBrandName"]);
            bindingSet.Bind(brandText).For(control => control.BindLongClick()).To(vm => vm.SearchCommand).CommandParameter(BRAND_SEARCH);
            // Brand follows the size pattern: long click searches, and every text change goes to
            // OnBrandSelected.
            brandText.TextChanged += async (s, e) => await ViewModel.OnBrandSelected(((EditText)s).Text);

            var patternLayout = FindViewById<TextInputLayout>(Resource.Id.pattern_layout);
            bindingSet.Bind(patternLayout).For(control => control.Hint).To(vm => vm.PatternText);

            var patternText = FindViewById<EditText>(Resource.Id.pattern_text);
            bindingSet.Bind(patternText).For(control => control.Text).To(vm => vm.SelectedPatternName);
            bindingSet.Bind(patternText).For(c => c.Error).To(vm => vm.Errors["SelectedPatternName"]);
            bindingSet.Bind(patternText).For(control => control.BindLongClick()).To(vm => vm.SearchCommand).CommandParameter(PATTERN_SEARCH);
            // Unlike size and brand, this handler calls OnPatternSelected without await.
            patternText.TextChanged += (s, e) => ViewModel.OnPatternSelected(((EditText)s).Text);

            var productCategoryLayout = FindViewById<TextInputLayout>(Resource.Id.productcategory_layout);
            bindingSet.Bind(productCategoryLayout).For(control => control.Hint).To(vm => vm.ProductCategoryText);

            var productCategoryText = FindViewById<EditText>(Resource.Id.productcategory_text);
            bindingSet.Bind(productCategoryText).For(control => control.Text).To(vm => vm.SelectedProductCategoryName);
            bindingSet.Bind(productCategoryText).For(c => c.Error).To(vm => vm.Errors["SelectedProductCategoryName"]);
            // Product category opens its search on a normal click rather than a long click.
            bindingSet.Bind(productCategoryText).For(control => control.BindClick()).To(vm => vm.SearchCommand).CommandParameter(PRODUCT_CATEGORY_SEARCH);

            var plyRatingLayout = FindViewById<TextInputLayout>(Resource.Id.plyrating_layout);
            // Ply rating, star rating, compound, TRA code, both load indexes and speed symbol are
            // shown only while IsProductCategoryVisible is true. The converter maps that bool to a
            // View visibility.
            bindingSet.Bind(plyRatingLayout).For(control => control.Visibility).To(vm => vm.IsProductCategoryVisible).WithConversion<BoolToVisibilityConverter>();
            bindingSet.Bind(plyRatingLayout).For(control => control.Hint).To(vm => vm.PlyRatingText);

            var plyRatingText = FindViewById<EditText>(Resource.Id.plyrating_text);
            bindingSet.Bind(plyRatingText).For(control => control.Text).To(vm => vm.PlyRating);

            var starRatingLayout = FindViewById<TextInputLayout>(Resource.Id.starrating_layout);
            bindingSet.Bind(starRatingLayout).For(control => control.Visibility).To(vm => vm.IsProductCategoryVisible).WithConversion<BoolToVisibilityConverter>();
            bindingSet.Bind(starRatingLayout).For(control => control.Hint).To(vm => vm.StarRatingText);

            var starratingText = FindViewById<EditText>(Resource.Id.starrating_text);
            // The field shows the Description of the selected StarRating object. A click opens the
            // star rating search.
            bindingSet.Bind(starratingText).For(control => control.Text).To(vm => vm.StarRating.Description);
            bindingSet.Bind(starratingText).For(control => control.BindClick()).To(vm => vm.SearchCommand).CommandParameter(STAR_RATING_SEARCH);

            var compoundLayout = FindViewById<TextInputLayout>(Resource.Id.compound_layout);
            bindingSet.Bind(compoundLayout).For(control => control.Visibility).To(vm => vm.IsProductCategoryVisible).WithConversion<BoolToVisibilityConverter>();
            bindingSet.Bind(compoundLayout).For(control => control.Hint).To(vm => vm.CompoundText);

            var compoundText = FindViewById<EditText>(Resource.Id.compound_text);
            bindingSet.Bind(compoundText).For(control => control.Text).To(vm => vm.Compound);

            var traCodeLayout = FindViewById<TextInputLayout>(Resource.Id.tracode_layout);
            bindingSet.Bind(traCodeLayout).For(control => control.Visibility).To(vm => vm.IsProductCategoryVisible).WithConversion<BoolToVisibilityConverter>();
            bindingSet.Bind(traCodeLayout).For(control => control.Hint).To(vm => vm.TraCodeText);

            var traCodeText = FindViewById<EditText>(Resource.Id.tracode_text);
            // The field shows only the TraName of the selected TraCode. Picking one goes through
            // the click-bound search.
            bindingSet.Bind(traCodeText).For(control => control.Text).To(vm => vm.TraCode.TraName);
            bindingSet.Bind(traCodeText).For(control => control.BindClick()).To(vm => vm.SearchCommand).CommandParameter(TRA_CODE_SEARCH);

            var loadIndexSingleLayout = FindViewById<TextInputLayout>(Resource.Id.loadindex_single_layout);
            bindingSet.Bind(loadIndexSingleLayout).For(control => control.Visibility).To(vm => vm.IsProductCategoryVisible).WithConversion<BoolToVisibilityConverter>();
            bindingSet.Bind(loadIndexSingleLayout).For(control => control.Hint).To(vm => vm.LoadIndexSingleText);

            var loadIndexSingleText = FindViewById<EditText>(Resource.Id.loadindex_single_text);
            bindingSet.Bind(loadIndexSingleText).For(control => control.Text).To(vm => vm.LoadIndexSingle);

            var loadIndexDualLayout = FindViewById<TextInputLayout>(Resource.Id.loadindex_dual_layout);
            bindingSet.Bind(loadIndexDualLayout).For(control => control.Visibility).To(vm => vm.IsProductCategoryVisible).WithConversion<BoolToVisibilityConverter>();
            bindingSet.Bind(loadIndexDualLayout).For(control => control.Hint).To(vm => vm.LoadIndexDualText);

            var loadIndexDualText = FindViewById<EditText>(Resource.Id.loadindex_dual_text);
            bindingSet.Bind(loadIndexDualText).For(control => control.Text).To(vm => vm.LoadIndexDual);

            var speedSymbolLayout = FindViewById<TextInputLayout>(Resource.Id.speedsymbol_layout);
            bindingSet.Bind(speedSymbolLayout).For(control => control.Visibility).To(vm => vm.IsProductCategoryVisible).WithConversion<BoolToVisibilityConverter>();
            bindingSet.Bind(speedSymbolLayout).For(control => control.Hint).To(vm => vm.SpeedRatingText);

            var speedSymbolText = FindViewById<EditText>(Resource.Id.speedsymbol_text);
            // The field displays SpeedRating.DisplayText and is chosen through the click-bound
            // SPEED_SYMBOL search.
            bindingSet.Bind(speedSymbolText).For(control => control.Text).To(vm => vm.SpeedRating.DisplayText);
            bindingSet.Bind(speedSymbolText).For(control => control.BindClick()).To(vm => vm.SearchCommand).CommandParameter(SPEED_SYMBOL_SEARCH);

            var newTireOTDLayout = FindViewById<TextInputLayout>(Resource.Id.newtireotd_layout);
            bindingSet.Bind(newTireOTDLayout).For(control => control.Hint).To(vm => vm.OTDText);

            var newTireOTDText = FindViewById<EditText>(Resource.Id.newtireotd_text);
            // NewTireOTD is a double, so the converter turns it to and from text in the user's
            // culture.
            bindingSet.Bind(newTireOTDText).For(control => control.Text).To(vm => vm.NewTireOTD).WithConversion<DoubleToStringUserCultureConverter>();
            bindingSet.Bind(newTireOTDText).For(c => c.Error).To(vm => vm.Errors["NewTireOTD"]);
            // The input type is set from the view model's UserCultureInfo. If the view is missing,
            // the null-conditional skips the call and ViewModel is not read here.
            newTireOTDText?.SetNumberDecimalInputType(ViewModel.UserCultureInfo);
            
            var commentLayout = FindViewById<TextInputLayout>(Resource.Id.comment_layout);
            bindingSet.Bind(commentLayout).For(control => control.Hint).To(vm => vm.CommentText);

            var commentText = FindViewById<EditText>(Resource.Id.comment_text);
            bindingSet.Bind(commentText).For(control => control.Text).To(vm => vm.Comment);

            // Apply pushes the initial view model values into the views. That fires the
            // TextChanged handlers attached above for any field whose text changes.
            bindingSet.Apply();
        }

        #endregion
    }
}
