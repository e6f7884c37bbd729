/*
 * Fills one row of a tracked tire's retread history list with two stacked label/value items. Each
 * item gets a label from the resource loader and a Value bound to a TrackedTireRetreadHistoryView,
 * through the binding set that the AlternatingBackgroundAdapter base passes in.
 */
using Android.Content;
using Android.Views;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Droid.App.Adapters.Base;
using Belvabex.ToolboxTouch.Droid.App.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters
{
    public class TrackerTireCardRetreadHistoryListViewAdapter : AlternatingBackgroundAdapter<TrackedTireRetreadHistoryView>
    {
        readonly IResourceLoader ResourceLoader;

        public TrackerTireCardRetreadHistoryListViewAdapter(Context context, IMvxAndroidBindingContext bindingContext, IResourceLoader resourceLoader) : base(context, bindingContext)
        {
            ResourceLoader = resourceLoader;
        }

        /// <summary>
        /// Follows the same steps as the install and service history adapters: find the item by id,
        /// set its localized label, then bind its Value. The ids must exist in the row layout, or
        /// the Label assignment fails on null.
        /// </summary>
        public override void SetupBindings(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackedTireRetreadHistoryView> bindingSet, View view)
        {
            var dateLineItemView = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.tracked_tire_retread_history_date_input);
            dateLineItemView.Label = ResourceLoader.GetString("Date");

            var dateSet = bindingSet.Bind(dateLineItemView);
            dateSet.For(c => c.Value).To(vm => vm.DisplayDOT).WithConversion<EmptyValueConverter>();

            var patternLineItemView = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.tracked_tire_retread_history_pattern_input);
            patternLineItemView.Label = ResourceLoader.GetString("Pattern");

            var patternSet = bindingSet.Bind(patternLineItemView);
            // The pattern is bound with no converter, so it shows RetreadProductName exactly as
            // given.
            patternSet.For(c => c.Value).To(vm => vm.RetreadProductName);
        }

        public override void StyleView(View view)
        {
        }
    }
}
