/*
 * Shows the vehicle list with a search field in the side container and puts it on the back stack.
 * OnCreateView subscribes to the view model's property changes and OnDestroyView removes that
 * subscription, so the focus handler only runs while a view exists. OnViewCreated wires the
 * toolbar, the list adapter, the bindings and the search input. The toolbar arrow and the system
 * back button both run GoBackCommand. The overflow menu is reduced to a white icon that runs
 * MoreOptionsCommand.
 */
using System.Linq;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Vehicles;
using Belvabex.ToolboxTouch.Droid.App.Adapters.YardCheck;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Controls;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.YardCheck
{
    [MvxFragmentPresentation(AddToBackStack = true, FragmentContentId = Resource.Id.side_fragment_container)]
    public class YardCheckVehiclesFragment : BaseFragment<YardCheckVehiclesViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Identifies the text field used by SetupSearchEditText and also by the focus handler in
        /// ViewModel_PropertyChanged.
        /// </summary>
        private readonly int searchTextId = Resource.Id.vehicle_search_text;

        protected override int FragmentId => Resource.Layout.fragment_yard_check_vehicles;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            this.TrySetAppCompatToolBar(view).TrySetSupportActionBarHomeBackArrow().RequestMenuCreationFromParent();

            // The toolbar arrow leads to the same GoBackCommand as HandleOnBackPressed, so both
            // back paths behave alike.
            view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar).NavigationClick += HandleNavigationClick;

            var rvVehicles = view.FindViewById<MvvmCross.DroidX.RecyclerView.MvxRecyclerView>(Resource.Id.rvVehicles);
            rvVehicles.Adapter = new YardCheckVehicleRecyclerAdapter(BindingContext);
            rvVehicles.ScrollChange += (o, e) =>
            {
                // ScrollChange fires on every offset change. The state check limits hiding the
                // keyboard to times when the list is being dragged or is settling.
                if((o as RecyclerView).ScrollState != RecyclerView.ScrollStateIdle)
                {
                    Activity.HideKeyboard();
                }
            };
            SetupBindings(view);
            SetupSearchEditText(view.FindViewById<EditText>(searchTextId));
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The handler is attached before the base creates the view. It reads View, so
            // OnDestroyView detaches it again.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            // Hides any keyboard opened for the search field when the screen goes away.
            Activity.HideKeyboard();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            inflater.Inflate(Resource.Menu.main_menu, menu);
            // Takes the first inflated item as the overflow entry. Clearing its title leaves only
            // the tinted icon visible.
            var item = menu.GetItem(0);
            item.SetTitle(string.Empty);
            item.SetIcon(MoreIcon());
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Other item ids are passed straight on to the base implementation.
            if (item.ItemId == Resource.Id.yc_more_options)
            {
                ViewModel.MoreOptionsCommand.Execute();
            }
            return base.OnOptionsItemSelected(item);
        }

        void IHandleBackNavigation.HandleOnBackPressed()
        {
            ViewModel.GoBackCommand.Execute();
        }

        protected override void StyleView(View view)
        {
            base.StyleView(view);
            var inspectedHeader = view.FindViewById<TextView>(Resource.Id.inspected_vehicles_header);
            inspectedHeader.SetBackgroundColor(Android.Graphics.Color.ParseColor(ToolboxColors.SectionBackground));
            inspectedHeader.SetTextColor(Android.Graphics.Color.ParseColor(ToolboxColors.TextField));
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only notifications whose new value is true act here; setting IsSearchFocused to
            // false leaves focus and keyboard unchanged.
            if(e.PropertyName == nameof(ViewModel.IsSearchFocused) && ViewModel.IsSearchFocused)
            {
                View.FindViewById(searchTextId).RequestFocus();
                Activity.ShowKeyboard();
            }
        }

        private void SetupSearchEditText(EditText searchEditText)
        {
            SetLeftAlignedIconBackgroundColor(searchEditText);
            // CapCharacters asks the keyboard for uppercase, and the all-caps filter also converts
            // whatever is entered, so "ab12" is stored as "AB12".
            searchEditText.InputType = InputTypes.ClassText | InputTypes.TextFlagCapCharacters;
            searchEditText.SetFilters(new IInputFilter[] { new InputFilterAllCaps() });
        }

        private void SetupBindings(View view)
        {
            var set = this.CreateBindingSet<YardCheckVehiclesFragment, YardCheckVehiclesViewModel>();
            set.Bind(view.FindViewById<TextView>(Resource.Id.vehicles_page_title_textview)).To(vm => vm.PageTitle);
            var searchView = view.FindViewById<SearchBar>(Resource.Id.vehicle_search_edittext);
            set.Bind(searchView).To(vm => vm.VehiclesSearchText);
            set.Bind(searchView).For(search => search.Hint).To(vm => vm.EnterVehicleIDToInspectOrRegister);
            var inspectedHeader = view.FindViewById<TextView>(Resource.Id.inspected_vehicles_header);
            set.Bind(inspectedHeader).To(vm => vm.InspectedVehiclesSectionHeaderText);
            // The header's visibility is driven by HideInspectedHeader after it passes through
            // BooleanInverseVisibilityConverter.
            set.Bind(inspectedHeader).For(text => text.Visibility).To(vm => vm.HideInspectedHeader).WithConversion<BooleanInverseVisibilityConverter>();
            set.Bind(view.FindViewById<MvvmCross.DroidX.RecyclerView.MvxRecyclerView>(Resource.Id.rvVehicles)).For(rv => rv.ItemClick).To(vm => vm.VehicleSelectedCommand);
            set.Bind(view.FindViewById<MvvmCross.DroidX.RecyclerView.MvxRecyclerView>(Resource.Id.rvVehicles)).For(rv => rv.ItemsSource).To(vm => vm.Vehicles);
            // None of the bindings above take effect until Apply runs.
            set.Apply();
        }

        private void HandleNavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            ViewModel.GoBackCommand.Execute();
        }

        private void SetLeftAlignedIconBackgroundColor(EditText editText)
        {
            var drawables = editText.GetCompoundDrawables();
            // GetCompoundDrawables returns the left, top, right and bottom slots, with null for
            // empty ones. The null-conditional call skips those empty slots.
            if (drawables.Any())
            {
                foreach(var drawable in drawables)
                {
                    drawable?.SetColorFilter(Android.Graphics.Color.ParseColor(ToolboxColors.SecondaryText), Android.Graphics.PorterDuff.Mode.SrcIn);
                }
            }
        }

        private Android.Graphics.Drawables.GradientDrawable GetGradientDrawable()
        {
            Android.Graphics.Drawables.GradientDrawable drawable = new Android.Graphics.Drawables.GradientDrawable();
            drawable.SetColor(Android.Graphics.Color.ParseColor(ToolboxColors.Background));
            // Gives a rectangle filled with the background colour and corners rounded by 30
            // pixels.
            drawable.SetCornerRadius(30);

            return drawable;
        }

        private Android.Graphics.Drawables.Drawable MoreIcon()
        {
            var drawable = ContextCompat.GetDrawable(Context, Resource.Drawable.ic_db_more);
            // SrcIn keeps the icon's shape but replaces its colour with white.
            drawable.SetColorFilter(Android.Graphics.Color.White, Android.Graphics.PorterDuff.Mode.SrcIn);
            return drawable;
        }
    }
}
