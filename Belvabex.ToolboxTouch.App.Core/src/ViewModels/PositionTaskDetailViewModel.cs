/*
 * Each instance backs one mounting-position row and reads its displayed values through a
 * PositionTaskDetail that the owner replaces through the property setter. The constructor fixes
 * the position codes, the temperature unit label and the ids used for sensor assignment, then
 * starts with an empty detail. The sensor command builds selection arguments from the shared
 * TirematicsSensorGeneralViewModel, calls the owner's callback and navigates to the sensor picker.
 * A successful assignment updates the same detail object in place and raises each affected
 * property by hand.
 */
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.Command;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tirematics;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// One wheel position's sensor row: shows the latest pressure, temperature and contact time,
    /// and lets a sensor be assigned to the position.
    /// </summary>
    public class PositionTaskDetailViewModel : MvxNotifyPropertyChanged
    {
        private readonly IResourceLoader resourceLoader;
        private readonly IPressureFormatService pressureFormatService;
        private readonly IMvxNavigationService navigationService;
        private readonly TirematicsSensorGeneralViewModel tirematicsSensorGeneralViewModel;

        /// <summary>
        /// These three ids are used only when a picked sensor is handed to
        /// HandleTirematicsSensorSelection.
        /// </summary>
        private readonly int fleetId;
        private readonly int depotId;
        private readonly int vehicleId;
        private readonly Action onManageSensorAction;

        private PositionTaskDetail positionTaskDetail;

        public IMvxAsyncCommand GoToSensorSelectionCommand { get; private set; }

        public PositionTaskDetailViewModel(
            string mountingPositionTirematicsCode,
            string mountingPositionDesciption,
            string mountingPositionCode,
            IResourceLoader resourceLoader,
            IPressureFormatService pressureFormatService,
            IMvxNavigationService navigationService,
            byte? UOMTemperature,
            TirematicsSensorGeneralViewModel tirematicsSensorGeneralViewModel,
            int fleetId,
            int depotId,
            int vehicleId,
            Action onManageSensorAction)
        {
            MountingPositionTirematicsCode = mountingPositionTirematicsCode;
            DisplayMountPosition = mountingPositionDesciption;
            // Kept private because it is only passed on to HandleTirematicsSensorSelection.
            // DisplayMountPosition is the value shown in the selection titles.
            MountingPositionCode = mountingPositionCode;
            this.resourceLoader = resourceLoader;
            this.pressureFormatService = pressureFormatService;
            this.navigationService = navigationService;
            this.tirematicsSensorGeneralViewModel = tirematicsSensorGeneralViewModel;
            this.fleetId = fleetId;
            this.depotId = depotId;
            this.vehicleId = vehicleId;
            this.onManageSensorAction = onManageSensorAction;
            TemperatureUoMLabel = "°";
            // The unit suffix is added only for values defined in TemperatureUnit; otherwise the
            // label is the bare degree sign.
            if (UOMTemperature != null
                && Enum.IsDefined(typeof(TemperatureUnit), (int)UOMTemperature.Value))
            {
                // Enum.IsDefined checks the numeric value, so a byte with no matching
                // TemperatureUnit member skips this line and leaves just the degree sign.
                TemperatureUoMLabel += EnumHelper.GetAbbreviation((TemperatureUnit) UOMTemperature);
            }
            GoToSensorSelectionCommand = new TrackerTrackedMvxAsyncCommand(NavigateToSensorSelection);
            // An empty detail lets the read-through getters such as SensorId have an object to
            // read before the owner assigns real data. Assigning it through the property also
            // raises the dependent notifications.
            PositionTaskDetail = new PositionTaskDetail();
        }

        public PositionTaskDetail PositionTaskDetail
        {
            get => positionTaskDetail;
            set
            {
                // The displayed values are read through from PositionTaskDetail, so replacing it
                // must raise every dependent property as well.
                SetProperty(ref positionTaskDetail, value);
                this.RaisePropertyChanged(() => SensorId);
                this.RaisePropertyChanged(() => PressureValue);
                this.RaisePropertyChanged(() => TemperatureValue);
                this.RaisePropertyChanged(() => HasTemperature);
                this.RaisePropertyChanged(() => LastCommunicatedValue);
            }
        }

        public string DisplayMountPosition { get; private set; }

        public string MountingPositionTirematicsCode { get; private set; }

        private string MountingPositionCode { get; set; }

        /// <summary>
        /// This getter and the other read-through getters below dereference PositionTaskDetail, so
        /// it must be non-null whenever a binding reads them.
        /// </summary>
        public string SensorId => PositionTaskDetail.SensorId;

        public string ManageIcon => "\uf013";

        /// <summary>
        /// The unit is looked up from the user's pressure preference on every read rather than
        /// cached, so the label follows a changed preference the next time it is read.
        /// </summary>
        public string PressureLabel => resourceLoader.GetString(EnumHelper.GetResourceCode(pressureFormatService.GetPressureUnitByUserPreference()));

        public double? PressureValue => PositionTaskDetail.PressureValue;

        public string TemperatureLabel => resourceLoader.GetString("Temperature");

        public double? TemperatureValue => PositionTaskDetail.TemperatureValue;

        /// <summary>
        /// Derived from TemperatureValue, so it is raised wherever TemperatureValue is raised.
        /// </summary>
        public bool HasTemperature => TemperatureValue != null;

        public string TemperatureUoMLabel { get; private set; }

        public string LastCommunicatedLabel => resourceLoader.GetString("LastCommunicated");

        public DateTime? LastCommunicatedValue => PositionTaskDetail.LastCommunicatedAt;

        private async Task NavigateToSensorSelection()
        {
            // The sensors returned for an empty list become the choices shown in the picker.
            var allSensors = tirematicsSensorGeneralViewModel.GetSensorsForSearch(new List<SensorData>());
            // A blank or whitespace SensorId means nothing is preselected. Otherwise the current
            // sensor is wrapped as the initial selection. The title fills SetSensorForMP with the
            // position description.
            var args = BaseSelectionArgs.Create(allSensors,
                string.IsNullOrWhiteSpace(SensorId) ? null : new SelectableSensorData(SensorId),
                    string.Format(resourceLoader.GetString("SetSensorForMP"), DisplayMountPosition),
                    DisplayMountPosition,
                    resourceLoader.GetString("Searchormanuallyenter"));

            // Runs before navigation, whatever the user then picks or cancels.
            onManageSensorAction();

            var result = await navigationService.Navigate<TirematicsSensorSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);
            // A cancelled picker reports no selection, so the detail and its values stay as they
            // were.
            if (result.MadeSelection)
            {
                // The chosen item's display text is used as the new sensor id. The current
                // SensorId is passed alongside it as the sensor being replaced.
                string selectedSensorId = result.SelectedItem.DisplayText;
                // The detail is changed only when this call returns true. On false, the row keeps
                // showing the old sensor and its readings.
                var assigned = await tirematicsSensorGeneralViewModel.HandleTirematicsSensorSelection(selectedSensorId, SensorId, MountingPositionCode, vehicleId, fleetId, depotId);
                // After a new sensor is assigned, the old sensor's readings no longer apply. They
                // are cleared and each dependent property is raised, because changing
                // PositionTaskDetail's fields directly does not go through the setter above.
                if (assigned)
                {
                    PositionTaskDetail.SensorId = selectedSensorId;
                    await this.RaisePropertyChanged(() => SensorId);

                    PositionTaskDetail.Pressure = null;
                    await this.RaisePropertyChanged(() => PressureValue);

                    PositionTaskDetail.Temperature = null;
                    await this.RaisePropertyChanged(() => TemperatureValue);
                    await this.RaisePropertyChanged(() => HasTemperature);

                    PositionTaskDetail.LastCommunicatedAt = null;
                    await this.RaisePropertyChanged(() => LastCommunicatedValue);
                }
            }
        }
    }
}
