/*
 * Builds a vehicle layout control view model for one vehicle. The mounting position and axle lists
 * are given once to the constructor, so a single builder can serve many vehicles. Each build
 * creates a new control with fixed display settings and a fixed color scheme. It then filters both
 * lists by the vehicle's layout id, draws the layout, and recolors the buttons from the
 * inspections when there are any.
 */
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Models;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.App.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.VehicleLayouts
{
    public class VehicleLayoutViewModelBuilder
    {
        private IMasterService masterService;
        private IAccountService accountService;
        private IMvxMessenger messengerService;
        /// <summary>
        /// Holds positions for every layout; BuildVehicleLayoutViewModel keeps only those matching
        /// the vehicle's layout id.
        /// </summary>
        private List<VehicleLayoutMountingPosition> mountingPositions;
        private List<VehicleLayoutAxle> vehicleLayoutAxles;
        private byte? preferredMountingPositionDesc;

        public VehicleLayoutViewModelBuilder(
            IMasterService masterService,
            IAccountService accountService,
            IMvxMessenger messengerService,
            List<VehicleLayoutMountingPosition> mountingPositions,
            List<VehicleLayoutAxle> vehicleLayoutAxles,
            byte? preferredMountingPositionDesc)
        {
            this.masterService = masterService;
            this.accountService = accountService;
            this.messengerService = messengerService;
            this.mountingPositions = mountingPositions;
            this.vehicleLayoutAxles = vehicleLayoutAxles;
            this.preferredMountingPositionDesc = preferredMountingPositionDesc;
        }

        public IVehicleLayoutUserControlViewModel BuildVehicleLayoutViewModel(
            Vehicle vehicle,
            List<TrackedTireInspection> trackedTireInspections,
            TrackedTireInspectionColorManager colorManager)
        {

           // Fixed settings for every build: portrait orientation, default text size, axle numbers
           // and wheel text hidden, and CanPublishMvxMessage off.
           var viewModel = new VehicleLayoutUserControlViewModel(masterService, messengerService, accountService)
            {
                LayoutDisplayOrientation = Domain.Enums.VehicleLayoutDisplayOrientation.Portrait,
                TextSize = VehicleLayoutButtonTextSize.Default,
                ShowAxleNumber = false,
                ShowWheelText = false,
                CanPublishMvxMessage = false
           };

            // Every build gets this same fixed scheme; the warning and critical backgrounds apply
            // to positions that the color manager flags.
            viewModel.SetDefaults(
              new VehicleLayoutControlColorScheme
              {
                  DefaultTextColor = "#FFFFFF",
                  DefaultBorderColor = "#FFFFFF",
                  DefaultBackGroundColor = "#FFFFFF",
                  FocusedBackGroundColor = "#64A3D3",
                  FocusedBorderColor = "#64A3D3",
                  FocusedTextColor = "#FFFFFF",
                  ConditionTextColor = "#FFFFFF",
                  CompleteInspectionColor = "#00801A",
                  WarningConditionBackgroundColor = "#FF8B03",
                  CriticalConditionBackgroundColor = "#CF3135"
              });
            
            // Where is deferred, so the filter runs when the redraw enumerates it; a vehicle whose
            // layout id matches nothing draws no positions.
            IEnumerable<VehicleLayoutMountingPosition> mp = mountingPositions
                .Where(m => m.VehicleLayoutId == vehicle.VehicleLayoutId);

            IEnumerable<VehicleLayoutAxle> vla = vehicleLayoutAxles
                .Where(m => m.VehicleLayoutId == vehicle.VehicleLayoutId);

            // The layout is drawn before the buttons are recolored below.
            viewModel.RedrawLayoutAsync(mp, vla, preferredMountingPositionDesc, false);

            // With no inspections, the color manager is not called and the buttons keep the
            // scheme's defaults.
            if (trackedTireInspections.Count != 0)
            {
                // The two extra arguments are passed as null; the resulting pairs go straight to
                // the control.
                List<KeyValuePair<String, String>> colors = colorManager
                    .GetMountingPositionColors(trackedTireInspections, null, null);

                viewModel.UpdateButtonsBackground(colors);
            }

            return viewModel;
        }

    }
}
