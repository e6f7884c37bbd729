/*
 * Shows two bound lists for a tire rotation, one of mounting positions and one of demounted tires,
 * and sends item clicks from both lists to the same view model command. When the view is created
 * it sets up the toolbar and back arrow, wires the toolbar's navigation click, applies one binding
 * set and hides the persistent menu switch. The unassigned tires header and list are visible only
 * while the view model's IsDemountTableVisible is true. The system back press (through
 * IHandleBackNavigation) and the toolbar arrow both run GoBackCommand.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    /// <summary>
    /// Placed into the fragment_content container and added to the back stack, so a back press
    /// returns to the previous fragment.
    /// </summary>
    [MvxFragmentPresentation(AddToBackStack = true, FragmentContentId = Resource.Id.fragment_content)]
    public class TrackerTireRotationSelectionFragment : BaseFragment<TrackerTireRotationSelectionViewModel>, IHandleBackNavigation
    {
        protected override int FragmentId => Resource.Layout.fragment_tracker_tire_rotation_selection;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The extension chain sets up the toolbar and its home back arrow and requests the
            // options menu; the handler attached next makes that arrow run GoBackCommand.
            this.TrySetAppCompatToolBar(view).TrySetSupportActionBarHomeBackArrow().RequestMenuCreationFromParent();
            view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar).NavigationClick += HandleNavigationClick;
            SetupBindings(view);

            var persistentMenuSwitchView = view.FindViewById<TextView>(Resource.Id.tv_persistent_menu_switch);
            // The persistent menu switch in the shared layout is not used on this screen.
            persistentMenuSwitchView.Visibility = ViewStates.Gone;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            inflater.Inflate(Resource.Menu.fragment_tracker_tire_rotation_selection, menu);
            // Assumes the menu resource has at least one item; its title is cleared after
            // inflation.
            var actionFinishMenuItem = menu.GetItem(0);
            actionFinishMenuItem.SetTitle(string.Empty);
        }

        public void HandleOnBackPressed()
        {
            // The returned task is not awaited, so the handler returns at once.
            ViewModel.GoBackCommand.ExecuteAsync();
        }

        private void SetupBindings(View view)
        {
            // Every binding, including those added by the two helper methods, goes into this set,
            // and none take effect until Apply runs at the end.
            var bindingSet = this.CreateBindingSet<TrackerTireRotationSelectionFragment, TrackerTireRotationSelectionViewModel>();

            //set bindings
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.tv_tpms_tracker_read_title)).For(c => c.Text).To(vm => vm.TitleText);
            BindPositionList(view, bindingSet);
            BindUnassignedList(view, bindingSet);

            bindingSet.Apply();
        }

        private void BindPositionList(View view, MvxFluentBindingDescriptionSet<TrackerTireRotationSelectionFragment, TrackerTireRotationSelectionViewModel> bindingSet)
        {
            var positionHeaderView = view.FindViewById(Resource.Id.ll_position_container);
            // Both header containers hold a view with the same tv_table_header_text id, so the
            // lookup is scoped to the container.
            bindingSet.Bind(positionHeaderView.FindViewById<TextView>(Resource.Id.tv_table_header_text)).For(c => c.Text).To(vm => vm.MountingPositionHeaderText);

            var positionListView = view.FindViewById<MvxListView>(Resource.Id.lv_tire_position);
            // MvxListView runs the bound command with the clicked item.
            bindingSet.Bind(positionListView).For(rv => rv.ItemClick).To(vm => vm.MountingPositionSelectionCommand);
            bindingSet.Bind(positionListView).For(rv => rv.ItemsSource).To(vm => vm.MountingPositions);
            positionListView.ItemTemplateId = Resource.Layout.item_tracker_tire_rotation_mounting_position;
            // Both adapters are built on the fragment's binding context, so the item views can
            // bind to the list items.
            positionListView.Adapter = new TrackerTireRotationMountingPositionListViewAdapter(Context, (IMvxAndroidBindingContext)BindingContext);
        }

        private void BindUnassignedList(View view, MvxFluentBindingDescriptionSet<TrackerTireRotationSelectionFragment, TrackerTireRotationSelectionViewModel> bindingSet)
        {
            var unassignedHeaderView = view.FindViewById(Resource.Id.ll_unassigned_container);
            bindingSet.Bind(unassignedHeaderView.FindViewById<TextView>(Resource.Id.tv_table_header_text)).For(c => c.Text).To(vm => vm.UnassignedHeaderText);
            // The header and the list (bound below) share the same flag and converter, so they
            // appear or hide together.
            bindingSet.Bind(unassignedHeaderView).For(c => c.Visibility).To(vm => vm.IsDemountTableVisible).WithConversion<BoolToVisibilityConverter>();

            var unassignedListView = view.FindViewById<MvxListView>(Resource.Id.lv_demounted_tires);
            unassignedListView.ItemTemplateId = Resource.Layout.item_tracker_tire_rotation_unassigned;
            unassignedListView.Adapter = new TrackerTireRotationUnassignedListViewAdapter(Context, (IMvxAndroidBindingContext)BindingContext);

            bindingSet.Bind(unassignedListView).For(c => c.ItemsSource).To(vm => vm.DemountedTires);
            // Uses the same command as the position list, so the view model receives items of
            // either kind.
            bindingSet.Bind(unassignedListView).For(c => c.ItemClick).To(vm => vm.MountingPositionSelectionCommand);
            bindingSet.Bind(unassignedListView).For(c => c.Visibility).To(vm => vm.IsDemountTableVisible).WithConversion<BoolToVisibilityConverter>();
        }

        /// <summary>
        /// The toolbar arrow takes the same path as the system back press.
        /// </summary>
        private void HandleNavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            ViewModel.GoBackCommand.ExecuteAsync();
        }
    }
}
