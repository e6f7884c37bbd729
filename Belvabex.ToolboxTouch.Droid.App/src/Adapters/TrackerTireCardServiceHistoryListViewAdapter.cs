/*
 * Fills one row of a tracked tire's service history list with a date item and a service-type item,
 * each given a localized label and a Value bound to a TrackedTireOtherCostView.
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
    public class TrackerTireCardServiceHistoryListViewAdapter : AlternatingBackgroundAdapter<TrackedTireOtherCostView>
    {
        /// <summary>
        /// Set by the constructor and read only for the label keys "Date" and "Service".
        /// </summary>
        readonly IResourceLoader ResourceLoader;

        public TrackerTireCardServiceHistoryListViewAdapter(Context context, IMvxAndroidBindingContext bindingContext, IResourceLoader resourceLoader) : base(context, bindingContext)
        {
            ResourceLoader = resourceLoader;
        }

        public override void SetupBindings(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackedTireOtherCostView> bindingSet, View view)
        {
            var dateLineItemView = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.tracker_tire_card_history_service_date_input);
            dateLineItemView.Label = ResourceLoader.GetString("Date");

            var dateSet = bindingSet.Bind(dateLineItemView);
            // Uses ShortDateFormatConverter, where the install history date uses
            // ShortDateFormatEmptyValueConverter; switching them changes how dates render in this
            // list.
            dateSet.For(c => c.Value).To(vm => vm.OtherCostDateTime).WithConversion<ShortDateFormatConverter>();

            var serviceLineItemView = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.tracker_tire_card_history_service_type_input);
            serviceLineItemView.Label = ResourceLoader.GetString("Service");

            var serviceSet = bindingSet.Bind(serviceLineItemView);
            // The service type name is bound directly, with no conversion.
            serviceSet.For(c => c.Value).To(vm => vm.ServiceTypeName);
        }

        /// <summary>
        /// Makes no view changes.
        /// </summary>
        public override void StyleView(View view)
        {
        }
    }
}
