/*
 * Shows a tracker's locations as a list under a fleet-name title, with a toolbar that has a sync
 * action and a back arrow. When the view is created, it sets up the toolbar, gives the list an
 * adapter built on the fragment's binding context, and binds the title. Sync, toolbar back and
 * system back all go through the view model's commands. The keyboard is hidden when the list
 * starts scrolling or the toolbar arrow is tapped.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    /// <summary>
    /// Shown in the activity's content frame and added to the back stack. Popping uses the
    /// inclusive flag.
    /// </summary>
    [MvxFragmentPresentation(
        fragmentContentId: Resource.Id.content_frame,
        addToBackStack: true,
        popBackStackImmediateFlag: MvxPopBackStack.Inclusive)]
    public class TrackerLocationsFragment : BaseFragment<TrackerLocationsViewModel>, IHandleBackNavigation
    {
        protected override int FragmentId => Resource.Layout.tracker_locations_fragment;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            this.RequestMenuCreationFromParent()
                .TrySetAppCompatToolBar(view)
                .TrySetSupportActionBarHomeBackArrow();

            var toolbar = view.FindViewById<Toolbar>(Resource.Id.category_detail_toolbar);
            toolbar.NavigationClick += HandleNavigationClick;

            var locationsList = view.FindViewById<MvvmCross.Platforms.Android.Binding.Views.MvxListView>(Resource.Id.locations_list);

            locationsList.Adapter = new LocationsListViewAdapter(Context, (MvvmCross.Platforms.Android.Binding.BindingContext.IMvxAndroidBindingContext)this.BindingContext);
            // Any state other than idle, touch scrolling or flinging, hides the keyboard as soon
            // as the list starts to move.
            locationsList.ScrollStateChanged += (object o, AbsListView.ScrollStateChangedEventArgs e) =>
            {
                if (e.ScrollState != ScrollState.Idle)
                    this.Activity.HideKeyboard();
            };

            SetupBindings(view);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.top_nav_sync_menu, menu);
            var syncItem = menu.FindItem(Resource.Id.action_sync);
            // The icon comes from the view model's SyncIcon, tinted turquoise, and is set only
            // when the menu is built.
            syncItem.SetIconDrawable(Context, ViewModel.SyncIcon, Resource.Color.turquoise);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_sync:
                    // The returned task is not awaited, so this returns while the sync is still
                    // running. The base call below runs for every item.
                    ViewModel.SyncCommand.ExecuteAsync();
                    break;
                default:
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void SetupBindings(View view)
        {
            var set = this.CreateBindingSet<TrackerLocationsFragment, TrackerLocationsViewModel>();

            set.Bind(view.FindViewById<TextView>(Resource.Id.title)).To(vm => vm.FleetName);

            set.Apply();
        }

        private void HandleNavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
            // The toolbar arrow hides the keyboard before going back; HandleOnBackPressed below
            // skips that step.
            this.Activity.HideKeyboard();
            (this.ViewModel as BaseViewModel).GoBackCommand.Execute();
        }

        public void HandleOnBackPressed()
        {
            (this.ViewModel as BaseViewModel).GoBackCommand.Execute();
        }
    }
}
