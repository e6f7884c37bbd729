/*
 * Shows a searchable selection list for a BaseSelectionViewModel and sends user actions back to
 * that view model. OnCreate applies the theme and layout, sets the toolbar as the action bar,
 * locks orientation when required, wires every MvvmCross binding and styles the views. It then
 * invalidates the options menu so that OnCreateOptionsMenu can add a done item when IsDoneVisible
 * is true. The done item runs SaveCommand, while the hardware back button and the toolbar arrow
 * both run GoBackCommand. The search field takes focus and opens the keyboard once it is attached,
 * and the keyboard is hidden again on pause.
 */
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.DrawerLayout.Widget;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using ApplicationTheme = Belvabex.ToolboxTouch.Domain.Helpers.ApplicationHelper.ApplicationTheme;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
    /// <summary>
    /// The attribute starts the activity with the Light style, and OnCreate then chooses Light or
    /// Dark from ApplicationHelper.SelectedTheme.
    /// </summary>
    [Activity(Label = "", Theme = "@style/Light")]
    public class BaseSelectionActivity : BaseActivity<BaseSelectionViewModel>
    {
        /// <summary>
        /// Reached after the InvalidateOptionsMenu call in OnCreate. The done item is inflated only
        /// when IsDoneVisible is true, and its title comes from DimensionHelper.GetMenuItemTitle
        /// using DoneText. Returning true keeps the menu shown even when nothing was inflated.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            base.OnCreateOptionsMenu(menu);

            if (ViewModel.IsDoneVisible) //This determines if done menu item is displayed
            {
                MenuInflater.Inflate(Resource.Menu.SaveMenuItemMenu, menu);

                // This relies on SaveMenuItemMenu containing an item with doneId; FindItem is only
                // reached after that menu was inflated.
                var doneMenuItem = menu.FindItem(Resource.Id.doneId);
                doneMenuItem.SetTitle(DimensionHelper.GetMenuItemTitle(ViewModel.DoneText, true));
            }

            return true;
        }

        /// <summary>
        /// Only the done item triggers SaveCommand, and every item, done included, is still passed
        /// on to the base handler.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            //Check if the menu item selected is the done menu item
            if (item.ItemId == Resource.Id.doneId)
            {
                ViewModel.SaveCommand.Execute();
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Handles the back buton press
        /// </summary>
        public override async void OnBackPressed()
        {
            // Base OnBackPressed is not called, so the activity does not finish on its own;
            // leaving the screen depends entirely on what GoBackCommand does.
            await ViewModel.GoBackCommand.ExecuteAsync();
        }

        #region Protected Methods

        /// <summary>
        /// Reading ViewModel.IsDoneVisible and IsAllowLandscapeMode further down depends on
        /// base.OnCreate having run first.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            //Sets the theme
            if (ApplicationHelper.SelectedTheme == ApplicationTheme.Light)
            {
                SetTheme(Resource.Style.Light);
            }
            else
            {
                SetTheme(Resource.Style.Dark);
            }

            SetContentView(Resource.Layout.BaseSelectionLayout);

            var toolbar = FindViewById<Toolbar>(Resource.Id.masterToolbarId);
            // The toolbar becomes the support action bar, so SupportActionBar below and the
            // inflated options menu both act on it.
            SetSupportActionBar(toolbar);

            //show back button if only search header with list items
            if (!ViewModel.IsDoneVisible)
            {
                // The back arrow appears only on screens without a done item, and its click is
                // routed to GoBackCommand, matching the hardware back button.
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.icon_back_96);
                FindViewById<Toolbar>(Resource.Id.masterToolbarId).NavigationClick += HandleNavigationClick;
            }

            //Lock the screen orientation to portrait unless landscape mode is allowed and the device is a tablet
            if (!ViewModel.IsAllowLandscapeMode || !DimensionHelper.IsDeviceTablet())
            {
                // Portrait is forced unless landscape is allowed and the device is a tablet. For
                // example, a phone with IsAllowLandscapeMode true is still locked to portrait.
                RequestedOrientation = ScreenOrientation.Portrait;
            }

            SetupBindings();
            StyleView();

            //this is very important, this will trigger OnCreateOptionsMenu to build the android menu item
            InvalidateOptionsMenu();

            //This tricks is doing to a delay to focus and will bring up the keyboard
            SetStartupFocusField();
        }

        /// <summary>
        /// The keyboard opened by SetStartupFocusField is closed before the activity loses the
        /// foreground.
        /// </summary>
        protected override void OnPause()
        {
            //Times like field description require the keyboard to be dismissed when returning from nav
            this.HideKeyboard();

            base.OnPause();
        }

        /// <summary>
        /// Every colour comes from a ToolboxColors string parsed with Color.ParseColor, which
        /// throws if a string is not a valid colour.
        /// </summary>
        protected override void StyleView()
        {
            //Style toolbar
            var toolbar = FindViewById<Toolbar>(Resource.Id.masterToolbarId);
            toolbar.SetBackgroundColor(Color.ParseColor(ToolboxColors.TopMenuBackground));
            toolbar.SetTitleTextColor((int)Color.ParseColor(ToolboxColors.TopMenuForeground));

            //Style search label
            var searchLabelTextView = FindViewById<TextView>(Resource.Id.searchLabelId);
            searchLabelTextView.SetTextColor(Color.ParseColor(ToolboxColors.TextField));

            //Style search textfield area
            var varSearchTextFieldLinearLayout = FindViewById<LinearLayout>(Resource.Id.searchTextFieldLinearLayoutId);
            varSearchTextFieldLinearLayout.SetBackgroundColor(Color.ParseColor(ToolboxColors.TopMenuBackground));

            //style search textfield
            var varSearchTextField = FindViewById<EditText>(Resource.Id.searchEditTextfieldId);
            // The rounded drawable replaces the EditText's default background, and a new one is
            // built on each call.
            varSearchTextField.Background = GetGradientDrawable();
            // This tints the field's compound drawables, such as a search icon, so they match the
            // chosen theme.
            SetLeftAlignedIconBackgroundColor(varSearchTextField);
            varSearchTextField.SetTextColor(Color.ParseColor(ToolboxColors.TextField));
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// All bindings are collected in one set and none takes effect until Apply is called at the
        /// end.
        /// </summary>
        private void SetupBindings()
        {
            var bindingSet = this.CreateBindingSet<BaseSelectionActivity, BaseSelectionViewModel>();

            #region Header Toolbar Bindings
            bindingSet.Bind(FindViewById<TextView>(Resource.Id.masterHeaderToolbarTitleId))
                .To(vm => vm.Title);
            #endregion

            #region Search Bindings
            var tSearchLabel = FindViewById<TextView>(Resource.Id.searchLabelId);
            // Title feeds both the toolbar header and the search label.
            bindingSet.Bind(tSearchLabel).To(vm => vm.Title);

            var tSearchText = FindViewById<TextView>(Resource.Id.elementDescriptionSearchLabelId);
            bindingSet.Bind(tSearchText).To(vm => vm.Subtitle);
            // The subtitle label is bound twice: once for its text and once for its visibility
            // through IsStringNullOrEmptyInverseGoneConverter.
            bindingSet.Bind(tSearchText).For(textView => textView.Visibility).To(vm => vm.Subtitle)
                .WithConversion<IsStringNullOrEmptyInverseGoneConverter>();

            bindingSet.Bind(FindViewById<EditText>(Resource.Id.searchEditTextfieldId)).For(searchText => searchText.Text).To(vm => vm.SearchText);
            #endregion

            #region List Bindings
            var listView = FindViewById<MvxListView>(Resource.Id.selectionActivityListviewId);
            bindingSet.Bind(listView).For(v => v.ItemsSource).To(vm => vm.FilteredItems);

            bindingSet.Bind(listView)
                .For(v => v.ItemClick)
                .To(vm => vm.ItemSelectedCommand);

            // The custom adapter and item template are set before bindingSet.Apply, so the
            // FilteredItems binding fills this adapter rather than the list's default one.
            listView.Adapter = new BaseSelectionListViewAdapter(BaseContext, (IMvxAndroidBindingContext)BindingContext);

            //Determine wich layout to use for the data template
            listView.ItemTemplateId = GetListViewItemTemplateId();
            #endregion

            #region Footer Buttons Bindings
            var headerActionButton = FindViewById<Button>(Resource.Id.headerActionButtonId);
            bindingSet.Bind(headerActionButton).To(vm => vm.HeaderActionButtonText);

            bindingSet.Bind(headerActionButton)
                .For(v => v.Visibility)
                .To(vm => vm.ShowHeaderActionButton)
                .WithConversion<BoolToVisibilityConverter>();
            
            //this click listener will make the button clickable even if the text inside the button does not have standard clickability
            bindingSet.Bind(headerActionButton)
                .For(v => v.BindClick())
                .To(vm => vm.HeaderActionButtonCommand);

            // The table row around the header button is hidden by the same flag, so its space
            // collapses along with the button.
            var viewField1 = FindViewById<View>(Resource.Id.tableRowHeaderActionButtonId);
            bindingSet.Bind(viewField1)
                .For(v => v.Visibility)
                .To(vm => vm.ShowHeaderActionButton)
                .WithConversion<BoolToVisibilityConverter>();



            var footerButton = FindViewById<Button>(Resource.Id.footerActionButtonId);
            bindingSet.Bind(footerButton).To(vm => vm.FooterActionButtonText);

            bindingSet.Bind(footerButton)
                .For(v => v.Visibility)
                .To(vm => vm.ShowFooterActionButton)
                .WithConversion<BoolToVisibilityConverter>();

            bindingSet.Bind(footerButton)
                .For(v => v.BindClick())
                .To(vm => vm.FooterActionButtonCommand);

            // This is the same collapse rule as the header row, applied to the footer row.
            var viewField2 = FindViewById<View>(Resource.Id.tableRowFooterActionButtonId);
            bindingSet.Bind(viewField2)
                .For(v => v.Visibility)
                .To(vm => vm.ShowFooterActionButton)
                .WithConversion<BoolToVisibilityConverter>();
            #endregion

            bindingSet.Apply();
        }

        private void HandleNavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
            // The toolbar arrow calls the synchronous Execute, whereas OnBackPressed awaits
            // ExecuteAsync.
            ViewModel.GoBackCommand.Execute();
        }

        private void SetLeftAlignedIconBackgroundColor(EditText editText)
        {
            // GetCompoundDrawables returns entries for the left, top, right and bottom positions,
            // with null where none is set; the null-conditional call skips those empty slots.
            var drawables = editText.GetCompoundDrawables();

            if (drawables.Any())
            {
                foreach (var drawable in drawables)
                {
                    drawable?.SetColorFilter(Color.ParseColor(ToolboxColors.SecondaryText), PorterDuff.Mode.SrcIn);
                }
            }
        }

        private GradientDrawable GetGradientDrawable()
        {
            var drawable = new GradientDrawable();
            drawable.SetColor((int)Color.ParseColor(ToolboxColors.Background));
            // The radius is 30 pixels, not density-independent units, so the curve looks smaller
            // on denser screens.
            drawable.SetCornerRadius(30f);

            return drawable;
        }

        private int GetListViewItemTemplateId()
        {
            // The layout is chosen once, at binding time, from the last item only. An empty list
            // gives null from LastOrDefault and falls back to the default layout, and later
            // changes to FilteredItems do not change the choice.
            if (ViewModel.FilteredItems.LastOrDefault() is Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models.SelectableTrackedTire)
            {
                return Resource.Layout.TrackedTireListViewLayout;
            }

            return Resource.Layout.BaseSelectionListViewLayout;
        }

        private void SetStartupFocusField()
        {
            var focusControl = FindViewById<EditText>(Resource.Id.searchEditTextfieldId);

            // The handler runs on every attach of the field and never unsubscribes, so each attach
            // delays, focuses and shows the keyboard again.
            focusControl.ViewAttachedToWindow += async (sender, e) =>
            {
                // The 200 ms wait lets the soft keyboard finish opening before the field takes
                // focus.
                await Task.Delay(200); //a small delay works best to guarantee the soft keyboard will finish its opening animation before the edit text focuses
                focusControl.RequestFocus();
                this.ShowKeyboard(); //have to guarantee the soft keyboard is showing when focusing this view
            };
        }

        #endregion


    }
}
