/*
 * Shows the tracker's vehicle list with a search bar, three filter checkboxes, an empty-results
 * message and a sync/download menu, all bound to TrackerVehiclesViewModel through MvvmCross fluent
 * bindings. OnViewCreated sets up the toolbar, applies one binding set for the views and
 * subscribes to view-model property changes, which OnDestroyView removes again. Menu items only
 * exist once OnCreateOptionsMenu inflates them, so they are bound there with a second binding set.
 * The toolbar arrow and the back handler both go through GoBackCommand, and scrolling the list
 * hides the keyboard and the filter pane.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Nfc;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection;
using Belvabex.ToolboxTouch.Droid.App.Bindings;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AndroidX.AppCompat.Views;
using AndroidX.AppCompat.Widget;
using Android.Content.Res;
using Belvabex.ToolboxTouch.Droid.App.Adapters.Tracker;
using Android.Graphics;
using Belvabex.ToolboxTouch.Droid.App.Controls;
using Belvabex.Common.App.Core;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    /// <summary>
    /// Places the fragment in the flMainContent container and adds the transaction to the back
    /// stack.
    /// </summary>
    [MvxFragmentPresentation(
        AddToBackStack = true,
        FragmentContentId = Resource.Id.flMainContent)]
    public class TrackerVehiclesFragment : BaseFragment<TrackerVehiclesViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// The sync menu item, whose icon shows whether HasUnsyncedChanges is set; it is assigned
        /// in OnCreateOptionsMenu.
        /// </summary>
        private IMenuItem MenuRefreshButton;

        /// <summary>
        /// Found by the download id; the code uses it without a null check, so the inflated menu
        /// must contain that item.
        /// </summary>
        private IMenuItem MenuTirematicsIcon;

        protected override int FragmentId
        {
            get
            {
                return Resource.Layout.fragment_trackervehicles;
            }
        }

        public override void OnViewCreated(
            View view,
            Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            this.TrySetAppCompatToolBar(view)
                .TrySetSupportActionBarHomeBackArrow()
                .RequestMenuCreationFromParent();

            var toolbar = view.FindViewById<Toolbar>(Resource.Id.trackervehicles_appbarmain);
            // Sends the toolbar arrow to the same GoBackCommand that HandleOnBackPressed uses.
            toolbar.NavigationClick += HandleNavigationClick;

            SetupBindings(view);

            // Paired with the unsubscribe in OnDestroyView. The handler reaches into this.View,
            // which is gone after the view is destroyed.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;

            // Closes a keyboard that the IsSearchFocused handler may have opened for the search
            // bar.
            Activity.HideKeyboard();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            // The home_page menu must hold both the trackervehicles_refresh and download items
            // that are looked up below.
            inflater.Inflate(Resource.Menu.home_page, menu);
            this.MenuRefreshButton = menu.FindItem(Resource.Id.trackervehicles_refresh);
            // MenuRefreshButton has to be assigned before this call. SetMenuRefreshIcon is also
            // reached from ViewModel_PropertyChanged; a HasUnsyncedChanges change that arrives
            // before the menu is inflated finds the field still null and leaves the icon to this
            // call.
            SetMenuRefreshIcon();

            this.MenuTirematicsIcon = menu.FindItem(Resource.Id.download);
            // The icon is set before BindMenuBar runs, because that method binds the color of this
            // item's Icon cast as IconDrawable; any other drawable type would give it null.
            this.MenuTirematicsIcon.SetIconDrawable(Context, ViewModel.DownloadIcon, Resource.Drawable.baseline_file_download_36);

            // A separate binding set from SetupBindings, since the menu items it binds do not
            // exist until this callback.
            var bindingSet = this.CreateBindingSet<TrackerVehiclesFragment, TrackerVehiclesViewModel>();

            this.BindMenuBar(bindingSet);

            bindingSet.Apply();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case (Resource.Id.trackervehicles_refresh):
                    // The sync is started without awaiting. Every item, refresh included, then
                    // still reaches the base implementation, whose result is returned.
                    this.ViewModel.SyncCommand.ExecuteAsync();
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The system back button goes through the view model's GoBackCommand rather than popping
        /// the fragment directly.
        /// </summary>
        public void HandleOnBackPressed()
        {
            ViewModel.GoBackCommand.ExecuteAsync();
        }

        protected override void StyleView(View view)
        {
            base.StyleView(view);

            // Each id must resolve to an InputLineItem_CheckBox in the layout, because the element
            // is used without a null check.
            var filterControls = new List<int>
            {
                Resource.Id.filterPane_tirematicsEquipped,
                Resource.Id.filterPane_unknownTires,
                Resource.Id.filterPane_overdue
            };

            filterControls.ForEach(controlId =>
            {
                var element = view.FindViewById<InputLineItem_CheckBox>(controlId);

                element.Color = Color.ParseColor(ToolboxColors.AdvancedSearchForeground);
                element.CheckboxWeight = 0f;
            });
        }

        /// <summary>
        /// Only IsSearchFocused and HasUnsyncedChanges are acted on; any other property name falls
        /// through.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(TrackerVehiclesViewModel.IsSearchFocused):

                    // Only a change to true acts. A change to false does nothing here, and the
                    // keyboard is closed instead by scrolling or by OnDestroyView.
                    if (ViewModel.IsSearchFocused)
                    {
                        this.View
                            .FindViewById(Resource.Id.filterPane_searchBar)
                            .RequestFocus();

                        Activity.ShowKeyboard();
                    }

                    break;

                case nameof(TrackerVehiclesViewModel.HasUnsyncedChanges):

                    SetMenuRefreshIcon();
                    break;
            }
        }

        private void SetMenuRefreshIcon()
        {
            // For example, HasUnsyncedChanges true gives the cloud-upload icon, and false gives
            // cloud-done.
            var drawableId = ViewModel.HasUnsyncedChanges ? Resource.Drawable.baseline_cloud_upload_white_48 : Resource.Drawable.baseline_cloud_done_white_48;

            MenuRefreshButton?.SetIcon(drawableId);
        }

        private void SetupBindings(View view)
        {
            // All view bindings are collected into this one set and take effect together when
            // Apply runs at the end.
            var bindingSet = this.CreateBindingSet<TrackerVehiclesFragment, TrackerVehiclesViewModel>();

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.trackervehicles_toolbar_title))
                .For(c => c.Text)
                .To(vm => vm.Title);

            this.BindSearchBar(view, bindingSet);
            this.BindFilters(view, bindingSet);
            this.BindVehiclesList(view, bindingSet);
            this.BindNoVehiclesFound(view, bindingSet);

            bindingSet.Apply();
        }

        private void BindMenuBar(MvxFluentBindingDescriptionSet<TrackerVehiclesFragment, TrackerVehiclesViewModel> bindingSet)
        {
            bindingSet.Bind(MenuTirematicsIcon)
                .For(i => i.BindVisible())
                .To(vm => vm.IsTirematicsEnabled);

            // Alpha 102 of 255 makes the inactive tint 40% opaque. The change is made on a local
            // Color copy of the parsed value.
            var iconColor = Color.ParseColor(ToolboxColors.Inactive);
            iconColor.A = System.Convert.ToByte(102);

            // With IsTirematicsDownloading true the icon gets the Active color. With false it gets
            // the 40%-alpha Inactive color built above.
            bindingSet.Bind(MenuTirematicsIcon.Icon as IconDrawable)
                .For(i => i.BindColor())
                .WithDictionaryConversion(
                    DictionaryConversionHelper.ForBool<Color>(
                        Color.ParseColor(ToolboxColors.Active),
                        iconColor)) // inactive icon color
                .To(vm => vm.IsTirematicsDownloading);
        }

        private void BindSearchBar(View view, MvxFluentBindingDescriptionSet<TrackerVehiclesFragment, TrackerVehiclesViewModel> bindingSet)
        {
            var searchBar = view.FindViewById<SearchBar>(Resource.Id.filterPane_searchBar);

            this.SetLeftAlignedIconBackgroundColor(searchBar);
            // The caps-characters flag only asks the keyboard for capitals. The AllCaps filter
            // also converts typed or pasted text to upper case before it reaches
            // VehiclesSearchText.
            searchBar.InputType = InputTypes.ClassText | InputTypes.TextFlagCapCharacters;
            searchBar.SetFilters(new IInputFilter[] {new InputFilterAllCaps()});

            bindingSet.Bind(searchBar)
                .For(c => c.Text)
                .To(vm => vm.VehiclesSearchText);

            bindingSet.Bind(searchBar)
                .For(search => search.Hint)
                .To(vm => vm.EnterVehicleIDToInspectOrRegister);

            var filterButton = view.FindViewById<ImageView>(Resource.Id.filterPane_filterImageButton);

            bindingSet.Bind(filterButton)
                .For(c => c.BindClick())
                .To(vm => vm.FilterCommand);

            // IsFilterPaneVisible true shows the up arrow and false the down arrow. The same
            // property drives the pane's visibility in BindFilters.
            bindingSet.Bind(filterButton)
                .For(c => c.BindDrawableId())
                .WithDictionaryConversion(
                    DictionaryConversionHelper.ForBool(Resource.Drawable.baseline_arrow_up_24, Resource.Drawable.baseline_arrow_down_24))
                .To(vm => vm.IsFilterPaneVisible);
        }

        private void BindFilters(View view, MvxFluentBindingDescriptionSet<TrackerVehiclesFragment, TrackerVehiclesViewModel> bindingSet)
        {
            var filtersPane = view.FindViewById<LinearLayout>(Resource.Id.filterPane);

            // HideFilterPane, called while the list scrolls, collapses this pane through the same
            // property.
            bindingSet.Bind(filtersPane)
                .For(c => c.Visibility)
                .To(vm => vm.IsFilterPaneVisible)
                .WithConversion(new BoolToVisibilityConverter());

            // Each of the three checkboxes has its label bound to a view-model text and its
            // Checked state bound to its own IsFilterBy flag.
            var tirematicEquippedCheckbox = view.FindViewById<InputLineItem_CheckBox>(Resource.Id.filterPane_tirematicsEquipped);

            bindingSet.Bind(tirematicEquippedCheckbox)
                .For(c => c.Label)
                .To(vm => vm.TirematicsEquippedLabel);

            bindingSet.Bind(tirematicEquippedCheckbox)
                .For(c => c.Checked)
                .To(vm => vm.IsFilterByTPMS);

            var unknownTireCheckbox = view.FindViewById<InputLineItem_CheckBox>(Resource.Id.filterPane_unknownTires);

            bindingSet.Bind(unknownTireCheckbox)
                .For(c => c.Label)
                .To(vm => vm.HasUnknownTiresLabel);

            bindingSet.Bind(unknownTireCheckbox)
                .For(c => c.Checked)
                .To(vm => vm.IsFilterByUnknownTire);

            var overdueCheckbox = view.FindViewById<InputLineItem_CheckBox>(Resource.Id.filterPane_overdue);

            bindingSet.Bind(overdueCheckbox)
                .For(c => c.Label)
                .To(vm => vm.OverdueLabel);

            bindingSet.Bind(overdueCheckbox)
                .For(c => c.Checked)
                .To(vm => vm.IsFilterByOverdue);
        }

        private void BindVehiclesList(View view, MvxFluentBindingDescriptionSet<TrackerVehiclesFragment, TrackerVehiclesViewModel> bindingSet)
        {
            var search = view.FindViewById<MvxRecyclerView>(Resource.Id.trackervehicles_recycler);

            // A tapped row is passed to VehicleSelectedCommand.
            bindingSet.Bind(search)
                .For(rv => rv.ItemClick)
                .To(vm => vm.VehicleSelectedCommand);

            bindingSet.Bind(search)
                .For(rv => rv.ItemsSource)
                .To(vm => vm.Vehicles);

            // The adapter and template selector are set before SetupBindings calls Apply, so the
            // ItemsSource binding delivers Vehicles to this adapter.
            search.Adapter = new TrackerVehicleRecyclerAdapter((IMvxAndroidBindingContext)BindingContext);
            search.ItemTemplateSelector = new TrackerVehicleListingSelector();

            search.ScrollChange += HandleVehiclesScrollChange;
        }

        private void BindNoVehiclesFound(View view, MvxFluentBindingDescriptionSet<TrackerVehiclesFragment, TrackerVehiclesViewModel> bindingSet)
        {
            var noResultsTextView = view.FindViewById<TextView>(Resource.Id.trackervehicles_noVehiclesFound);

            bindingSet.Bind(noResultsTextView)
                .For(c => c.Text)
                .To(vm => vm.EmptyVehiclesText);

            // The empty-results text is shown or hidden by NoVehicles, independently of the list.
            bindingSet.Bind(noResultsTextView)
                .For(x => x.Visibility)
                .To(vm => vm.NoVehicles)
                .WithConversion(new BoolToVisibilityConverter());
        }

        private void HandleNavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
            ViewModel.GoBackCommand.ExecuteAsync();
        }

        private void SetLeftAlignedIconBackgroundColor(EditText editText)
        {
            // GetCompoundDrawables returns four slots (left, top, right, bottom), with null for an
            // empty slot. Any() is therefore true whenever there are slots, and only the null
            // check skips absent drawables. Every present drawable is tinted, not only the left
            // one.
            var compoundDrawables = editText.GetCompoundDrawables();

            if (compoundDrawables.Any())
            {
                foreach (var drawable in compoundDrawables)
                {
                    if (drawable != null)
                    {
                        // SrcIn keeps the drawable's alpha shape but replaces its colors with
                        // SecondaryText.
                        drawable.SetColorFilter(Color.ParseColor(ToolboxColors.SecondaryText), PorterDuff.Mode.SrcIn);
                    }
                }
            }
        }

        private void HandleVehiclesScrollChange(object o, View.ScrollChangeEventArgs e)
        {
            // ScrollChange also fires when the list is in the idle state, and those calls are
            // ignored. Only dragging or settling scrolls hide the keyboard and collapse the filter
            // pane.
            if (((RecyclerView)o).ScrollState != RecyclerView.ScrollStateIdle)
            {
                Activity.HideKeyboard();

                ViewModel.HideFilterPane();
            }
        }
    }
}
