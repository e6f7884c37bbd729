/*
 * Shows a searchable, filterable list of tracked tires for TrackedTireDatabaseViewModel inside an
 * MvvmCross fragment. OnViewCreated sets up the toolbar and its back arrow, then SetupBindings
 * passes one shared fluent binding set through each Bind helper, which adds the search bar, QR
 * scan image, depot picker, status spinner, count, instruction and empty-result texts, and the
 * result list. The set is applied once at the end. Tapping the toolbar arrow and calling the
 * interface's HandleOnBackPressed both hide the keyboard before running GoBackCommand, and
 * scrolling the list also hides the keyboard.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Controls;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    /// <summary>
    /// The fragment is placed in the content_frame container, and its transaction is added to the
    /// back stack.
    /// </summary>
    [MvxFragmentPresentation(
        fragmentContentId: Resource.Id.content_frame,
        addToBackStack: true)]
    public class TrackerTireDatabaseFragment : BaseFragment<TrackedTireDatabaseViewModel>, IHandleBackNavigation
    {
        protected override int FragmentId => Resource.Layout.fragment_tracker_database;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Each call runs on the result of the previous one, so the back arrow is configured
            // only after the toolbar from this view has been installed; keep this order.
            this.RequestMenuCreationFromParent()
                .TrySetAppCompatToolBar(view)
                .TrySetSupportActionBarHomeBackArrow();

            var toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            // Routes the arrow tap through HandleOnBackPressed, so both back paths hide the
            // keyboard and run the same command. If the layout has no toolbar view, FindViewById
            // returns null and this line throws.
            toolbar.NavigationClick += (s, e) => HandleOnBackPressed();

            SetupBindings(view);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            inflater.Inflate(Resource.Menu.filter_menu, menu);

            // Index 0 is the first item of the whole menu, which is filter_menu's first item only
            // if the base call added nothing. If the menu is empty, this throws.
            IMenuItem filterItem = menu.GetItem(0);
            filterItem.SetTitle(string.Empty);
        }

        private void SetupBindings(View view)
        {
            // Every Bind helper below adds to this single set, and none of its bindings is live
            // until Apply runs at the end.
            var set = this.CreateBindingSet<TrackerTireDatabaseFragment, TrackedTireDatabaseViewModel>();

            set.Bind(view.FindViewById<TextView>(Resource.Id.inventoryLabel)).For(c => c.Text).To(vm => vm.TireInventoryLabel);

            BindSearchbar(view, set);
            BindQrImage(view, set);
            BindLocation(view, set);
            BindTireStatus(view, set);
            BindHeader(view, set);
            BindInstructions(view, set);
            BindNoTiresFound(view, set);

            BindListView(view, set);

            // Apply activates all the collected bindings at once. A binding added to the set after
            // this point would not be active.
            set.Apply();
        }

        private void BindSearchbar(View view, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<TrackerTireDatabaseFragment, TrackedTireDatabaseViewModel> bindingSet)
        {
            var input = view.FindViewById<SearchBar>(Resource.Id.search);
            bindingSet.Bind(input).For(control => control.Text).To(vm => vm.TireSearchText);
            bindingSet.Bind(input).For(control => control.Hint).To(vm => vm.SearchTiresLabel);
        }

        private void BindQrImage(View view, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<TrackerTireDatabaseFragment, TrackedTireDatabaseViewModel> bindingSet)
        {
            var qrCodeImage = view.FindViewById<ImageView>(Resource.Id.qrCodeImage);
            bindingSet.Bind(qrCodeImage).For(control => control.BindClick()).To(vm => vm.ScanCommand);
            // The converter turns UseQrCode into a Visibility value, so the scan image is shown
            // only while the view model allows QR scanning.
            bindingSet.Bind(qrCodeImage).For(control => control.Visibility).To(vm => vm.UseQrCode).WithConversion<BoolToVisibilityConverter>();

            // The tint is set once here and is not bound, so it stays white whatever the view
            // model holds.
            qrCodeImage.SetColorFilter(Android.Graphics.Color.White);
        }

        private void BindLocation(View view, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<TrackerTireDatabaseFragment, TrackedTireDatabaseViewModel> bindingSet)
        {
            var depotInputLineItem = view.FindViewById<InputLineItem_TextView>(Resource.Id.locationInputTextView);
            bindingSet.Bind(depotInputLineItem).For(control => control.Label).To(vm => vm.DepotLabel);
            // Label and Hint both come from DepotLabel, so the same text appears whether or not a
            // depot value is shown.
            bindingSet.Bind(depotInputLineItem).For(control => control.Hint).To(vm => vm.DepotLabel);
            bindingSet.Bind(depotInputLineItem).For(control => control.Value).To(vm => vm.SelectedDepot.DisplayName);
            bindingSet.Bind(depotInputLineItem).For(control => control.BindClick()).To(vm => vm.DepotSelectCommand);
        }

        private void BindTireStatus(View view, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<TrackerTireDatabaseFragment, TrackedTireDatabaseViewModel> bindingSet)
        {
            var vehicleAssetsSpinner = view.FindViewById<InputLineItem_MvxSpinner>(Resource.Id.tireStatusSpinner);
            bindingSet.Bind(vehicleAssetsSpinner).For(control => control.Label).To(vm => vm.StatusLabel);
            bindingSet.Bind(vehicleAssetsSpinner).For(control => control.ItemsSource).To(vm => vm.TireTypes);
            // The label and items are bound on the wrapper control, but the selection is bound on
            // its inner Spinner, because that view raises the item-selected events.
            bindingSet.Bind(vehicleAssetsSpinner.Spinner).For(control => control.BindSelectedItem()).To(vm => vm.SelectedTireType);
        }

        private void BindHeader(View view, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<TrackerTireDatabaseFragment, TrackedTireDatabaseViewModel> bindingSet)
        {
            var countLabel = view.FindViewById<TextView>(Resource.Id.inventoryCount);
            bindingSet.Bind(countLabel).For(control => control.Text).To(vm => vm.TireCount);
        }

        private void BindInstructions(View view, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<TrackerTireDatabaseFragment, TrackedTireDatabaseViewModel> bindingSet)
        {
            var instructionsText = view.FindViewById<TextView>(Resource.Id.tireScanInstructions);
            bindingSet.Bind(instructionsText).For(control => control.Text).To(vm => vm.InstructionText);
            bindingSet.Bind(instructionsText).For(control => control.Visibility).To(vm => vm.DisplayInstructions).WithConversion<BoolToVisibilityConverter>();
        }

        private void BindNoTiresFound(View view, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<TrackerTireDatabaseFragment, TrackedTireDatabaseViewModel> bindingSet)
        {
            var noResultsText = view.FindViewById<TextView>(Resource.Id.noResultsTextView);
            bindingSet.Bind(noResultsText).For(control => control.Text).To(vm => vm.NoResultsText);
            bindingSet.Bind(noResultsText).For(control => control.Visibility).To(vm => vm.DisplayNoResults).WithConversion<BoolToVisibilityConverter>();
        }

        private void BindListView(View view, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<TrackerTireDatabaseFragment, TrackedTireDatabaseViewModel> bindingSet)
        {
            var trackedTireDatabaseListView = view.FindViewById<MvvmCross.Platforms.Android.Binding.Views.MvxListView>(Resource.Id.tireDatabaseSearchResultsList);

            // The item layout and the custom adapter are set before the ItemsSource binding is
            // applied, so bound items are inflated from this template by this adapter. The cast
            // throws if the fragment's BindingContext is not an Android binding context.
            trackedTireDatabaseListView.ItemTemplateId = Resource.Layout.tracked_tire_database_listview_item;
            trackedTireDatabaseListView.Adapter = new Adapters.Tracker.TrackerTireDatabaseListViewAdapter(Context, (IMvxAndroidBindingContext)BindingContext);

            bindingSet.Bind(trackedTireDatabaseListView).For(control => control.ItemsSource).To(vm => vm.TrackedTiresToDisplay);
            bindingSet.Bind(trackedTireDatabaseListView).For(control => control.ItemClick).To(vm => vm.TrackedTireNavigationCommand);

            trackedTireDatabaseListView.ScrollStateChanged += OnListViewScrollStateChanged;
        }

        public void HandleOnBackPressed()
        {
            // Hides the keyboard before navigating away, so it does not stay open over the
            // previous screen.
            Activity.HideKeyboard();
            ViewModel.GoBackCommand.Execute();
        }

        private void OnListViewScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            // Any state other than Idle hides the keyboard, for example when a drag starts
            // TouchScroll or a fling starts Fling. Returning to Idle does nothing.
            if (e.ScrollState != ScrollState.Idle)
            {
                Activity.HideKeyboard();
            }
        }
    }
}
