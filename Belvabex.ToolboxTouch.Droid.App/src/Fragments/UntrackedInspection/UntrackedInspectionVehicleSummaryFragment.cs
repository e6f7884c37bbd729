/*
 * Shows a vehicle summary for an untracked inspection as an expandable list of sub view models.
 * The menu offers a tirematics icon and an inspect action. OnViewCreated is async void: it sets up
 * the toolbar, waits for the view model's InitializeTask, and only then binds the list. Once
 * bound, it expands every group after a short pause. The options menu reads the icon, the icon's
 * visibility and the inspect title from the view model, and picks menu items by position. The home
 * arrow and the back button both run the go-back command.
 */
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Belvabex.ToolboxTouch.App.Core.Models.UntrackedInspection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using Belvabex.ToolboxTouch.Droid.App.Adapters.UntrackedInspection;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using View = Android.Views.View;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.UntrackedInspection
{
    [MvxFragmentPresentation(AddToBackStack = true, FragmentContentId = Resource.Id.UntrackedInspectionContentFrame)]
    public class UntrackedInspectionVehicleSummaryFragment
        : BaseFragment<UntrackedInspectionVehicleSummaryViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Both the list and its adapter are kept as fields so that ExpandAllListGroups can use
        /// them after the bindings have run.
        /// </summary>
        private MvxExpandableListView expandableListView;
        private UntrackedInspectionVehicleSummaryListViewAdapter expandableListAdapter;

        protected override int FragmentId => Resource.Layout.F_UntrackedInspection_VehicleSummary;

        public override async void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            this.RequestMenuCreationFromParent()
                .TrySetActionBarWithFontAwesomeHomeIcon(ViewModel.BackArrowIcon);

            // Everything after this line runs only once the view model's initialization completes.
            // If that task never finishes, the list is never bound or expanded.
            await ViewModel.InitializeTask.Task;

            SetBindings(view);
            await ExpandAllListGroups();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.UntrackedInspectionVehicleSummaryMenu, menu);

            // Items are taken by position, so the first item in the menu resource is the one
            // treated as the tirematics icon. Reordering the resource changes which item gets the
            // icon and visibility.
            var tirematicsIconItem = menu.GetItem(0);
            // The return value of SetIconDrawable is discarded on purpose; only its effect on the
            // item matters.
            _ = tirematicsIconItem.SetIconDrawable(Context, ViewModel.TirematicsIcon, Resource.Font.icomoon);
            tirematicsIconItem.SetVisible(ViewModel.IsTirematicsEquippedVehicle);

            // The second menu item gets its title from InspectMenuText, whatever the variable's
            // name suggests.
            var next = menu.GetItem(1);
            next.SetTitle(ViewModel.InspectMenuText);
            
            // Base handling runs after this fragment's items have been inflated and configured.
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    ViewModel.GoBackCommand.Execute();
                    break;
                // The NextButton id runs the tirematics icon command, and InspectButton starts
                // creating the inspection.
                case Resource.Id.NextButton:
                    ViewModel.TirematicsIconCommand.ExecuteAsync();
                    break;
                case Resource.Id.InspectButton:
                        ViewModel.CreateInspectionCommand.ExecuteAsync();
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        public void HandleOnBackPressed()
        {
            ViewModel.GoBackCommand.Execute();
        }

        private void SetBindings(View view)
        {
            var set = this.CreateBindingSet<UntrackedInspectionVehicleSummaryFragment, UntrackedInspectionVehicleSummaryViewModel>();

            set.Bind(view.FindViewById<TextView>(Resource.Id.TitleTextView))
                .For(control => control.Text)
                .To(vm => vm.Title);
            
            expandableListView = view.FindViewById<MvxExpandableListView>(Resource.Id.ExpandableListView);
            // The null-conditional calls skip the indicator and adapter setup when the layout has
            // no such list.
            expandableListView?.SetLeftSideIndicator();

            // The adapter shares the fragment's BindingContext, so its rows bind against the same
            // data context.
            expandableListAdapter = new UntrackedInspectionVehicleSummaryListViewAdapter(Context, BindingContext);

            expandableListView?.SetAdapter(expandableListAdapter);

            set.Bind(expandableListView)
                .For(control => control.ItemsSource)
                .To(vm => vm.SubViewModels);

            set.Apply();
        }

        private async Task ExpandAllListGroups()
        {
            await Task.Delay(200);
            // Groups are expanded once, 200 ms after the bindings are applied. Groups that arrive
            // later are not expanded by this call.
            expandableListView?.ExpandAllGroups(expandableListAdapter);
        }
    }
}
