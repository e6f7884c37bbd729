/*
 * Supplies the rows for an expandable Android list of untracked-inspection data: one group row per
 * UntrackedInspectionCollectionGroup and child rows per UntrackedInspectionCollectionItem. Each
 * view method gets a possibly recycled view from the MvvmCross base class and drops any bindings
 * that view still carries. It then builds a fresh binding set from that row's model properties to
 * the layout's widgets and applies it. Colours come from hex strings through HexToColorConverter,
 * and the optional child message lines bind both their text and their visibility to the same
 * string.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.Views;
using Belvabex.Common.App.Core.Colors;
using Belvabex.ToolboxTouch.App.Core.Models.UntrackedInspection;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters.UntrackedInspection
{
    /// <summary>
    /// Item lookup and view recycling come from the base MvxExpandableListAdapter; only the two
    /// view-building methods are overridden here.
    /// </summary>
    public class UntrackedInspectionVehicleSummaryMountingPositionsListViewAdapter : MvxExpandableListAdapter
    {
        readonly ToolboxColors ToolboxColors;

        public UntrackedInspectionVehicleSummaryMountingPositionsListViewAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            ToolboxColors = new ToolboxColors();
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            // The 'as' cast yields null if the group is of another type, and that value is still
            // passed to GetBindableView as the row's data context.
            var item = GetRawGroup(groupPosition) as UntrackedInspectionCollectionGroup;

            // convertView may be a row recycled from another position. GetBindableView either
            // reuses it or inflates the group layout. The following lines rely on its Tag holding
            // an IMvxBindingContextOwner, because a null from that cast would throw at the next
            // call.
            convertView = GetBindableView(convertView, item, parent, Resource.Layout.group_item_untracked_inspection_collection);
            var bindingContextOwner = convertView.Tag as IMvxBindingContextOwner;
            // Rows are recycled, so bindings made for the previous group are removed first;
            // otherwise they could keep writing into widgets that now show a different group.
            bindingContextOwner.ClearAllBindings();
            var set = bindingContextOwner.CreateBindingSet<IMvxBindingContextOwner, UntrackedInspectionCollectionGroup>();

            var viewBackgroundColor = convertView.FindViewById<View>(Resource.Id.view_background_color);
            var textViewQuality = convertView.FindViewById<TextView>(Resource.Id.textview_quality);
            var textViewTreadDepthText = convertView.FindViewById<TextView>(Resource.Id.textview_treaddepth_text);
            var textViewTreadDepth = convertView.FindViewById<TextView>(Resource.Id.textview_treaddepth);
            var textViewPressureText = convertView.FindViewById<TextView>(Resource.Id.textview_pressure_text);
            var textViewPressure = convertView.FindViewById<TextView>(Resource.Id.textview_pressure);
            var textViewPressureUnit = convertView.FindViewById<TextView>(Resource.Id.textview_pressure_unit);

            // StatusColor is a hex string, converted to an Android colour for the background view.
            set.Bind(viewBackgroundColor).For(@control => @control.BindBackgroundColor()).To(vm => vm.StatusColor).WithConversion(new HexToColorConverter());
            set.Bind(textViewQuality).For(@control => @control.Text).To(vm => vm.MountingPositionCodeDescription);
            set.Bind(textViewTreadDepthText).For(@control => @control.Text).To(vm => vm.CasingProductName).WithConversion(new EmptyValueConverter());
            set.Bind(textViewTreadDepth).For(@control => @control.Text).To(vm => vm.LowestDepthLabel);
            set.Bind(textViewPressureText).For(@control => @control.Text).To(vm => vm.LowestDepth).WithConversion(new EmptyValueConverter());
            set.Bind(textViewPressure).For(@control => @control.Text).To(vm => vm.PressureLabel);
            set.Bind(textViewPressureUnit).For(@control => @control.Text).To(vm => vm.PressureValue).WithConversion(new EmptyValueConverter());

            // None of the bindings declared above take effect until Apply is called on the set.
            set.Apply();

            return convertView;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            // Follows the same sequence as GetGroupView (reuse or inflate, clear old bindings,
            // bind, apply), but for one child item and its own layout.
            var item = GetRawItem(groupPosition, childPosition) as UntrackedInspectionCollectionItem;

            convertView = GetBindableView(convertView, item, parent, Resource.Layout.item_untracked_inspection_collection);
            var bindingContextOwner = convertView.Tag as IMvxBindingContextOwner;
            bindingContextOwner.ClearAllBindings();
            var set = bindingContextOwner.CreateBindingSet<IMvxBindingContextOwner, UntrackedInspectionCollectionItem>();

            var viewColor = convertView.FindViewById<View>(Resource.Id.view_color);
            var textViewMountingPositionCode = convertView.FindViewById<TextView>(Resource.Id.textview_mounting_position_code);
            var textViewIssues = convertView.FindViewById<TextView>(Resource.Id.textview_issues);
            var textView24HourInspections = convertView.FindViewById<TextView>(Resource.Id.textview_24_hour_inspections);
            var textViewInspectionStatus = convertView.FindViewById<TextView>(Resource.Id.textview_inspection_status);
            var textViewEventDateLabel = convertView.FindViewById<TextView>(Resource.Id.textview_date_label);
            var textViewEventDate = convertView.FindViewById<TextView>(Resource.Id.textview_date);
            var textViewPhoto = convertView.FindViewById<TextView>(Resource.Id.textview_photo);

            set.Bind(viewColor).For(@control => @control.BindBackgroundColor()).To(vm => vm.StatusColor).WithConversion(new HexToColorConverter());
            set.Bind(textViewMountingPositionCode).For(@control => @control.Text).To(vm => vm.IssuesLabel);
            set.Bind(textViewIssues).For(@control => @control.Text).To(vm => vm.TreadDepthCriticalMessage).WithConversion(new EmptyValueConverter());
            // Text and visibility are bound to the same source string, so each message line's
            // visibility is set by the converter from whether that string is null or empty; the
            // same pattern repeats for the pressure and condition messages.
            set.Bind(textViewIssues).For(@control => @control.Visibility).To(vm => vm.TreadDepthCriticalMessage).WithConversion(new IsStringNullOrEmptyInverseGoneConverter());
            set.Bind(textView24HourInspections).For(@control => @control.Text).To(vm => vm.PressureCriticalMessage);
            set.Bind(textView24HourInspections).For(@control => @control.Visibility).To(vm => vm.PressureCriticalMessage).WithConversion(new IsStringNullOrEmptyInverseGoneConverter());
            set.Bind(textViewInspectionStatus).For(@control => @control.Text).To(vm => vm.ConditionCriticalMessage);
            set.Bind(textViewInspectionStatus).For(@control => @control.Visibility).To(vm => vm.ConditionCriticalMessage).WithConversion(new IsStringNullOrEmptyInverseGoneConverter());
            set.Bind(textViewEventDateLabel).For(@control => @control.Text).To(vm => vm.SuggestedServicesLabel);
            set.Bind(textViewEventDate).For(@control => @control.Text).To(vm => vm.SuggestedServices).WithConversion(new EmptyValueConverter());
            set.Bind(textViewPhoto).For(@control => @control.Text).To(vm => vm.ImagesIcon);

            // The text colour is set directly rather than through binding, and this happens on
            // every call, including for recycled rows.
            textViewPhoto.SetTextColor(Color.Black);
            // The click binding is only created when the widget has no click listener yet, so a
            // recycled row that already carries one does not get a second handler for the command.
            if (!textViewPhoto.HasOnClickListeners)
            {
                set.Bind(textViewPhoto).For(@control => @control.BindClick()).To(vm => vm.ViewInspectionPhotoCommand);
            }
            // HasPhoto drives whether the photo icon is shown, through BoolToVisibilityConverter.
            set.Bind(textViewPhoto).For(control => control.Visibility).To(vm => vm.HasPhoto).WithConversion(new BoolToVisibilityConverter());

            set.Apply();

            return convertView;
        }
    }
}
