/*
 * Shows a read-only tire performance screen as an MvvmCross fragment, binding the header, line
 * items, history list and stop button in its layout to TirePerformancePageViewModel. Once the view
 * exists, the toolbar is set up and SetupBindings creates one fluent binding set. Each Bind helper
 * finds its views in the layout and adds descriptions to that shared set, and none of them take
 * effect until the single Apply at the end. Font styling is done separately in the StyleView
 * override, and the toolbar's home button sends back navigation through the view model's command.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Fragments;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.YardCheck.PerformanceTracking
{
	/// <summary>
	/// The fragment fades in, is placed into the yardCheckTiresActivityContent container and is
	/// added to the back stack, so the system back action pops it off.
	/// </summary>
	[MvxFragmentPresentation(EnterAnimation = Resource.Animation.fade_in,
		AddToBackStack = true,
		FragmentContentId = Resource.Id.yardCheckTiresActivityContent)]
	public class TirePerformanceFragment : BaseFragment<TirePerformancePageViewModel>
	{
		/// <summary>
		/// Layout resource handed to the base fragment; every id looked up below is expected to
		/// exist in this layout.
		/// </summary>
		protected override int FragmentId => Resource.Layout.fragment_performance_tracking_tire;

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// The home back arrow installed at the end of this chain raises the Home item that
			// OnOptionsItemSelected handles.
			this.RequestMenuCreationFromParent().TrySetAppCompatToolBar(view).TrySetSupportActionBarHomeBackArrow();
			// The inflated view is passed on so that each FindViewById lookup searches this
			// fragment's layout.
			SetupBindings(view);
		}

		/// <summary>
		/// Only Home gets special handling, where it runs GoBackCommand; every item, Home included,
		/// still goes on to the base implementation, whose result is returned.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Android.Resource.Id.Home:
					ViewModel.GoBackCommand.Execute();
					break;
			}

			return base.OnOptionsItemSelected(item);
		}

		#region Binding
		void SetupBindings(View view)
		{
			// This single set is shared by every helper below, which only add binding descriptions
			// to it.
			var bindingSet = this.CreateBindingSet<TirePerformanceFragment, TirePerformancePageViewModel>();

			BindSectionTitles(view, bindingSet);
			BindTireDetailsSection(view, bindingSet);
			BindMountDetailsSection(view, bindingSet);
			BindUpdatePerformanceDetailsSection(view, bindingSet);
			BindTireHistorySection(view, bindingSet);
			BindStopTrackingButton(view, bindingSet);

			// Apply activates everything collected above, so it must run after all the helpers;
			// anything added to the set after this call is not applied by it.
			bindingSet.Apply();
		}

		void BindSectionTitles(View view, MvxFluentBindingDescriptionSet<TirePerformanceFragment, TirePerformancePageViewModel> bindingSet)
		{
			bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.title)).For(title => title.Text).To(vm => vm.Title);

			// Three of the four section headers are bound here; the history header is bound
			// together with its list in BindTireHistorySection.
			bindingSet.Bind(view.FindViewById<InputLineItem_Header>(Resource.Id.updatePerformanceSectionHeader)).For(view => view.HeaderText).To(vm => vm.UpdatePerformanceDetailsHeaderLabel);
			bindingSet.Bind(view.FindViewById<InputLineItem_Header>(Resource.Id.tirePerformanceSectionHeader)).For(view => view.HeaderText).To(vm => vm.TirePerformanceHeaderLabel);
			bindingSet.Bind(view.FindViewById<InputLineItem_Header>(Resource.Id.mountDetailsSectionHeader)).For(view => view.HeaderText).To(vm => vm.MountDetailsHeaderLabel);
		}

		/// <summary>
		/// Five stacked rows, each with a label and a value, describe the tire itself.
		/// </summary>
		void BindTireDetailsSection(View view, MvxFluentBindingDescriptionSet<TirePerformanceFragment, TirePerformancePageViewModel> bindingSet)
		{
			BindTireDetailTireSize(view, bindingSet);
			BindTireDetailBrand(view, bindingSet);
			BindTireDetailPattern(view, bindingSet);
			BindTireDetailRetread(view, bindingSet);
			BindTireDetailCasing(view, bindingSet);
		}

		/// <summary>
		/// Mount rows show values recorded at mounting; the odometer and engine hours rows depend
		/// on the vehicle's tracking flags.
		/// </summary>
		void BindMountDetailsSection(View view, MvxFluentBindingDescriptionSet<TirePerformanceFragment, TirePerformancePageViewModel> bindingSet)
		{
			BindMountDate(view, bindingSet);
			BindMountOdometer(view, bindingSet);
			BindMountRTD(view, bindingSet);
			BindMountEngineHours(view, bindingSet);
		}

		/// <summary>
		/// Current readings use the single-line InputLineItem_TextView rather than the stacked
		/// variant.
		/// </summary>
		void BindUpdatePerformanceDetailsSection(View view, MvxFluentBindingDescriptionSet<TirePerformanceFragment, TirePerformancePageViewModel> bindingSet)
		{
			BindCurrentVehicleMileage(view, bindingSet);
			BindCurrentRTD(view, bindingSet);
			BindCurrentEngineHours(view, bindingSet);
		}

		void BindTireHistorySection(View view, MvxFluentBindingDescriptionSet<TirePerformanceFragment, TirePerformancePageViewModel> bindingSet)
		{
			bindingSet.Bind(view.FindViewById<InputLineItem_Header>(Resource.Id.tireHistorySectionHeader)).For(view => view.HeaderText).To(vm => vm.PerformanceHistoryLabel);

			var historyListView = view.FindViewById<MvvmCross.Platforms.Android.Binding.Views.MvxListView>(Resource.Id.tireHistory);
			// HistoryElements supplies the list items; the binding only starts feeding them once
			// Apply runs.
			bindingSet.Bind(historyListView).For(h => h.ItemsSource).To(vm => vm.HistoryElements);

			// The default adapter is replaced with TireHistoryAdapter before Apply, so the bound
			// items reach this adapter. The cast requires the fragment's BindingContext to
			// implement IMvxAndroidBindingContext and throws otherwise.
			historyListView.Adapter = new TireHistoryAdapter(Activity.BaseContext, (IMvxAndroidBindingContext)BindingContext);
			// Each history row is built from the stacked text view list item layout.
			historyListView.ItemTemplateId = Resource.Layout.listitem_inputlineitem_textview_stacked;
		}

		void BindStopTrackingButton(View view, MvxFluentBindingDescriptionSet<TirePerformanceFragment, TirePerformancePageViewModel> bindingSet)
		{
			// The wrapper gets its caption, while the click is bound to the wrapper's inner
			// Button, so a tap runs StopPerformanceTrackingCommand.
			var red_button = view.FindViewById<InputLineItem_Button>(Resource.Id.stopTrackingButton);
			bindingSet.Bind(red_button).For(x => x.ButtonText).To(vm => vm.StopTrackingButtonLabel);
			bindingSet.Bind(red_button.Button).For(x => x.BindClick()).To(vm => vm.StopPerformanceTrackingCommand);
		}

		void BindTireDetailTireSize(View view, MvxFluentBindingDescriptionSet<TirePerformanceFragment, TirePerformancePageViewModel> bindingSet)
		{
			// Label and value are both bound onto the same stacked line item, one property each.
			var lineItem = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.tireDetailTireSize);

			bindingSet.Bind(lineItem).For(view => view.Label).To(vm => vm.TireSizeLabel);
			bindingSet.Bind(view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.tireDetailTireSize)).For(view => view.Value).To(vm => vm.TireSizeValue);
		}

		void BindTireDetailBrand(View view, MvxFluentBindingDescriptionSet<TirePerformanceFragment, TirePerformancePageViewModel> bindingSet)
		{
			var lineItem = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.tireDetailBrand);

			bindingSet.Bind(lineItem).For(view => view.Label).To(vm => vm.BrandLabel);
			bindingSet.Bind(view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.tireDetailBrand)).For(view => view.Value).To(vm => vm.BrandValue);
		}

		void BindTireDetailPattern(View view, MvxFluentBindingDescriptionSet<TirePerformanceFragment, TirePerformancePageViewModel> bindingSet)
		{
			var lineItem = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.tireDetailTreadPattern);

			bindingSet.Bind(lineItem).For(view => view.Label).To(vm => vm.PatternLabel);
			bindingSet.Bind(view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.tireDetailTreadPattern)).For(view => view.Value).To(vm => vm.PatternValue);
		}

		void BindTireDetailRetread(View view, MvxFluentBindingDescriptionSet<TirePerformanceFragment, TirePerformancePageViewModel> bindingSet)
		{
			var lineItem = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.tireDetailRetreadCount);

			bindingSet.Bind(lineItem).For(view => view.Label).To(vm => vm.RetreadLabel);
			bindingSet.Bind(lineItem).For(view => view.Value).To(vm => vm.RetreadValue);
		}

		void BindTireDetailCasing(View view, MvxFluentBindingDescriptionSet<TirePerformanceFragment, TirePerformancePageViewModel> bindingSet)
		{
			var lineItem = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.tireDetailCasingReturned);

			bindingSet.Bind(lineItem).For(view => view.Label).To(vm => vm.CasingLabel);
			bindingSet.Bind(lineItem).For(view => view.Value).To(vm => vm.CasingValue);
		}

		void BindMountDate(View view, MvxFluentBindingDescriptionSet<TirePerformanceFragment, TirePerformancePageViewModel> bindingSet)
		{
			var lineItem = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.mountDetailDate);

			bindingSet.Bind(lineItem).For(view => view.Label).To(vm => vm.MountDateLabel);
			// MountDateValue passes through DateFormatWithNullConverter, with no converter
			// parameter, before it is shown.
			bindingSet.Bind(lineItem).For(view => view.Value).To(vm => vm.MountDateValue).WithConversion(new DateFormatWithNullConverter(), null);
		}

		void BindMountOdometer(View view, MvxFluentBindingDescriptionSet<TirePerformanceFragment, TirePerformancePageViewModel> bindingSet)
		{
			var lineItem = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.mountDetailOdometer);

			bindingSet.Bind(lineItem).For(view => view.Label).To(vm => vm.MountOdometerMilesReadingLabel);
			bindingSet.Bind(lineItem).For(view => view.Value).To(vm => vm.MountOdometerMilesReadingValue);
			// The odometer row is shown only while IsVehicleTrackByMileage is true; the engine
			// hours row follows IsVehicleTrackByHours, so these two flags decide which mount
			// reading appears.
			bindingSet.Bind(lineItem).For(c => c.IsVisible).To(vm => vm.IsVehicleTrackByMileage);
		}

		void BindMountRTD(View view, MvxFluentBindingDescriptionSet<TirePerformanceFragment, TirePerformancePageViewModel> bindingSet)
		{
			var lineItem = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.mountDetailRTD);

			bindingSet.Bind(lineItem).For(view => view.Label).To(vm => vm.MountRTDLabel);
			bindingSet.Bind(lineItem).For(view => view.Value).To(vm => vm.MountRTDValue);
		}

		void BindMountEngineHours(View view, MvxFluentBindingDescriptionSet<TirePerformanceFragment, TirePerformancePageViewModel> bindingSet)
		{
			var lineItem = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.mountDetailEngineHours);

			bindingSet.Bind(lineItem).For(x => x.Label).To(vm => vm.MountOdometerHoursReadingLabel);
			bindingSet.Bind(lineItem).For(x => x.IsVisible).To(vm => vm.IsVehicleTrackByHours);
			bindingSet.Bind(lineItem).For(x => x.Value).To(vm => vm.MountOdometerHoursReadingValue);

			// The enclosing LinearLayout is also hidden or shown from the same flag through
			// BoolToVisibilityConverter, so the wrapper follows the row instead of staying visible
			// when the row is hidden.
			bindingSet.Bind(view.FindViewById<LinearLayout>(Resource.Id.mountDetailEngineHoursWrapper)).For(x => x.Visibility).To(vm => vm.IsVehicleTrackByHours).WithConversion(new BoolToVisibilityConverter(), null);
		}

		void BindCurrentVehicleMileage(View view, MvxFluentBindingDescriptionSet<TirePerformanceFragment, TirePerformancePageViewModel> bindingSet)
		{
			var lineItem = view.FindViewById<InputLineItem_TextView>(Resource.Id.currentVehicleMileageReading);

			bindingSet.Bind(lineItem).For(view => view.Label).To(vm => vm.CurrentVehicleMileageLabel);
			bindingSet.Bind(lineItem).For(view => view.Value).To(vm => vm.CurrentVehicleMileageValue);
			// Same mileage flag as the mount odometer row, so both mileage readings appear or
			// disappear together.
			bindingSet.Bind(lineItem).For(c => c.IsVisible).To(vm => vm.IsVehicleTrackByMileage);
		}

		void BindCurrentRTD(View view, MvxFluentBindingDescriptionSet<TirePerformanceFragment, TirePerformancePageViewModel> bindingSet)
		{
			var lineItem = view.FindViewById<InputLineItem_TextView>(Resource.Id.currentRtd);

			bindingSet.Bind(lineItem).For(view => view.Label).To(vm => vm.CurrentRTDLabel);
			bindingSet.Bind(lineItem).For(view => view.Value).To(vm => vm.CurrentRTDValue);
			// The RTD row draws its divider only when tracking by hours, which is when the engine
			// hours row is visible and needs the separation.
			bindingSet.Bind(lineItem).For(c => c.ShowDivider).To(vm => vm.IsVehicleTrackByHours);
		}

		void BindCurrentEngineHours(View view, MvxFluentBindingDescriptionSet<TirePerformanceFragment, TirePerformancePageViewModel> bindingSet)
		{
			var lineItem = view.FindViewById<InputLineItem_TextView>(Resource.Id.currentEngineHours);
			// The divider is switched off once in code rather than bound, so no flag ever turns it
			// back on for this row.
			lineItem.ShowDivider = false;

			bindingSet.Bind(lineItem).For(x => x.Label).To(vm => vm.CurrentEngineHoursLabel);
			bindingSet.Bind(lineItem).For(x => x.IsVisible).To(vm => vm.IsVehicleTrackByHours);
			bindingSet.Bind(lineItem).For(x => x.Value).To(vm => vm.CurrentEngineHoursValue);
		}
		#endregion

		#region Styles
		/// <summary>
		/// Base styling runs first, then the nine stacked line items get their font sizes; the
		/// single-line current reading rows are not in this list.
		/// </summary>
		protected override void StyleView(View view)
		{
			base.StyleView(view);

			StyleStackedInputLineItem(view,
										Resource.Id.tireDetailCasingReturned,
										Resource.Id.tireDetailBrand,
										Resource.Id.tireDetailTreadPattern,
										Resource.Id.tireDetailRetreadCount,
										Resource.Id.tireDetailTireSize,
										Resource.Id.mountDetailDate,
										Resource.Id.mountDetailOdometer,
										Resource.Id.mountDetailEngineHours,
										Resource.Id.mountDetailRTD);
		}

		/// <summary>
		/// Each id passed in must resolve to an InputLineItem_TextView_Stacked, because the
		/// looked-up view's properties are set directly.
		/// </summary>
		void StyleStackedInputLineItem(View view, params int[] resourceIds)
		{
			foreach (var resourceId in resourceIds)
			{
				var lineItem = view.FindViewById<InputLineItem_TextView_Stacked>(resourceId);
				// Labels use 12 and values 18, each converted by
				// DimensionHelper.ConvertDevicePixelsToPixels, so the value reads larger than its
				// label.
				lineItem.LabelFontSize = DimensionHelper.ConvertDevicePixelsToPixels(12);
				lineItem.ValueFontSize = DimensionHelper.ConvertDevicePixelsToPixels(18);
			}
		}
		#endregion
	}
}
