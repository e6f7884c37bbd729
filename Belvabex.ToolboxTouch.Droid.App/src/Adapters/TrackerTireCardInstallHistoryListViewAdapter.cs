/*
 * Fills one row of a tracked tire's install history list. Each row has four stacked label/value
 * items (type, date, vehicle and position). Their labels come from the resource loader, and their
 * values are bound to a TrackedTireFitmentHistoryView. SetupBindings receives a binding set from
 * the AlternatingBackgroundAdapter base that is already typed to that item.
 */
using System;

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
    public class TrackerTireCardInstallHistoryListViewAdapter : AlternatingBackgroundAdapter<TrackedTireFitmentHistoryView>
    {
        /// <summary>
        /// Supplies label text by key and is passed in through the constructor.
        /// </summary>
        readonly IResourceLoader ResourceLoader;

        public TrackerTireCardInstallHistoryListViewAdapter(Context context, IMvxAndroidBindingContext bindingContext, IResourceLoader resourceLoader) : base(context, bindingContext)
        {
            ResourceLoader = resourceLoader;
        }

        /// <summary>
        /// Labels are plain assignments made once per call, while the Value properties go through
        /// the binding set, so only the values follow the bound item. Each FindViewById expects the
        /// id to exist in the row layout; a null result makes the next Label assignment throw.
        /// </summary>
        public override void SetupBindings(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackedTireFitmentHistoryView> bindingSet, View view)
        {
            var typeLineItemView = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.tracker_tire_card_history_install_type_input);
            typeLineItemView.Label = ResourceLoader.GetString("Type");

            var typeSet = bindingSet.Bind(typeLineItemView);
            typeSet.For(c => c.Value).To(vm => vm.InspectionTypeName);

            var dateLineItemView = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.tracker_tire_card_history_install_date_input);
            dateLineItemView.Label = ResourceLoader.GetString("Date");

            var dateSet = bindingSet.Bind(dateLineItemView);
            // The date is formatted through ShortDateFormatEmptyValueConverter, where the service
            // history list uses ShortDateFormatConverter, so swapping them changes how dates
            // render in this list.
            dateSet.For(c => c.Value).To(vm => vm.LastInspectionDateTime).WithConversion<ShortDateFormatEmptyValueConverter>();

            var vehicleLineItemView = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.tracker_tire_card_history_install_vehicle_input);
            vehicleLineItemView.Label = ResourceLoader.GetString("Vehicle");

            var vehicleSet = bindingSet.Bind(vehicleLineItemView);
            vehicleSet.For(c => c.Value).To(vm => vm.VehicleNumber);

            var positionLineItemView = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.tracker_tire_card_history_install_position_input);
            positionLineItemView.Label = ResourceLoader.GetString("Position");

            var positionSet = bindingSet.Bind(positionLineItemView);
            positionSet.For(c => c.Value).To(vm => vm.DisplayMountingPositionDescription);
        }

        /// <summary>
        /// Makes no view changes.
        /// </summary>
        public override void StyleView(View view)
        {
        }
    }
}
