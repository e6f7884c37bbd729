/*
 * Renders a tire card as an expandable list. Each group shows a shared header layout, and each
 * child is one of five section models, picked by its runtime type. GetChildView inflates a
 * different layout for each section type and passes the view to a matching binder. The
 * performance-summary and casing-detail binders build MvvmCross fluent binding sets against the
 * view's data context. The three history binders instead fill a nested MvxListView with its own
 * adapter, then set its height to a fixed per-row height times the entry count, so the nested list
 * is sized to hold every entry.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Belvabex.Common.App.Core;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.TireCard;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters
{
    /// <summary>
    /// Uses MvxExpandableListAdapter's group/child lookup. Groups are read through GetRawGroup and
    /// children through GetRawItem, and this class only decides which layout to inflate for each
    /// and how to bind it.
    /// </summary>
    public class TrackerTireCardListViewAdapter : MvxExpandableListAdapter
    {
        public TrackerTireCardListViewAdapter(Context context, IMvxAndroidBindingContext bindingContext)
            : base(context, bindingContext) {
            // Deliberately Empty
        }

        /// <summary>
        /// Checks the raw child against the five section model types in turn. An item matching none
        /// of them gets no layout and no bindings, and convertView is returned exactly as it was
        /// passed in.
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent) {
            object rawItem = GetRawItem(groupPosition, childPosition);

            if (rawItem is TrackerTireCardPerformanceSummaryModel performanceSummary) {
                // GetBindableView is handed the section model and a layout specific to that
                // section. A recycled convertView may therefore have come from a different section
                // type and must be rebound from scratch below.
                convertView = GetBindableView(convertView, performanceSummary, parent, Resource.Layout.cell_tracker_tires_two_column_tire_card_performance_summary);
                // This binder takes only the view, because its bindings resolve against the data
                // context that GetBindableView attached from the model.
                BindPerformanceSummary(convertView);
            }
            else if (rawItem is TrackerTireCardCasingDetailsModel casingDetail) {
                convertView = GetBindableView(convertView, casingDetail, parent, Resource.Layout.cell_tracker_tires_two_column_tire_card_casing_details);
                BindCasingDetail(convertView);
            }
            else if (rawItem is TrackerInstallHistoryCollectionModel trackerInstallHistory) {
                convertView = GetBindableView(convertView, trackerInstallHistory, parent, Resource.Layout.cell_tracker_tires_two_column_tire_card_install_history);
                // The history binders take the model itself, because they read its collection and
                // ResourceLoader directly to configure a nested list rather than binding through
                // the data context.
                BindInstallHistory(convertView, trackerInstallHistory);
            }
            else if (rawItem is TrackerServiceHistoryCollectionModel trackerServiceHistory) {
                convertView = GetBindableView(convertView, trackerServiceHistory, parent, Resource.Layout.cell_tracker_tires_two_column_tire_card_service_history);
                BindServiceHistory(convertView, trackerServiceHistory);
            }
            else if (rawItem is TrackerRetreadHistoryCollectionModel trackerRetreadHistory) {
                convertView = GetBindableView(convertView, trackerRetreadHistory, parent, Resource.Layout.cell_tracker_tires_two_column_tire_card_retread_history);
                BindRetreadHistory(convertView, trackerRetreadHistory);
            }

            return convertView;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent) {
            object rawItem = GetRawGroup(groupPosition);
            // Every group uses the same header layout, whatever the group object is. The binding
            // set below assumes the group is a SelectableListItemGroup.
            convertView = GetBindableView(convertView, rawItem, parent, Resource.Layout.cell_tracker_tires_two_column_tire_card_header);

            // The binding context owner is read from the view's Tag, where the bindable view keeps
            // it, so bindings can be rebuilt on a recycled view.
            IMvxBindingContextOwner bindingOwner = convertView.Tag as IMvxBindingContextOwner;
            // Removes bindings left over from whatever group this recycled view last showed, so
            // the new MainHeading binding does not pile on top of stale ones.
            bindingOwner.ClearAllBindings();
            // Only the main heading text is bound. Other header fields in the layout keep whatever
            // the layout defines.
            MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, SelectableListItemGroup> bindings = bindingOwner.CreateBindingSet<IMvxBindingContextOwner, SelectableListItemGroup>();
            bindings.Bind(convertView.FindViewById<TextView>(Resource.Id.txt_si_info_main))
                            .For(c => c.Text)
                            .To(vm => vm.MainHeading);

            // now we are applying the binding we just described
            bindings.Apply();

            return convertView;
        }

        private void BindPerformanceSummary(View convertView) {
            // Uses the same clear-then-rebuild pattern as the group header, so a recycled view's
            // old bindings are dropped before the performance summary ones are described.
            IMvxBindingContextOwner bindingOwner = convertView.Tag as IMvxBindingContextOwner;
            bindingOwner.ClearAllBindings();
            MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackerTireCardPerformanceSummaryModel> bindings = bindingOwner.CreateBindingSet<IMvxBindingContextOwner, TrackerTireCardPerformanceSummaryModel>();

            // The ids follow the layout's own numbering (label_1, value_1, value_3, label_4), so
            // they are not a contiguous sequence.
            TextView label_remainingTread = convertView.FindViewById<TextView>(Resource.Id.subcell_tracker_tire_details_perf_label_1);
            bindings.Bind(label_remainingTread)
                .For(c => c.Text)
                .To(vm => vm.Label_RemainingTread);

            TextView value_remainingTreadPercent = convertView.FindViewById<TextView>(Resource.Id.subcell_tracker_tire_details_perf_value_1);
            // The tread percentage is shown through EmptyValueConverter rather than bound raw, as
            // are most of the optional values below.
            bindings.Bind(value_remainingTreadPercent)
                .For(c => c.Text)
                .To(vm => vm.RemainingTreadPercent)
                .WithConversion(new EmptyValueConverter(), null);

            // The tread depth has its own placeholder-aware double converter, unlike the other
            // numeric fields that use EmptyValueConverter.
            TextView value_remainingTreadDepth = convertView.FindViewById<TextView>(Resource.Id.subcell_tracker_tire_details_perf_value_3);
            bindings.Bind(value_remainingTreadDepth)
               .For(c => c.Text)
               .To(vm => vm.RemainingTreadDepth)
               .WithConversion(new DoubleToStringPlaceholderConverter(), null);

            // The same TextView gets a second binding for its text colour. The colour is driven by
            // TreadDepthCondition, and a hex colour string is passed to
            // InspectionConditionsToColorConverter as the converter parameter.
            bindings.Bind(value_remainingTreadDepth)
               .For(c => c.BindTextColor())
               .To(vm => vm.TreadDepthCondition)
               .WithConversion(new InspectionConditionsToColorConverter(), "#00801A");

            // Shows TreadUnitOfMeasure beside the depth value. It is bound without a converter, so
            // the unit text appears as the model supplies it.
            TextView label_unit_1 = convertView.FindViewById<TextView>(Resource.Id.subcell_tracker_tire_details_perf_label_4);
            bindings.Bind(label_unit_1)
               .For(c => c.Text)
               .To(vm => vm.TreadUnitOfMeasure);

            // Each stacked line item exposes separate Label and Value properties, and both are
            // bound to model fields: a label property and the matching data property.
            InputLineItem_TextView_Stacked row_1 = convertView.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.subcell_tracker_tire_details_perf_row_1);
            bindings.Bind(row_1)
                .For(c => c.Label)
                .To(vm => vm.Label_LastSeenOn);
            // LastSeenOn goes through a date-formatting converter that also handles an empty
            // value.
            bindings.Bind(row_1)
                .For(c => c.Value)
                .To(vm => vm.LastSeenOn)
                .WithConversion(new ShortDateFormatEmptyValueConverter(), null);

            InputLineItem_TextView_Stacked row_2 = convertView.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.subcell_tracker_tire_details_perf_row_2);
            bindings.Bind(row_2)
               .For(c => c.Label)
               .To(vm => vm.Label_Status);
            // Status is an enum turned into display text by EnumToStringConverter.
            bindings.Bind(row_2)
                .For(c => c.Value)
                .To(vm => vm.Status)
                .WithConversion(new EnumToStringConverter(), null);
            // Row 2 is the only row that also binds ValueColor. VehicleStatusColor is a hex
            // string, converted to a colour by HexToColorConverter.
            bindings.Bind(row_2)
                .For(c => c.ValueColor)
                .To(vm => vm.VehicleStatusColor)
                .WithConversion(new HexToColorConverter(), null);

            InputLineItem_TextView_Stacked row_3 = convertView.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.subcell_tracker_tire_details_perf_row_3);
            bindings.Bind(row_3)
               .For(c => c.Label)
               .To(vm => vm.Label_LastCondition);
            bindings.Bind(row_3)
                .For(c => c.Value)
                .To(vm => vm.LastCondition)
                .WithConversion(new EmptyValueConverter(), null);

            InputLineItem_TextView_Stacked row_4 = convertView.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.subcell_tracker_tire_details_perf_row_4);
            bindings.Bind(row_4)
               .For(c => c.Label)
               .To(vm => vm.Label_TotalMileage);
            bindings.Bind(row_4)
                .For(c => c.Value)
                .To(vm => vm.TotalMileage)
                .WithConversion(new EmptyValueConverter(), null);

            InputLineItem_TextView_Stacked row_5 = convertView.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.subcell_tracker_tire_details_perf_row_5);
            bindings.Bind(row_5)
               .For(c => c.Label)
               .To(vm => vm.Label_TotalHours);
            bindings.Bind(row_5)
                .For(c => c.Value)
                .To(vm => vm.TotalHours)
                .WithConversion(new EmptyValueConverter(), null);

            // Nothing above takes effect until Apply is called, so every Bind description must
            // come before this call.
            bindings.Apply();
        }

        private void BindCasingDetail(View convertView) {
            // Clears and rebuilds the bindings in the same way as the performance summary, with a
            // binding set typed to the casing details model.
            IMvxBindingContextOwner bindingOwner = convertView.Tag as IMvxBindingContextOwner;
            bindingOwner.ClearAllBindings();
            MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackerTireCardCasingDetailsModel> bindings = bindingOwner.CreateBindingSet<IMvxBindingContextOwner, TrackerTireCardCasingDetailsModel>();

            InputLineItem_TextView_Stacked row_1 = convertView.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.subcell_tracker_tire_details_casing_row_1);
            bindings.Bind(row_1)
                .For(c => c.Label)
                .To(vm => vm.Label_PrimaryId);
            // PrimaryId is the only casing value bound without EmptyValueConverter, so it is shown
            // exactly as the model holds it.
            bindings.Bind(row_1)
                .For(c => c.Value)
                .To(vm => vm.PrimaryId);

            InputLineItem_TextView_Stacked row_2 = convertView.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.subcell_tracker_tire_details_casing_row_2);
            bindings.Bind(row_2)
                .For(c => c.Label)
                .To(vm => vm.Label_SecondaryId);
            bindings.Bind(row_2)
                .For(c => c.Value)
                .To(vm => vm.SecondaryId)
                .WithConversion(new EmptyValueConverter(), null);

            InputLineItem_TextView_Stacked row_3 = convertView.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.subcell_tracker_tire_details_casing_row_3);
            bindings.Bind(row_3)
                .For(c => c.Label)
                .To(vm => vm.Label_Casing);
            bindings.Bind(row_3)
                .For(c => c.Value)
                .To(vm => vm.Casing)
                .WithConversion(new EmptyValueConverter(), null);

            InputLineItem_TextView_Stacked row_4 = convertView.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.subcell_tracker_tire_details_casing_row_4);
            bindings.Bind(row_4)
                .For(c => c.Label)
                .To(vm => vm.Label_Location);
            bindings.Bind(row_4)
                .For(c => c.Value)
                .To(vm => vm.Location)
                .WithConversion(new EmptyValueConverter(), null);

            InputLineItem_TextView_Stacked row_5 = convertView.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.subcell_tracker_tire_details_casing_row_5);
            bindings.Bind(row_5)
                .For(c => c.Label)
                .To(vm => vm.Label_NewTireDot);
            bindings.Bind(row_5)
                .For(c => c.Value)
                .To(vm => vm.NewTireDot)
                .WithConversion(new EmptyValueConverter(), null);

            InputLineItem_TextView_Stacked row_6 = convertView.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.subcell_tracker_tire_details_casing_row_6);
            bindings.Bind(row_6)
                .For(c => c.Label)
                .To(vm => vm.Label_RetreadDot);
            bindings.Bind(row_6)
                .For(c => c.Value)
                .To(vm => vm.RetreadDot)
                .WithConversion(new EmptyValueConverter(), null);

            InputLineItem_TextView_Stacked row_7 = convertView.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.subcell_tracker_tire_details_casing_row_7);
            bindings.Bind(row_7)
                .For(c => c.Label)
                .To(vm => vm.Label_Notes);
            // Notes is the seventh and last casing row, and it also goes through
            // EmptyValueConverter.
            bindings.Bind(row_7)
                .For(c => c.Value)
                .To(vm => vm.Notes)
                .WithConversion(new EmptyValueConverter(), null);

            bindings.Apply();
        }

        private void BindServiceHistory(View convertView, TrackerServiceHistoryCollectionModel trackerServiceHistory) {
            // Service history entries are shown in a nested MvxListView inside the child cell
            // rather than as separate children of the expandable list.
            MvxListView listView = convertView.FindViewById<MvxListView>(Resource.Id.lbl_tire_details_service_history_list_view);

            listView.ItemTemplateId = Resource.Layout.cell_tracker_tires_two_column_tire_card_service_history_items;
            listView.ItemsSource = trackerServiceHistory.ServiceHistories;
            // A new item adapter is created on every bind. It receives the collection model's
            // ResourceLoader along with the adapter's Context and BindingContext.
            listView.Adapter = new TrackerTireCardServiceHistoryListViewAdapter(Context, BindingContext, trackerServiceHistory.ResourceLoader);

            // scaling the list view to accommodate the list items
            const int desiredLineItemHeight_tablet = 95;
            const int desiredLineItemHeight_phone = 70;
            // Tablets get taller rows than phones: 95 versus 70 for service history. This one
            // value is applied to every entry.
            int desiredLineItemHeight = DimensionHelper.IsDeviceTablet() ? desiredLineItemHeight_tablet : desiredLineItemHeight_phone;
            int headerLineItemHeightPixels = DimensionHelper.ConvertDevicePixelsToPixels(desiredLineItemHeight);
            // The height is the converted row height times the entry count. For example, if the
            // conversion turns 70 into 140, three entries give 420. An empty collection gives a
            // height of 0, so the nested list takes up no space.
            listView.LayoutParameters.Height = headerLineItemHeightPixels * trackerServiceHistory.ServiceHistories.Count;
        }

        private void BindRetreadHistory(View convertView, TrackerRetreadHistoryCollectionModel trackerRetreadHistory) {
            // Retread history uses the same nested-list approach as service history, with its own
            // list id and item layout.
            MvxListView listView = convertView.FindViewById<MvxListView>(Resource.Id.lbl_tire_details_retread_history_list_view);

            listView.ItemTemplateId = Resource.Layout.cell_tracker_tires_two_column_tire_card_retread_history_items;
            listView.ItemsSource = trackerRetreadHistory.RetreadHistories;
            // The retread item adapter also receives the collection's ResourceLoader.
            listView.Adapter = new TrackerTireCardRetreadHistoryListViewAdapter(Context, BindingContext, trackerRetreadHistory.ResourceLoader);

            // scaling the list view to accommodate the list items
            const int desiredLineItemHeight_tablet = 95;
            // Retread rows on phones use 85, taller than the 70 used for service history rows; the
            // tablet value stays at 95.
            const int desiredLineItemHeight_phone = 85;
            int desiredLineItemHeight = DimensionHelper.IsDeviceTablet() ? desiredLineItemHeight_tablet : desiredLineItemHeight_phone;
            int headerLineItemHeightPixels = DimensionHelper.ConvertDevicePixelsToPixels(desiredLineItemHeight);
            // Follows the same height rule: the converted row height multiplied by the
            // RetreadHistories count, giving 0 when there are no entries.
            listView.LayoutParameters.Height = headerLineItemHeightPixels * trackerRetreadHistory.RetreadHistories.Count;
        }

        private void BindInstallHistory(View convertView, TrackerInstallHistoryCollectionModel trackerInstallHistory) {
            // Install history binds its nested list to FitmentHistories, not to a property named
            // after installs.
            MvxListView listView = convertView.FindViewById<MvxListView>(Resource.Id.lbl_tire_details_install_history_list_view);

            listView.ItemTemplateId = Resource.Layout.cell_tracker_tires_two_column_tire_card_install_history_items;
            listView.ItemsSource = trackerInstallHistory.FitmentHistories;
            // The install history item adapter is given the collection's ResourceLoader in the
            // same way as the other two history lists.
            listView.Adapter = new TrackerTireCardInstallHistoryListViewAdapter(Context, BindingContext, trackerInstallHistory.ResourceLoader);

            // scaling the list view to accommodate the list items
            const int desiredLineItemHeight_tablet = 175;
            // Install rows are the tallest of the three history lists, at 175 on tablets and 135
            // on phones.
            const int desiredLineItemHeight_phone = 135;
            int desiredLineItemHeight = DimensionHelper.IsDeviceTablet() ? desiredLineItemHeight_tablet : desiredLineItemHeight_phone;
            int headerLineItemHeightPixels = DimensionHelper.ConvertDevicePixelsToPixels(desiredLineItemHeight);
            // If the conversion turns 135 into 270, four fitment entries make the list 1080 tall.
            // No entries makes it 0.
            listView.LayoutParameters.Height = headerLineItemHeightPixels * trackerInstallHistory.FitmentHistories.Count;
        }
    }
}
