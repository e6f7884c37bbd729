/*
 * Shows read-only details for a probe as label and value pairs, all filled by data binding to
 * ProbeInformationViewModel. OnCreate inflates the layout, sets the toolbar and theme, and then
 * wires the bindings, so every view ID must exist in the inflated layout. Pressure and tread-depth
 * units appear in pairs, the probe's unit beside the user's, each passed through a value converter
 * for display. The toolbar's up arrow and the hardware back button both run the view model's
 * GoBackCommand.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using Android.Widget;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
    /// <summary>
    /// SingleTop reuses an instance already at the top of the stack instead of stacking a second
    /// copy.
    /// </summary>
    [Activity(Label = "", Theme = "@style/Light", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class ProbeInformationPageActivity : MvxActivity<ProbeInformationViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.probeinformationpageview);
            // Runs after SetContentView so the toolbar view can be found in the inflated layout.
            this.TrySetAppCompatToolBar().TrySetThemeByAppSettings();
            SetupBindings();
        }
        void SetupBindings()
        {
            // The bindings declared on this set take effect only when Apply is called at the end.
            var set = this.CreateBindingSet<ProbeInformationPageActivity, ProbeInformationViewModel>();
            // Probe Details
            set.Bind(FindViewById<TextView>(Resource.Id.TextViewHeader)).To(vm => vm.PageTitle);
            set.Bind(FindViewById<TextView>(Resource.Id.DeviceNumberLabel)).To(vm => vm.DeviceNumberLabelText);
            set.Bind(FindViewById<TextView>(Resource.Id.DeviceNumber)).To(vm => vm.DeviceNumber);
            set.Bind(FindViewById<TextView>(Resource.Id.ProbeModelTypeLabel)).To(vm => vm.ModelTypeLabelText);
            set.Bind(FindViewById<TextView>(Resource.Id.ProbeModelType)).To(vm => vm.ModelType);
            set.Bind(FindViewById<TextView>(Resource.Id.ProbeSoftwareVersionLabel)).To(vm => vm.SoftwareVersionLabelText);
            set.Bind(FindViewById<TextView>(Resource.Id.ProbeSoftwareVersion)).To(vm => vm.SoftwareVersion);
            set.Bind(FindViewById<TextView>(Resource.Id.ProbeConversionInfoLabel)).To(vm => vm.ProbeConversionInfoLabelText);
            set.Bind(FindViewById<TextView>(Resource.Id.ProbeUnitLabel)).To(vm => vm.ProbeUnitLabelText);
            set.Bind(FindViewById<TextView>(Resource.Id.ConvertedToLabel)).To(vm => vm.ConvertedToLabelText);
            // Unit values go through converters, so the view shows the converted text and not the
            // raw property value.
            set.Bind(FindViewById<TextView>(Resource.Id.ProbePressureUnit)).To(vm => vm.ProbePressureUnit).WithConversion(new PressureUnitValueConverter());
            set.Bind(FindViewById<TextView>(Resource.Id.UserPressureUnit)).To(vm => vm.UserPressureUnit).WithConversion(new PressureUnitValueConverter());
            set.Bind(FindViewById<TextView>(Resource.Id.ProbeTreadDepthUnit)).To(vm => vm.ProbeTreadDepthUnit).WithConversion(new TreadDepthUnitValueConverter());
            set.Bind(FindViewById<TextView>(Resource.Id.UserTreadDepthUnit)).To(vm => vm.UserTreadDepthUnit).WithConversion(new TreadDepthUnitValueConverter());
            set.Apply();
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.ViewModel.GoBackCommand.Execute();
            }
            // Returning true for every item marks each menu selection as handled, so the base
            // class never processes any of them.
            return true;
        }
        public override void OnBackPressed()
        {
            // Back is routed through the view model's command instead of the base behaviour, so
            // the view model decides how the page closes.
            this.ViewModel.GoBackCommand.Execute();
        }
    }
}
