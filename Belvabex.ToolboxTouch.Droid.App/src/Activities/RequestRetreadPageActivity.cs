/*
 * Android screen for requesting a retread, where each form field is bound to a
 * RequestRetreadPageViewModel through MvvmCross. OnCreate applies the theme, inflates the layout
 * and sets up the toolbar, then SetupBindings wires the hints, texts, errors and search commands
 * and applies them in one step. Edits to the size, brand and pattern fields are also pushed
 * straight to the view model. Clicks or long clicks open searches tagged by the string constants.
 * Leaving or saving goes through the toolbar menu, and any touch dismisses the keyboard.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Google.Android.Material.TextField;
using Java.Util;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
	/// <summary>
	/// Because of ConfigurationChanges, rotation and screen size changes do not recreate the
	/// activity, and the bindings are kept. SingleTop reuses the instance if it is already at the
	/// top of the stack.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, 
		ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class RequestRetreadPageActivity : MvxActivity<RequestRetreadPageViewModel>
    {
		/// <summary>
		/// These tags are passed as the SearchCommand parameter, so the one command can tell which
		/// list the user wants to search.
		/// </summary>
		const string SIZE_SEARCH = "SIZE";
        const string BRAND_SEARCH = "BRAND";
		const string PATTERN_SEARCH = "PATTERN";
        const string PRODUCT_CATEGORY_SEARCH = "PRODUCT_CATEGORY";
		const string SPEED_SYMBOL_SEARCH = "SPEED_SYMBOL";

		protected override void OnCreate(Bundle savedInstanceState)
        {
			base.OnCreate(savedInstanceState);

            // The theme must be set before SetContentView so the inflated views take its styles.
            // The Light style in the attribute is only the default and is overridden here when the
            // dark theme is selected.
            if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Light)
                SetTheme(Resource.Style.Light);
            else
                SetTheme(Resource.Style.Dark);

            SetContentView(Resource.Layout.request_retread_page);

            // Making the toolbar the action bar sends its navigation icon and menu items to
            // OnOptionsItemSelected.
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            toolbar.SetNavigationIcon(Resource.Drawable.ic_back_white);

            SetupBindings();
        }

		void SetupBindings()
		{
            // Bindings added to the set take effect only when Apply is called at the end of this
            // method.
            var set = this.CreateBindingSet<RequestRetreadPageActivity, RequestRetreadPageViewModel>();

		    var toolbarTitle = FindViewById<TextView>(Resource.Id.view_toolbar_title);
            set.Bind(toolbarTitle).For(c => c.Text).To(vm => vm.Title);

            var sizeLayout = FindViewById<TextInputLayout>(Resource.Id.layout_size);
            set.Bind(sizeLayout).For(control => control.Hint).To(vm => vm.SizeText);

            var sizeText = FindViewById<EditText>(Resource.Id.text_size);
            set.Bind(sizeText).For(control => control.Text).To(vm => vm.SelectedRetreadSizeName);
            // Errors is indexed by the property name as a string, so the key must match the bound
            // property exactly or no error will show.
            set.Bind(sizeText).For(c => c.Error).To(vm => vm.Errors["SelectedRetreadSizeName"]);
            // A long click opens the size search, while a normal tap still lets the user type into
            // the field.
            set.Bind(sizeText).For(control => control.BindLongClick()).To(vm => vm.SearchCommand).CommandParameter(SIZE_SEARCH);
            // TextChanged fires on every keystroke and also when the binding writes a value coming
            // from the view model. So OnRetreadSizeSelected runs for typed text and for
            // programmatic updates alike.
            sizeText.TextChanged += async (s, e) =>
                await ViewModel.OnRetreadSizeSelected(((EditText)s).Text);

            var brandLayout = FindViewById<TextInputLayout>(Resource.Id.layout_brand);
            set.Bind(brandLayout).For(control => control.Hint).To(vm => vm.BrandText);

            var brandText = FindViewById<EditText>(Resource.Id.text_brand);
            set.Bind(brandText).For(control => control.Text).To(vm => vm.SelectedRetreadBrandName);
            set.Bind(brandText).For(c => c.Error).To(vm => vm.Errors["SelectedRetreadBrandName"]);
            set.Bind(brandText).For(control => control.BindLongClick()).To(vm => vm.SearchCommand).CommandParameter(BRAND_SEARCH);
            brandText.TextChanged += async (s, e) =>
                await ViewModel.OnRetreadBrandSelected(((EditText)s).Text);

            var patternLayout = FindViewById<TextInputLayout>(Resource.Id.layout_pattern);
            set.Bind(patternLayout).For(control => control.Hint).To(vm => vm.PatternText);

            var patternText = FindViewById<EditText>(Resource.Id.text_pattern);
            set.Bind(patternText).For(control => control.Text).To(vm => vm.SelectedRetreadPatternName);
            set.Bind(patternText).For(c => c.Error).To(vm => vm.Errors["SelectedRetreadPatternName"]);
            set.Bind(patternText).For(control => control.BindLongClick()).To(vm => vm.SearchCommand).CommandParameter(PATTERN_SEARCH);
            patternText.TextChanged += (s, e) =>
                ViewModel.OnRetreadPatternSelected(((EditText)s).Text);

            var productCategoryLayout = FindViewById<TextInputLayout>(Resource.Id.layout_product_category);
            set.Bind(productCategoryLayout).For(control => control.Hint).To(vm => vm.ProductCategoryText);

            var productCategoryText = FindViewById<EditText>(Resource.Id.text_product_category);
            set.Bind(productCategoryText).For(control => control.Text).To(vm => vm.SelectedProductCategoryName);
            // Unlike size, brand and pattern, product category reacts to a plain click, so a tap
            // opens the search.
            set.Bind(productCategoryText).For(control => control.BindClick()).To(vm => vm.SearchCommand).CommandParameter(PRODUCT_CATEGORY_SEARCH);
            set.Bind(productCategoryText).For(control => control.Error).To(vm => vm.Errors["SelectedProductCategoryName"]);

            var loadIndexLayoutSingle = FindViewById<TextInputLayout>(Resource.Id.layout_load_index_single);
            // The single load index, dual load index and speed rating layouts share
            // IsProductCategoryVisible, so they show or hide together. The converter turns the
            // bool into a View visibility value.
            set.Bind(loadIndexLayoutSingle).For(control => control.Visibility).To(vm => vm.IsProductCategoryVisible).WithConversion<BoolToVisibilityConverter>();
            set.Bind(loadIndexLayoutSingle).For(control => control.Hint).To(vm => vm.LoadIndexSingleText);

            var loadIndexTextSingle = FindViewById<EditText>(Resource.Id.text_load_index_single);
            set.Bind(loadIndexTextSingle).For(control => control.Text).To(vm => vm.LoadIndexSingle);

            var loadIndexLayoutDual = FindViewById<TextInputLayout>(Resource.Id.layout_load_index_dual);
            set.Bind(loadIndexLayoutDual).For(control => control.Visibility).To(vm => vm.IsProductCategoryVisible).WithConversion<BoolToVisibilityConverter>();
            set.Bind(loadIndexLayoutDual).For(control => control.Hint).To(vm => vm.LoadIndexDualText);

            var loadIndexTextDual = FindViewById<EditText>(Resource.Id.text_load_index_dual);
            set.Bind(loadIndexTextDual).For(control => control.Text).To(vm => vm.LoadIndexDual);

            var speedRatingLayout = FindViewById<TextInputLayout>(Resource.Id.layout_speed_rating);
            set.Bind(speedRatingLayout).For(control => control.Visibility).To(vm => vm.IsProductCategoryVisible).WithConversion<BoolToVisibilityConverter>();
            set.Bind(speedRatingLayout).For(control => control.Hint).To(vm => vm.SpeedRatingText);

            var speedRatingText = FindViewById<EditText>(Resource.Id.text_speed_rating);
            // The binding path goes through SpeedRating, so the field shows the display text of
            // whatever speed rating object the view model holds.
            set.Bind(speedRatingText).For(control => control.Text).To(vm => vm.SpeedRating.DisplayText);
            set.Bind(speedRatingText).For(control => control.BindClick()).To(vm => vm.SearchCommand).CommandParameter(SPEED_SYMBOL_SEARCH);

            var otdLayout = FindViewById<TextInputLayout>(Resource.Id.layout_otd);
            set.Bind(otdLayout).For(control => control.Hint).To(vm => vm.OTDText);

            var otdText = FindViewById<EditText>(Resource.Id.text_otd);
            // The converter formats and parses the double in the user's culture. For example, a
            // value of 1.5 shows as "1,5" when the culture uses a comma as its decimal separator.
            set.Bind(otdText).For(control => control.Text).To(vm => vm.RetreadOTD).WithConversion<DoubleToStringUserCultureConverter>();
			// UserCultureInfo is read once here rather than bound, so ViewModel must already be
			// set when SetupBindings runs.
			otdText?.SetNumberDecimalInputType(ViewModel.UserCultureInfo);
            set.Bind(otdText).For(control => control.Error).To(vm => vm.Errors["RetreadOTD"]);

            var layoutComment = FindViewById<TextInputLayout>(Resource.Id.layout_comment);
            set.Bind(layoutComment).For(control => control.Hint).To(vm => vm.CommentText);

            var textComment = FindViewById<EditText>(Resource.Id.text_comment);
            set.Bind(textComment).For(control => control.Text).To(vm => vm.Comment);

            set.Apply();
        }

        /// <summary>
        /// With an empty override the hardware back key does nothing, so the screen can only be
        /// left through the toolbar home button, which runs GoBackCommand.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        /// <summary>
        /// Every touch anywhere first clears the current focus and hides the soft keyboard. The
        /// event is then passed to the base dispatch, so the touched view still receives it.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            var view = CurrentFocus;
            if (view != null)
            {
                view.ClearFocus();
                var inputMethodManager = (InputMethodManager)view.Context.GetSystemService(Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(view.WindowToken, 0);
            }

            return base.DispatchTouchEvent(ev);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // This menu supplies the menu_save item that is handled in OnOptionsItemSelected.
            MenuInflater.Inflate(Resource.Menu.menu_popup_default, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
			// Home is the id raised by the toolbar navigation icon. Any other item falls through
			// to the base handling.
			switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    ViewModel.GoBackCommand.Execute();
                    break;
                case Resource.Id.menu_save:
                    ViewModel.SaveCommand.Execute();
                    break;                
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
