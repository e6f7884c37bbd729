/*
 * Binds one recycler row's views to a YardCheckVehicleViewModel through MvvmCross data binding.
 * The constructor defers setup with DelayBind, so SetBindings runs once the view holder has a data
 * context. SetBindings builds a single fluent binding set and passes it to a series of helpers.
 * Each helper looks up a group of views by resource id and adds its bindings to the set. Nothing
 * takes effect until Apply runs at the end.
 */
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Belvabex.Common.App.Core;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Vehicles;
using Belvabex.ToolboxTouch.Droid.App.Bindings;
using Belvabex.ToolboxTouch.Droid.App.Converters;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters.YardCheck
{
  /// <summary>
  /// View holder for a single vehicle row; the recycler supplies its item view and binding context,
  /// and the base class holds the bound view model.
  /// </summary>
  internal class YardCheckVehicleViewholder : MvxRecyclerViewHolder
  {
    public YardCheckVehicleViewholder(View itemView, IMvxAndroidBindingContext context)
      : base(itemView, context)
    {
      // Defers binding until a data context is set, so the expressions below resolve against a
      // vehicle view model rather than an empty context.
      this.DelayBind(() =>
      {
        SetBindings(itemView);
      });
    }

    /// <summary>
    /// Collects every row binding into one set so they are all applied in a single step.
    /// </summary>
    private void SetBindings(View view)
    {
      // Typing the set by view holder and view model lets the compiler check each target and
      // source lambda in the helpers.
      var bindingSet = this.CreateBindingSet<YardCheckVehicleViewholder, YardCheckVehicleViewModel>();

      BindTirematics(view, bindingSet);
      BindVehicleDetails(view, bindingSet);
      BindLastInspection(view, bindingSet);
      BindImmediateActions(view, bindingSet);
      BindWarnings(view, bindingSet);
      BindDelete(view, bindingSet);
      BindPerformanceTracking(view, bindingSet);
      BindCheckMark(view, bindingSet);

      // Must stay after every helper call, because each helper only adds descriptions to the set
      // and nothing is bound until this line.
      bindingSet.Apply();
    }

    private void BindTirematics(View view, MvxFluentBindingDescriptionSet<YardCheckVehicleViewholder, YardCheckVehicleViewModel> bindingSet)
    {
      var tirematicsIcon = view.FindViewById<TextView>(Resource.Id.YardCheckVehicleTirematicsLabel);
      // The tirematics indicator is a TextView showing TirematicsIconValue as its text, so it is
      // an icon drawn as text and shown only when IsTirematicsEquipped is true.
      bindingSet.Bind(tirematicsIcon)
        .For(iv => iv.BindVisible())
        .To(vm => vm.IsTirematicsEquipped);

      bindingSet.Bind(tirematicsIcon)
        .For(tv => tv.Text)
        .To(vm => vm.TirematicsIconValue);
    }

    private void BindVehicleDetails(View view, MvxFluentBindingDescriptionSet<YardCheckVehicleViewholder, YardCheckVehicleViewModel> bindingSet)
    {
      var vehicleImage = view.FindViewById<ImageView>(Resource.Id.YardCheckVehicleImage);
      // ImageSource drives two bindings: the converter sets visibility from the string, and the
      // next binding loads the image file from the same value.
      bindingSet.Bind(vehicleImage)
        .For(iv => iv.Visibility)
        .To(vm => vm.Vehicle.ImageSource)
        .WithConversion<StringToVisibilityConverter>(null);

      bindingSet.Bind(vehicleImage)
        .For(iv => iv.BindFileName())
        .To(vm => vm.Vehicle.ImageSource);

      var vehicleNumberLabel = view.FindViewById<TextView>(Resource.Id.YardCheckVehicleNumberLabel);
      bindingSet.Bind(vehicleNumberLabel)
        .For(iv => iv.Text)
        .To(vm => vm.Vehicle.Number);

      // The number label's visibility follows whether MainText is non-null, not the Number it
      // displays.
      bindingSet.Bind(vehicleNumberLabel)
        .For(tv => tv.BindVisible())
        .To(vm => vm.MainText)
        .WithConversion<IsNotNullConverter>(null);

      var policyLabel = view.FindViewById<TextView>(Resource.Id.YardCheckVehicleMaintenancePolicyLabel);
      bindingSet.Bind(policyLabel)
        .For(c => c.Text)
        .To(vm => vm.NeedsPolicyLabel);

      // BindHidden inverts the flag, so the policy label shows NeedsPolicyLabel only when
      // HasMaintenancePolicy is false.
      bindingSet.Bind(policyLabel)
        .For(c => c.BindHidden())
        .To(vm => vm.HasMaintenancePolicy);

      var vehicleModelLabel = view.FindViewById<TextView>(Resource.Id.YardCheckVehicleModelLabel);
      bindingSet.Bind(vehicleModelLabel)
        .For(tv => tv.Text)
        .To(vm => vm.Vehicle.VehicleTypeName);
    }

    private void BindLastInspection(View view, MvxFluentBindingDescriptionSet<YardCheckVehicleViewholder, YardCheckVehicleViewModel> bindingSet)
    {
      var lastInspectedLayout = view.FindViewById<LinearLayout>(Resource.Id.YardCheckLastInspectedLayout);
      // The reversed converter makes this layout the complement of the immediate-action and
      // warnings layouts. With HasStandards false, the last-inspection block shows; with
      // HasStandards true, the two count blocks show instead.
      bindingSet.Bind(lastInspectedLayout)
        .For(ll => ll.BindVisible())
        .To(vm => vm.HasStandards)
        .WithConversion<BooleanReverseValueConverter>(null);

      var lastInspectedLabel = view.FindViewById<TextView>(Resource.Id.YardCheckLastInspectedLabel);
      bindingSet.Bind(lastInspectedLabel)
        .For(tv => tv.Text)
        .To(vm => vm.LastInspectionDatePrompt);

      var lastInspectedValue = view.FindViewById<TextView>(Resource.Id.YardCheckLastInspectedValue);
      bindingSet.Bind(lastInspectedValue)
        .For(tv => tv.Text)
        .To(vm => vm.LastInspectionDateValue);
    }

    private void BindImmediateActions(View view, MvxFluentBindingDescriptionSet<YardCheckVehicleViewholder, YardCheckVehicleViewModel> bindingSet)
    {
      var immediateActionsLayout = view.FindViewById<LinearLayout>(Resource.Id.YardCheckImmediateActionLayout);
      bindingSet.Bind(immediateActionsLayout)
        .For(ll => ll.BindVisible())
        .To(vm => vm.HasStandards);

      var immediateActionLabel = view.FindViewById<TextView>(Resource.Id.YardCheckImmediateActionLabel);
      bindingSet.Bind(immediateActionLabel)
        .For(tv => tv.Text)
        .To(vm => vm.ImmediateActionLabelText);

      var immediateActionCount = view.FindViewById<TextView>(Resource.Id.YardCheckImmediateActionCount);
      bindingSet.Bind(immediateActionCount)
        .For(tv => tv.Text)
        .To(vm => vm.ImmediateActionCount);

      // The count's text colour comes from a hex string on the view model, converted to an Android
      // colour. The warnings count below uses the same pattern.
      bindingSet.Bind(immediateActionCount)
        .For(tv => tv.CurrentTextColor)
        .To(vm => vm.ImmediateActionCountColor)
        .WithConversion<HexToColorConverter>(null);
    }

    private void BindWarnings(View view, MvxFluentBindingDescriptionSet<YardCheckVehicleViewholder, YardCheckVehicleViewModel> bindingSet)
    {
      var warningsLayout = view.FindViewById<LinearLayout>(Resource.Id.YardCheckWarningsLayout);
      // Shares the HasStandards flag with the immediate-action layout, so the two count blocks
      // always appear or hide together.
      bindingSet.Bind(warningsLayout)
        .For(ll => ll.BindVisible())
        .To(vm => vm.HasStandards);

      var warningsLabel = view.FindViewById<TextView>(Resource.Id.YardCheckWarningsLabel);
      bindingSet.Bind(warningsLabel)
        .For(tv => tv.Text)
        .To(vm => vm.WarningCountLabelText);

      var warningsCount = view.FindViewById<TextView>(Resource.Id.YardCheckWarningsCount);
      bindingSet.Bind(warningsCount)
        .For(tv => tv.Text)
        .To(vm => vm.WarningCount);

      bindingSet.Bind(warningsCount)
        .For(tv => tv.CurrentTextColor)
        .To(vm => vm.WarningCountColor)
        .WithConversion<HexToColorConverter>(null);
    }

    private void BindDelete(View view, MvxFluentBindingDescriptionSet<YardCheckVehicleViewholder, YardCheckVehicleViewModel> bindingSet)
    {
      var deleteButton = view.FindViewById<ImageView>(Resource.Id.YardCheckVehicleDeleteButton);
      // The delete button is shown only when CanDelete is true, and tapping it runs
      // DeleteVehicleCommand on this row's view model.
      bindingSet.Bind(deleteButton)
        .For(iv => iv.BindVisible())
        .To(vm => vm.CanDelete);
      bindingSet.Bind(deleteButton)
        .For(iv => iv.BindClick())
        .To(vm => vm.DeleteVehicleCommand);
    }

    private void BindPerformanceTracking(View view, MvxFluentBindingDescriptionSet<YardCheckVehicleViewholder, YardCheckVehicleViewModel> bindingSet)
    {
      var trackingIcon = view.FindViewById<ImageView>(Resource.Id.YardCheckVehicleTrackingLabel);
      // The tracking icon is shown only for a vehicle flagged as actively performance-tracked.
      bindingSet.Bind(trackingIcon)
        .For(iv => iv.BindVisible())
        .To(vm => vm.IsActivePerformanceTrackingVehicle);
    }

    private void BindCheckMark(View view, MvxFluentBindingDescriptionSet<YardCheckVehicleViewholder, YardCheckVehicleViewModel> bindingSet)
    {
      var checkMark = view.FindViewById<ImageView>(Resource.Id.YardCheckVehicleCheckMarkImage);
      // The check mark is shown as soon as Inspection is non-null and hidden while it is null.
      bindingSet.Bind(checkMark)
        .For(tv => tv.BindVisible())
        .To(vm => vm.Inspection)
        .WithConversion<IsNotNullConverter>(null);
    }
  }
}
