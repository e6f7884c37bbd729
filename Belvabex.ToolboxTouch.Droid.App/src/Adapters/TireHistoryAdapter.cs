/*
 * Binds the fields of each tire performance history row to its row view model through MvvmCross
 * fluent bindings. SetupBindings adds every binding to the set it is given, finding each control
 * in the row's view. The two private helpers bind the odometer lines, whose visibility depends on
 * whether the row tracks by miles or by hours.
 */
using Android.Content;
using Android.Icu.Text;
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking;
using Belvabex.ToolboxTouch.Droid.App.Adapters.Base;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters
{
    public class TireHistoryAdapter : BaseMvxAdapter<TirePerformanceHistoryListItemViewModel>
    {
        public TireHistoryAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
           
        }

        /// <summary>
        /// The event date, miles, tread depth and hours
        /// lines are bound to the row's view model (the base adapter has no bindings of its own).
        /// </summary>
        public override void SetupBindings(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TirePerformanceHistoryListItemViewModel> bindingSet, View view)
        {
            bindingSet.Bind(view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.ivLineEvent)).For(c => c.Label).To(vm => vm.DateLabel);
            // Only the value goes through DateFormatConverter; the label is shown as the view
            // model gives it.
            bindingSet.Bind(view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.ivLineEvent)).For(c => c.Value).To(vm => vm.DateValue).WithConversion(new DateFormatConverter());

            BindOdometerMiles(bindingSet, view);

            bindingSet.Bind(view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.ivLineRT)).For(c => c.Label).To(vm => vm.RTDLabel);
            // The RTD value has no converter, so the view model must supply it already formatted
            // for display.
            bindingSet.Bind(view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.ivLineRT)).For(c => c.Value).To(vm => vm.RTDValue);
            
            BindOdometerByHours(bindingSet, view);
        }

        /// <summary>
        /// The miles line hides itself through its own IsVisible property rather than through a
        /// container's Visibility.
        /// </summary>
        private void BindOdometerMiles(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TirePerformanceHistoryListItemViewModel> bindingSet, View view)
        {
            var ivLineOdometerMiles = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.ivLineOdometerMiles);

            bindingSet.Bind(ivLineOdometerMiles).For(c => c.Label).To(vm => vm.OdometerReadingLabel);
            bindingSet.Bind(ivLineOdometerMiles).For(c => c.Value).To(vm => vm.OdometerReadingValue);
            // IsTrackByMiles and IsTrackByHours are bound separately, so when both are true both
            // odometer lines show, and when both are false neither does.
            bindingSet.Bind(ivLineOdometerMiles).For(x => x.IsVisible).To(vm => vm.IsTrackByMiles);
        }

        private void BindOdometerByHours(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TirePerformanceHistoryListItemViewModel> bindingSet, View view)
        {
            var ivLineOdometerByHours = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.ivLineOdometerByHours);

            bindingSet.Bind(ivLineOdometerByHours).For(c => c.Label).To(vm => vm.OdometerByHoursReadingLabel);
            bindingSet.Bind(ivLineOdometerByHours).For(c => c.Value).To(vm => vm.OdometerByHoursReadingValue);

            // Here visibility is set on the enclosing LinearLayout, so everything inside it hides
            // together with the hours line.
            var llOdometerByHours = view.FindViewById<LinearLayout>(Resource.Id.llOdometerByHours);
            // BoolToVisibilityConverter turns the bool flag into an Android Visibility value,
            // because Visibility is not a bool.
            bindingSet.Bind(llOdometerByHours).For(x => x.Visibility).To(vm => vm.IsTrackByHours).WithConversion(new BoolToVisibilityConverter());
        }

        public override void StyleView(View view)
        {
           
        }
    }
}
