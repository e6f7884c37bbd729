/*
 * Shows a scrapped inspection's photos as pages in a ViewPager2 under a header title, both bound
 * to the page view model. When the view is created, the fragment joins the options menu and sets a
 * text-icon home button from the view model's BackArrowIcon. The bindings are set up after that.
 * The home button and the back navigation callback both run GoBackCommand.
 */
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Adapters.ScrappedInspection;
using Belvabex.ToolboxTouch.Droid.App.Bindings;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.ScrappedInspection
{
    /// <summary>
    /// Shown in the activity's fragmentPlaceholder container and added to the back stack.
    /// </summary>
    [MvxFragmentPresentation(AddToBackStack = true, FragmentContentId = Resource.Id.fragmentPlaceholder)]
    public class ScrappedInspectionPhotoReportFragment : BaseFragment<ScrappedInspectionPhotoReportPageViewModel>, IHandleBackNavigation
    {
        protected override int FragmentId => Resource.Layout.fragment_scrapped_inspection_photo_report;

        public override void OnViewCreated(View view,
            Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The activity-level helper is used, so the toolbar comes from the activity layout,
            // not from this fragment's view.
            this.RequestMenuCreationFromParent()
                .TrySetActionBarWithFontAwesomeHomeIcon(ViewModel.BackArrowIcon);

            SetBindings(view);
        }

        /// <summary>
        /// Every selected menu item runs GoBackCommand, not only the home button. ExecuteAsync is
        /// started without awaiting and the base handler still runs.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            ViewModel.GoBackCommand.ExecuteAsync();
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Runs the same command as the home button.
        /// </summary>
        public void HandleOnBackPressed()
        {
            ViewModel.GoBackCommand.ExecuteAsync();
        }

        private void SetBindings(View view)
        {
            var set = this.CreateBindingSet<ScrappedInspectionPhotoReportFragment, ScrappedInspectionPhotoReportPageViewModel>();
            var viewPager = view.FindViewById<ViewPager2>(Resource.Id.pagerPhotos);
            var txtHeaderTitle = view.FindViewById<Android.Widget.TextView>(Resource.Id.txtHeaderTitle);

            // The adapter shares this fragment's binding context, and the selector chooses the
            // item template for each photo.
            var scrappedInspectionPhotoReportAdapter = new ScrappedInspectionPhotoReportAdapter((IMvxAndroidBindingContext)BindingContext)
            {
                ItemTemplateSelector = new ScrappedInspectionPhotoReportListingSelector(),
            };

            // Binds the header text and the adapter's ItemsSource to the view model; neither takes
            // effect until set.Apply runs.
            set.Bind(txtHeaderTitle).For(ctl => ctl.Text).To(vm => vm.Title);
            set.Bind(scrappedInspectionPhotoReportAdapter)
                .For(ctl => ctl.ItemsSource)
                .To(vm => vm.ScrappedInspectionPhotos);

            // The bound adapter instance itself is attached to the pager, so updates to
            // ItemsSource show up in the pages.
            viewPager.Adapter = scrappedInspectionPhotoReportAdapter;

            set.Apply();
        }
    }
}
