/*
 * Renders a two-level expandable list of tracker vehicle details with MvvmCross bindings. Each
 * group row shows one heading. Each child row uses one of two layouts, chosen by whether the item
 * is an odometer reading or vehicle information. GetChildView picks the layout from the item's
 * runtime type, gets a bindable view, and passes it to the matching Bind method. That method
 * clears old bindings and declares fresh ones against the owner stored in the view's Tag.
 */
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters
{
    public class TrackerVehicleDetailListViewAdapter : MvxExpandableListAdapter
    {
        public TrackerVehicleDetailListViewAdapter(Android.Content.Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        /// <summary>
        /// The layout is chosen by checking the child item's runtime type. Any other child type
        /// throws NotImplementedException, so a new kind of child item needs its own branch and
        /// layout here.
        /// </summary>
        public override Android.Views.View GetChildView(int groupPosition, int childPosition, bool isLastChild, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            var rawItem = GetRawItem(groupPosition, childPosition);
            if (rawItem is SelectableOdometerReading)
            {
                var item = rawItem as SelectableOdometerReading;
                convertView = GetBindableView(convertView, item, parent, Resource.Layout.child_odometer);

                // Rebinding runs each time the row is requested, so the view always reflects the
                // item at this position.
                BindOdometerReading(convertView);
            }
            else if (rawItem is SelectableVehicleInformation)
            {
                var item = rawItem as SelectableVehicleInformation;
                convertView = GetBindableView(convertView, item, parent, Resource.Layout.child_vehicleinformation);

                BindVehicleInformation(convertView);
            }
            else
                throw new System.NotImplementedException();

            return convertView;
        }

        public override Android.Views.View GetGroupView(int groupPosition, bool isExpanded, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            var item = GetRawGroup(groupPosition);

            convertView = GetBindableView(convertView, item, parent, Resource.Layout.group_listitem);

            // Binding happens only when the Tag holds a binding context owner. Otherwise the view
            // is returned with its heading unbound.
            if (convertView.Tag is IMvxBindingContextOwner tag)
            {
                var set = tag.CreateBindingSet<IMvxBindingContextOwner, SelectableListItemGroup>();

                set.Bind(convertView.FindViewById<Android.Widget.TextView>(Resource.Id.MainHeading))
                    .For(c => c.Text)
                    .To(vm => vm.MainHeading);

                set.Apply();
            }

            return convertView;
        }

        private void BindOdometerReading(Android.Views.View convertView)
        {
            // The view's Tag must be an IMvxBindingContextOwner, since the following lines use it
            // without a check.
            var tag = convertView.Tag as IMvxBindingContextOwner;
            // Clears bindings left from an earlier use of this view before adding new ones. This
            // keeps a reused row from still tracking a previous item.
            tag.BindingContext.ClearAllBindings();
            var set = tag.CreateBindingSet<IMvxBindingContextOwner, SelectableOdometerReading>();

            var dateLabel = convertView.FindViewById<InputLineItem_TextView>(Resource.Id.odometerDate);
            set.Bind(dateLabel).For(control => control.Label).To(vm => vm.DateLabel);
            set.Bind(dateLabel).For(control => control.Value).To(vm => vm.Reading.DateTime).WithConversion<EmptyValueConverter>().WithConversion<ShortDateFormatConverter>();

            var mileage = convertView.FindViewById<InputLineItem_TextView>(Resource.Id.mileage);
            set.Bind(mileage).For(control => control.Label).To(vm => vm.MileageLabel);
            set.Bind(mileage).For(control => control.Value).To(vm => vm.Reading.Odometer).WithConversion<NumberThousandSeperatorConverterWithNullPlaceholder>();

            var odometerByHours = convertView.FindViewById<InputLineItem_TextView>(Resource.Id.odometerByHours);
            // The hours row is visible only when IsVehicleTrackedByHours is true, converted to a
            // visibility value.
            set.Bind(odometerByHours).For(control => control.Visibility).To(vm => vm.IsVehicleTrackedByHours).WithConversion<BoolToVisibilityConverter>();
            set.Bind(odometerByHours).For(control => control.Label).To(vm => vm.HoursLabel);
            set.Bind(odometerByHours).For(control => control.Value).To(vm => vm.Reading.OdometerByHours).WithConversion<NumberThousandSeperatorConverterWithNullPlaceholder>();

            var createButton = convertView.FindViewById<Android.Widget.Button>(Resource.Id.createOdometer);
            set.Bind(createButton).For(control => control.Text).To(vm => vm.CreateOdometerLabel);
            // With no For target, the button's default event binding is used, which attaches
            // AddNewOdometerReadingCommand to it.
            set.Bind(createButton).To(vm => vm.AddNewOdometerReadingCommand);
            // CanCreateOdometer changes only the button's opacity, not its command binding.
            set.Bind(createButton).For(control => control.Alpha).To(vm => vm.CanCreateOdometer).WithConversion<BooleanToOpacityConverter>();

            // None of the declared bindings take effect until Apply runs.
            set.Apply();
        }

        private void BindVehicleInformation(Android.Views.View convertView)
        {
            var tag = convertView.Tag as IMvxBindingContextOwner;
            tag.BindingContext.ClearAllBindings();
            var set = tag.CreateBindingSet<IMvxBindingContextOwner, SelectableVehicleInformation>();

            var makeLabel = convertView.FindViewById<InputLineItem_TextView>(Resource.Id.vehicleMake);
            set.Bind(makeLabel).For(control => control.Label).To(vm => vm.MakeLabel);
            // Make, Model and HP each pass through EmptyValueConverter before they reach the
            // control's Value.
            set.Bind(makeLabel).For(control => control.Value).To(vm => vm.Make).WithConversion<EmptyValueConverter>();

            var modelLabel = convertView.FindViewById<InputLineItem_TextView>(Resource.Id.vehicleModel);
            set.Bind(modelLabel).For(control => control.Label).To(vm => vm.ModelLabel);
            set.Bind(modelLabel).For(control => control.Value).To(vm => vm.Model).WithConversion<EmptyValueConverter>();

            var hpLabel = convertView.FindViewById<InputLineItem_TextView>(Resource.Id.vehicleHP);
            set.Bind(hpLabel).For(control => control.Label).To(vm => vm.HPLabel);
            set.Bind(hpLabel).For(control => control.Value).To(vm => vm.HP).WithConversion<EmptyValueConverter>();

            set.Apply();
        }
    }
}
