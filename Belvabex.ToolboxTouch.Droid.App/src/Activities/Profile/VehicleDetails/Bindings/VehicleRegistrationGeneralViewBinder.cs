using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Belvabex.Common.App.Core.ViewModels;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using Object = System.Object;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.Profile.VehicleDetails.Bindings
{
    public partial class VehicleRegistrationGeneralViewBinder
    {
        /// <summary>
        /// These tags name validation error keys on the view model, so they must keep matching the
        /// property paths the view model reports errors under.
        /// </summary>
        private const string FleetVehicleTypeErrorTag = "Vehicle.FleetVehicleTypeId";
        private const string NumberErrorTag = "Number";
        private const string LocationErrorTag = "Vehicle.DepotId";

        private readonly VehicleRegistrationPageViewActivity activity;

        public VehicleRegistrationGeneralViewBinder(VehicleRegistrationPageViewActivity activity)
        {
            this.activity = activity;
        }

        public void Execute()
        {
            // Every Bind call below only queues a description on this set; nothing is connected
            // until Apply runs at the end, so every helper must be called before that point.
            var set = this.activity.CreateBindingSet<VehicleRegistrationPageViewActivity, BaseVehicleRegistrationPageViewModel>();

            // The toolbar title lives in the activity layout, so it is looked up on the activity
            // rather than on the page view.
            set.Bind(activity.FindViewById<TextView>(Resource.Id.tb_toolbar_textview))
                .For(tb => tb.Text)
                .To(vm => vm.Title)
            ;

            // Vehicle Id controls
            BindVehicleIdControls(set);

            // Location controls
            BindLocationControls(set);

            // Layout controls
            BindLayoutControls(set);

            // Type controls
            BindTypeControls(set);

            // Tire size field
            BindTireSizeField(set);

            // Track by hours
            BindTrackByHours(set);

            // TPMS Dropdown
            BindTPMS(set);

            // Add Vehicle Policy
            BindCreateVehiclePolicyButton(set);

            // Add Fleet Maintenance
            BindCreateFleetMaintenancePolicyButton(set);

            // Bind policy details to display number of policies
            BindPolicyDetails(set);

            // Bind axle details to display number of configured axles
            BindAxleDetails(set);

            // Show selected policy line items
            BindSelectPolicyLineItem(set);
            
            // Bind model name
            BindModelName(set);
            
            // Bind make
            BindMake(set);
            
            // Bind horse power
            BindHorsePower(set);
            
            // Bind header titles
            BindHeaderTitles(set);

            // Apply is called once, after all helpers have added their bindings, so the whole
            // screen starts binding in one step. Bindings added to the set after this call are
            // never applied.
            set.Apply();
        }
    }
}
