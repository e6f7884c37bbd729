/*
 * Shows the yard check locations list in the main page's content frame and puts it on the back
 * stack. The layout comes from FragmentId. After the base view setup, OnViewCreated gives the list
 * a binding-aware adapter and dismisses the soft keyboard once the list starts scrolling.
 */
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Xamarin.Essentials;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.YardCheck
{
    [MvxFragmentPresentation(typeof(MainPageViewModel), Resource.Id.frame_main_content, addToBackStack: true, popBackStackImmediateFlag: MvxPopBackStack.Inclusive, ViewModelType = typeof(YardCheckLocationsViewModel))]
    [Android.Runtime.Register("Belvabex.ToolboxTouch.Droid.App.Fragments.YardCheckLocationFragment")]
    public class YardCheckLocationsFragment : BaseFragment<YardCheckLocationsViewModel>
    {
        private readonly int locationsListId = Resource.Id.location_List;

        /// <summary>
        /// Android calls this parameterless constructor when it recreates the fragment, so it must
        /// stay.
        /// </summary>
        public YardCheckLocationsFragment()
        {
        }

        /// <summary>
        /// Assigns the view model directly, so the caller supplies the instance the bindings use.
        /// </summary>
        public YardCheckLocationsFragment(YardCheckLocationsViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        protected override int FragmentId => Resource.Layout.fragment_yard_check_locations;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            view.FindViewById<MvxListView>(locationsListId).Adapter = new LocationsListViewAdapter(Context, BindingContext);
            view.FindViewById<MvxListView>(locationsListId).ScrollStateChanged += (o, e) =>
            {
                // Both drag and fling count as non-idle states, so any user scroll hides the
                // keyboard; returning to idle does nothing.
                if(e.ScrollState != Android.Widget.ScrollState.Idle)
                {
                    Activity.HideKeyboard();
                }
            };
        }
    }
}
