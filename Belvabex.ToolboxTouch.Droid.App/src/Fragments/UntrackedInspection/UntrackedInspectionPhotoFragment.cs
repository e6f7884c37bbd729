/*
 * Shows the inspection photos as swipeable pages in a ViewPager2 inside the untracked-inspection
 * content frame. Setup binds the title text and the adapter's items to the view model. It then
 * registers a page-change callback that replaces the title with the Casing value of the selected
 * photo, so after a swipe the heading follows the current photo rather than the bound title. Any
 * options item and the back button both start the view model's go-back command without waiting for
 * it to finish.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager2.Widget;
using Belvabex.ToolboxTouch.App.Core.Models.UntrackedInspection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.Droid.App.Adapters.UntrackedInspection;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.UntrackedInspection
{
    [MvxFragmentPresentation(AddToBackStack = true, FragmentContentId = Resource.Id.UntrackedInspectionContentFrame)]
    public class UntrackedInspectionPhotoFragment : BaseFragment<UntrackedInspectionPhotoViewModel>,
        IHandleBackNavigation
    {
        protected override int FragmentId => Resource.Layout.F_UntrackedInspection_Photo;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            this.RequestMenuCreationFromParent()
                .TrySetActionBarWithFontAwesomeHomeIcon(ViewModel.BackArrowIcon);

            SetBindings(view);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Runs for every menu item, not only for home, because no item id is checked.
            ViewModel.GoBackCommand.ExecuteAsync();
            return base.OnOptionsItemSelected(item);
        }

        public void HandleOnBackPressed()
        {
            ViewModel.GoBackCommand.ExecuteAsync();
        }

        private void SetBindings(View view)
        {
            var set = this.CreateBindingSet<UntrackedInspectionPhotoFragment, UntrackedInspectionPhotoViewModel>();

            var viewPager = view.FindViewById<ViewPager2>(Resource.Id.ViewPager);
            var textView = view.FindViewById<TextView>(Resource.Id.TitleTextView);
            // The adapter shares the fragment's BindingContext, and its template selector picks a
            // layout for each photo item.
            var adapter = new UntrackedInspectionPhotoAdapter(BindingContext)
            {
                ItemTemplateSelector = new UntrackedInspectionPhotoListingSelector()
            };

            set.Bind(textView)
                .For(control => control.Text)
                .To(vm => vm.Title);

            set.Bind(adapter)
                .For(control => control.ItemsSource)
                .To(vm => vm.InspectionPhotos);

            // The callback receives the same TextView and adapter that the bindings use, so it
            // writes to the title the binding also sets.
            viewPager.RegisterOnPageChangeCallback(
                new ViewPagerPageChangeCallback(textView, adapter));

            viewPager.Adapter = adapter;

            // The bindings take effect only here, after every Bind call has been declared.
            set.Apply();
        }

        /// <summary>
        /// Updates the page title whenever a different photo page becomes selected.
        /// </summary>
        private class ViewPagerPageChangeCallback : ViewPager2.OnPageChangeCallback 
        {
            private readonly TextView textView;
            private readonly MvxRecyclerAdapter adapter;

            public ViewPagerPageChangeCallback(TextView textView,
                MvxRecyclerAdapter adapter)
            {
                this.textView = textView;
                this.adapter = adapter;
            }

            public override void OnPageSelected(int position)
            {
                base.OnPageSelected(position);

                // Without a title view there is nothing to update, so the selected item is not
                // looked up.
                if (textView == null)
                {
                    return;
                }

                // The result is null if the adapter is missing or if the item at this position is
                // not an UntrackedInspectionPhotoItem.
                var photoItem = adapter?.GetItem(position) as 
                    UntrackedInspectionPhotoItem;

                // A null item sets the title text to null, which clears the heading instead of
                // keeping the previous photo's casing.
                textView.Text = photoItem?.Casing;
            }
        }
    }
}
