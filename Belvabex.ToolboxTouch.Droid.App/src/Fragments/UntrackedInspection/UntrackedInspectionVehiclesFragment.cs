/*
 * Shows a searchable list of vehicles for an untracked inspection and passes navigation and
 * commands to the view model. Once the view exists, the action bar home icon is set and
 * SetBindings ties every widget to view model properties and commands in a single binding set.
 * Both the toolbar home button and the back handler go through GoBackCommand. A scroll handler
 * added in SetBindings hides the keyboard while the list moves, and OnDestroyView removes it.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Adapters.UntrackedInspection;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Color = Android.Graphics.Color;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.UntrackedInspection
{
    [MvxFragmentPresentation(AddToBackStack = true, FragmentContentId = Resource.Id.content_frame_mydrawer)]
    public class UntrackedInspectionVehiclesFragment : BaseFragment<UntrackedInspectionVehiclesViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Kept as a field so OnDestroyView can remove the scroll handler that SetBindings adds. It
        /// stays null until SetBindings runs.
        /// </summary>
        MvxRecyclerView vehicleListView;

        protected override int FragmentId => Resource.Layout.fragment_untracked_inspection_vehicles;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Uses the view model's back arrow icon for the action bar home button, before any
            // bindings are created.
            this.RequestMenuCreationFromParent().TrySetActionBarWithFontAwesomeHomeIcon(ViewModel.BackArrowIcon);
            SetBindings(view);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            inflater.Inflate(Resource.Menu.menu_untracked_inspection_vehicles, menu);
            // The first item of the inflated menu gets the view model's ellipsis icon at the
            // top-menu icon size.
            var item = menu.GetItem(0);
            item.SetIconDrawable(Context, ViewModel.EllipsisIcon, Resource.Dimension.top_menu_icon_size);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Home hides the keyboard before going back. Commands are started without
                // awaiting, and the base result is returned for every item, handled or not.
                case Android.Resource.Id.Home:
                    HideKeyboard();
                    ViewModel.GoBackCommand.ExecuteAsync();
                    break;
                case Resource.Id.action_more:
                    ViewModel.MoreOptionsCommand.ExecuteAsync();
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        public void HandleOnBackPressed()
        {
            // Hardware back runs the same GoBackCommand as the toolbar home button, but it does
            // not hide the keyboard first.
            ViewModel.GoBackCommand.ExecuteAsync();
        }

        private void SetBindings(View view)
        {
            var set = this.CreateBindingSet<UntrackedInspectionVehiclesFragment, UntrackedInspectionVehiclesViewModel>();
            var searchEditText = view.FindViewById<EditText>(Resource.Id.untrackedInspVehicleSearchEditText);
            var searchFilterTextView = view.FindViewById<TextView>(Resource.Id.untrackedInspVehicleSearchFilterTextView);
            var selectVehicleText = view.FindViewById<TextView>(Resource.Id.untrackedInspVehicleSelectVehicleText);
            set.Bind(selectVehicleText).For(v => v.Text).To(vm => vm.Title);
            set.Bind(searchEditText).For(v => v.Text).To(vm => vm.VehiclesSearchText);
            set.Bind(searchEditText).For(v => v.Hint).To(vm => vm.VehiclesSearchPlaceholder);
            // The input type asks the keyboard for capitals, and the all-caps filter upper-cases
            // any text that still arrives in lower case. So typing abc12 puts ABC12 into
            // VehiclesSearchText.
            searchEditText.InputType = InputTypes.ClassText | InputTypes.TextFlagCapCharacters;
            searchEditText.SetFilters(new IInputFilter[] { new InputFilterAllCaps() });
            var searchFilterIcon = view.FindViewById<TextView>(Resource.Id.untrackedInspVehicleSearchFilterIcon);
            set.Bind(searchFilterIcon).For(v => v.Text).To(vm => vm.FilterIcon);

            // The icon's color is set once here and is not bound. Only its glyph text comes from
            // the view model.
            searchFilterIcon.SetTextColor(Color.ParseColor(ToolboxColors.Background));
            set.Bind(searchFilterIcon).For(v => v.BindClick()).To(vm => vm.SearchFilterCommand);
            set.Bind(searchFilterTextView).For(v => v.Text).To(vm => vm.SearchMessage);
            // The search message is visible only while HasVehiclesMoreThanLimit is true, through
            // the converter.
            set.Bind(searchFilterTextView).For(v => v.Visibility).To(vm => vm.HasVehiclesMoreThanLimit).WithConversion<BoolToVisibilityConverter>();

            vehicleListView = view.FindViewById<MvxRecyclerView>(Resource.Id.UntrackedInspVehicleListView);
            // The adapter gets the fragment's BindingContext so each item view can bind to its own
            // vehicle.
            var vehicleAdapter = new UntrackedInspectionVehicleListViewAdapter(BindingContext);
            vehicleListView.Adapter = vehicleAdapter;
            vehicleListView.ScrollChange += VehicleListViewScrollChange;

            // The template is set before set.Apply binds ItemsSource, so items are inflated from
            // this layout.
            vehicleListView.ItemTemplateId = Resource.Layout.vehicle_list_item_inspection_history;

            set.Bind(vehicleListView).For(c => c.ItemsSource).To(vm => vm.Vehicles);
            set.Bind(vehicleListView).For(c => c.ItemClick).To(vm => vm.VehicleSelectedCommand);

            // None of the bindings declared above take effect until Apply runs.
            set.Apply();
        }

        void VehicleListViewScrollChange(object sender, View.ScrollChangeEventArgs e)
        {
            // Any non-idle state, either dragging or settling, hides the keyboard and clears
            // focus.
            if ((sender as RecyclerView).ScrollState != RecyclerView.ScrollStateIdle)
            {
                Activity.HideKeyboard().ClearFocus();
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // The check covers a view that is destroyed before SetBindings assigned the list.
            if (vehicleListView != null)
            {
                vehicleListView.ScrollChange -= VehicleListViewScrollChange;
            }
        }
    }
}
