/*
 * Builds the rows of an MvvmCross expandable list that summarises an untracked vehicle inspection.
 * GetChildView picks a layout from the runtime type of each child view model, which may be a
 * vehicle layout, an inspection collection, an odometer reading or vehicle information. It gets a
 * bindable row from GetBindableView and passes it to the matching private Bind method. Each Bind
 * method reads the row's Tag as the binding owner and wires the row's widgets to the view model
 * through one binding set. Group headers show only a heading text, and the first group gets an
 * empty header.
 */
using System;
using System.Linq.Expressions;

using Android.Content;
using Android.Views;
using Android.Widget;

using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.Models.UntrackedInspection;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Belvabex.ToolboxTouch.Droid.App.Views;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout;

using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

using Xamarin.Essentials;

using static MvvmCross.Binding.BindingContext.MvxBindingContextOwnerExtensions;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters.UntrackedInspection
{
    public class UntrackedInspectionVehicleSummaryListViewAdapter : MvxExpandableListAdapter
    {
        /// <summary>
        /// Does no work of its own; the base class keeps the context and binding context, and
        /// BindTires later passes both to the nested adapter.
        /// </summary>
        public UntrackedInspectionVehicleSummaryListViewAdapter(Context context, IMvxAndroidBindingContext bindingContext)
            : base(context, bindingContext)
        {
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView,
            ViewGroup parent)
        {
            // The type tests run in order, so a child matching more than one type is handled by
            // the first branch. A child of none of the four types returns convertView unchanged,
            // which may be null or a recycled row of another kind.
            var childVm = GetRawItem(groupPosition, childPosition);

            if (childVm is IVehicleLayoutUserControlViewModel vehicleLayout)
            {
                // The row returned here carries the Tag that the Bind methods cast to
                // IMvxBindingContextOwner.
                convertView = GetBindableView(convertView, vehicleLayout, parent, Resource.Layout.view_vehicle_summary_vehicle_layout);
                // Unlike the other branches, the view model is passed in because this branch
                // builds a custom view rather than creating bindings.
                BindVehicleLayout(convertView, vehicleLayout);
            }
            else if (childVm is UntrackedInspectionCollection collection)
            {
                convertView = GetBindableView(convertView, collection, parent, Resource.Layout.view_vehicle_summary_odometer_readings_inspection);
                BindTires(convertView);
            }
            else if (childVm is SelectableOdometerReading selectableOdometerReading)
            {
                convertView = GetBindableView(convertView, selectableOdometerReading, parent, Resource.Layout.view_vehicle_summary_collection_odometer_creator_view);
                BindOdometerReading(convertView);
            }
            else if (childVm is SelectableVehicleInformation selectableVehicleInformation)
            {
                convertView = GetBindableView(convertView, selectableVehicleInformation, parent, Resource.Layout.view_vehicle_summary_available_vehicle_information_and_editing_view);
                BindVehicleInformation(convertView);
            }

            return convertView;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            // The first group gets a blank View with no bindings, so no header text appears above
            // it and convertView is not used.
            if (groupPosition == 0)
            {
                return new View(Context);
            }

            var item = GetRawGroup(groupPosition);

            convertView = GetBindableView(convertView, item, parent, Resource.Layout.view_collection_list_header);

            // If the Tag is not a binding owner, set is null and the null-conditional calls skip
            // all binding, leaving the header text unset.
            var set = MvxBindingContextOwnerExtensions.CreateBindingSet<IMvxBindingContextOwner, SelectableListItemGroup>(convertView.Tag as IMvxBindingContextOwner);
            set?.Bind(convertView.FindViewById<TextView>(Resource.Id.collection_list_subheaderText))
                .For(c => c.Text)
                .To((SelectableListItemGroup vm) => vm.MainHeading);
            set?.Apply();

            return convertView;
        }

        private void BindVehicleLayout(View convertView, IVehicleLayoutUserControlViewModel vehicleLayout)
        {
            var frameLayout = convertView.FindViewById<FrameLayout>(Resource.Id.view_vehicle_layout);
            // The grid view is only built while the frame is empty. A reused row whose frame
            // already holds a child keeps that child and is not rebuilt from the vehicleLayout
            // given here.
            if (frameLayout.ChildCount == 0)
            {
                // The cast to the concrete class throws InvalidCastException if the interface is
                // implemented by another type.
                var vehicleLayoutPortraitView = new PortraitVehicleLayoutGridView((VehicleLayoutUserControlViewModel)vehicleLayout, Context);
                int minHeight;

                // On a phone the minimum height is 70% of the display width, so a width of 1080
                // gives 756. A tablet uses 70% of the height in landscape and 60% of the width in
                // portrait, so a portrait width of 1600 gives 960. Convert.ToInt32 rounds to the
                // nearest integer.
                if(DimensionHelper.IsDeviceTablet() == false)
                {
                    minHeight = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Width * 0.7);
                }
                else
                {
                    if (DimensionHelper.IsLandscape())
                    {
                        minHeight = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Height * 0.7);
                    }
                    else
                    {
                        minHeight = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Width * 0.6);
                    }
                }

                // The minimum height is set before the layout is rendered and the view is added to
                // the frame.
                vehicleLayoutPortraitView.SetMinimumHeight(minHeight);
                vehicleLayoutPortraitView.RenderLayout();
                frameLayout.AddView(vehicleLayoutPortraitView);
            }
        }

        private void BindTires(View convertView)
        {
            (convertView.Tag as IMvxBindingContextOwner)?.ClearAllBindings();
            // The clear above runs before the new set is created, so bindings left from an earlier
            // view model on this recycled row stop updating it.
            var set = MvxBindingContextOwnerExtensions.CreateBindingSet<IMvxBindingContextOwner, UntrackedInspectionCollection>(convertView.Tag as IMvxBindingContextOwner);

            var expandableListView =
                convertView.FindViewById<MvxExpandableListView>(Resource.Id.collection_list_lineItems);
            expandableListView.SetLeftSideIndicator();
            // Each bind creates a new nested adapter, including on reused rows. The nested adapter
            // shares this adapter's BindingContext and gets its items only through the ItemsSource
            // binding below.
            var adapter = new UntrackedInspectionVehicleSummaryMountingPositionsListViewAdapter(Context, BindingContext);
            expandableListView.SetAdapter(adapter);
            set?.Bind(expandableListView)
                .For(e => e.ItemsSource)
                .To((UntrackedInspectionCollection vm) => vm.InspectionCollectionGoup);

            var editInspectionTextView = convertView.FindViewById<Button>(Resource.Id.edit_inspection_TextView);

            set?.Bind(editInspectionTextView).For(c => c.Text).To((UntrackedInspectionCollection vm) => vm.EditInspectionText);
            // The edit button is hidden when HasInspection is false.
            set?.Bind(editInspectionTextView).For(c => c.Visibility).To((UntrackedInspectionCollection vm) => vm.HasInspection).WithConversion<BoolToVisibilityConverter>();
            set?.Bind(editInspectionTextView).For(c => c.BindClick()).To((UntrackedInspectionCollection vm) => vm.EditInspectionCommand);

            set?.Apply();
        }

        private void BindOdometerReading(View convertView)
        {
            var owner = convertView.Tag as IMvxBindingContextOwner;
            // If the Tag is not a binding owner, owner and set are both null, and every later bind
            // and the clear are skipped.
            var set = MvxBindingContextOwnerExtensions.CreateBindingSet<IMvxBindingContextOwner, SelectableOdometerReading>(owner);

            //Areas
            var dateRead = convertView.FindViewById<InputLineItem_TextView>(Resource.Id.collection_odometer_date_lineItem);
            var odometerReading = convertView.FindViewById<InputLineItem_TextView>(Resource.Id.collection_odometer_mileage_lineItem);
            var hoursReading = convertView.FindViewById<InputLineItem_TextView>(Resource.Id.collection_hours_reading_lineItem);
            var createOdometerReadingButton = convertView.FindViewById<Button>(Resource.Id.select_vehicle_create_odometer_reading_button);
            var editOdometerReadingButton = convertView.FindViewById<Button>(Resource.Id.select_vehicle_edit_odometer_reading_button);

            // Bindings from an earlier bind of a reused row are removed before the new set is applied.
            owner?.ClearAllBindings();

            set?.Bind(dateRead).For(c => c.Label).To((SelectableOdometerReading vm) => vm.DateLabel);
            // The date goes through the converters before it is shown, and it is read through
            // Reading, so the value follows changes to the reading object.
            set?.Bind(dateRead).For(c => c.Value).To((SelectableOdometerReading vm) => vm.Reading.DateTime).WithConversion<EmptyValueConverter>().WithConversion<ShortDateFormatConverter>();

            set?.Bind(odometerReading).For(c => c.Label).To((SelectableOdometerReading vm) => vm.MileageLabel);
            set?.Bind(odometerReading).For(c => c.Value).To((SelectableOdometerReading vm) => vm.Reading.Odometer).WithConversion<NumberThousandSeperatorConverterWithNullPlaceholder>();

            // The hours line is only visible for vehicles tracked by hours. Its label and value
            // are still bound while it is hidden.
            set?.Bind(hoursReading).For(c => c.Visibility).To((SelectableOdometerReading vm) => vm.IsVehicleTrackedByHours).WithConversion<BoolToVisibilityConverter>();
            set?.Bind(hoursReading).For(c => c.Label).To((SelectableOdometerReading vm) => vm.HoursLabel);
            set?.Bind(hoursReading).For(c => c.Value).To((SelectableOdometerReading vm) => vm.Reading.OdometerByHours).WithConversion<NumberThousandSeperatorConverterWithNullPlaceholder>();

            set?.Bind(createOdometerReadingButton).For(c => c.Text).To((SelectableOdometerReading vm) => vm.CreateOdometerLabel);
            // No For target is given, so the command is bound to the button's default binding
            // target.
            set?.Bind(createOdometerReadingButton).To((SelectableOdometerReading vm) => vm.AddNewOdometerReadingCommand);
            // The create and edit buttons have separate visibility flags, so both, one or neither
            // may show at once.
            set?.Bind(createOdometerReadingButton).For(c => c.Visibility).To((SelectableOdometerReading vm) => vm.CanCreateOdometer).WithConversion<BoolToVisibilityConverter>();

            set?.Bind(editOdometerReadingButton).For(c => c.Text).To((SelectableOdometerReading vm) => vm.EditOdometerLabel);
            set?.Bind(editOdometerReadingButton).To((SelectableOdometerReading vm) => vm.EditOdometerReadingCommand);
            set?.Bind(editOdometerReadingButton).For(c => c.Visibility).To((SelectableOdometerReading vm) => vm.CanEditOdometer).WithConversion<BoolToVisibilityConverter>();

            set?.Apply();
        }

        private void BindVehicleInformation(View convertView)
        {
            (convertView.Tag as IMvxBindingContextOwner)?.ClearAllBindings();
            // The Tag is read twice, once to clear and once to build the set. A Tag that is not a
            // binding owner makes both steps no-ops.
            var set = MvxBindingContextOwnerExtensions.CreateBindingSet<IMvxBindingContextOwner, SelectableVehicleInformation>(convertView.Tag as IMvxBindingContextOwner);

            //Areas
            var make = convertView.FindViewById<InputLineItem_TextView>(Resource.Id.select_vehicle_make_lineItem);
            var model = convertView.FindViewById<InputLineItem_TextView>(Resource.Id.select_vehicle_model_lineItem);
            var hp = convertView.FindViewById<InputLineItem_TextView>(Resource.Id.select_vehicle_hp_lineItem);

            set?.Bind(make).For(c => c.Label).To((SelectableVehicleInformation vm) => vm.MakeLabel);
            // A new converter instance is passed on each bind instead of a type parameter. Empty
            // make, model and HP values all go through the same conversion.
            set?.Bind(make).For(c => c.Value).To((SelectableVehicleInformation vm) => vm.Make).WithConversion(new EmptyValueConverter());

            set?.Bind(model).For(c => c.Label).To((SelectableVehicleInformation vm) => vm.ModelLabel);
            set?.Bind(model).For(c => c.Value).To((SelectableVehicleInformation vm) => vm.Model).WithConversion(new EmptyValueConverter());

            set?.Bind(hp).For(c => c.Label).To((SelectableVehicleInformation vm) => vm.HPLabel);
            set?.Bind(hp).For(c => c.Value).To((SelectableVehicleInformation vm) => vm.HP).WithConversion(new EmptyValueConverter());

            set?.Apply();
        }

    }
}
