/*
 * Maps pressure sensors to a vehicle's wheel mounting positions and shows a live or downloaded
 * pressure reading for each position. Initialize loads the vehicle, its layout, axle standards and
 * stored sensor-to-position mappings, builds one list entry per non-spare position, then downloads
 * the latest readings. Bluetooth messages fill BluetoothSensors and update pressure and RSSI on
 * the entry whose sensor ID matches, and every pressure change recolors both the layout and the
 * list against the axle standard and the vehicle's limits. Tapping a position opens a sensor
 * picker, and the choice is stored through TirematicsSensorGeneralViewModel. Inspect Vehicle saves
 * the readings as today's untracked inspection and navigates to that inspection page.
 */
using Belvabex.Common.App.Core.Messages;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.Models;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tirematics;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UsbDongle;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.Common.App.Core;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models;
using Module = Belvabex.ToolboxTouch.Domain.Enums.Module;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class TMSensorVehiclePositionMappingViewModel : BaseViewModel, IMvxViewModel<TMSensorVehiclePositionMappingNavigationArgs>
    {
        /// <summary>
        /// Color given to list entries that have no pressure value.
        /// GetMountingPositionsColorByPressure sets it directly on those entries.
        /// </summary>
        private const string DEFAULT_PRESSURE_COLOR = "#BFBFBF";
        /// <summary>
        /// These header values match the Id values (0 and 1) given to the two header rows that
        /// GetSelectableSensorList builds for the sensor picker.
        /// </summary>
        private const int sensorsOnVehicleHeaderID = 0;
        private const int sensorsOffVehicleHeaderID = 1;

        private readonly IVehicleService vehicleService;
        private readonly IAccountService accountService;
        private readonly IMasterService masterService;
        private readonly IFleetService fleetService;
        private readonly IPlatformService platformService;
        private readonly IMvxMessenger messenger;
        private readonly IAnalyticsService analyticsService;
        private readonly IMvxNavigationService navigationService;
        private readonly IUntrackedInspectionService untrackedInspectionService;
        private readonly IDialogManager dialogManager;
        private readonly ITirematicsService tirematicsService;
        /// <summary>
        /// Captured once in the constructor and used only to upper-case the second header in the
        /// sensor picker.
        /// </summary>
        private readonly CultureInfo deviceCultureInfo;
        private readonly ISelectableObjectFactory selectableObjectFactory;
        private readonly LdlDongleConnectionViewModel LdlDongleConnectionViewModel;
        private readonly SteDongleConnectionViewModel SteDongleConnectionViewModel;
        /// <summary>
        /// User culture and pressure unit are read once at construction. Every pressure conversion
        /// and formatting call in this class uses these cached values, so a later change to the
        /// user's settings is not picked up by an open page.
        /// </summary>
        private readonly CultureInfo _userCultureInfo;
        private readonly PressureUnit? _userPressureUnit;

        /// <summary>
        /// Code of the position whose picker was last opened. HandleSensorSearchCommand sets it,
        /// and AddSensor and GetSelectableSensorList read it afterwards, so it must be set before
        /// either runs.
        /// </summary>
        public string CurrentPositionCode;

        private Vehicle individualVehicle;
        /// <summary>
        /// These tokens are static, so all instances share them. Subscribing from a new instance
        /// first drops whatever token the field holds and then stores its own.
        /// </summary>
        protected static MvxSubscriptionToken bluetoothLEtoken;
        protected static MvxSubscriptionToken vehicleControlMessageToken;
        private UntrackedInspection untrackedInspection;
        private List<VehicleStandard> vehicleStandard;
        /// <summary>
        /// Country setting read in Initialize before the position list is built.
        /// GetMountingPositionIdByCode checks it to choose between the US description and the
        /// general one.
        /// </summary>
        private byte? preferredMountingPositionDesc;
        private int fleetId;
        /// <summary>
        /// Set by Prepare and overwritten in HandleSensorSearchCommand with the tapped entry's
        /// vehicle ID. Every entry is built with this same ID, so the value does not change in
        /// practice.
        /// </summary>
        private int individualVehicleId;
        /// <summary>
        /// ID of the sensor already on the tapped position, or null. It is used to preselect that
        /// sensor in the picker.
        /// </summary>
        private string sensorIdForSearchCommand;

        private bool _showVehicleLayout;
        private bool _isDownloadLastSensorReadingInProgress;

        public IMvxAsyncCommand<TirematicsSensorPositionOnVehicle> SensorSearchCommand { get; private set; }

        public IMvxAsyncCommand InspectVehicleCommand { get; private set; }

        public IMvxAsyncCommand DownloadLastSensorReadingCommand { get; private set; }

        public IMvxAsyncCommand MoreOptionsCommand { get; private set; }

        public event EventHandler onLoaded;

        public event EventHandler onSensorUpdated;

        public event EventHandler onViewWillClose;

        private List<TirematicsSensorPositionOnVehicle> _tirematicsSensorPositionOnVehicleList;

        private TirematicsSensorGeneralViewModel TirematicsSensorGeneralViewModel { get; set; }

        /// <summary>
        /// Codes of positions whose pressure changed through a Bluetooth reading on this page.
        /// PopulateLastSensorReadings leaves these entries alone, so a downloaded server value
        /// never overwrites a live reading.
        /// </summary>
        private HashSet<string> LocalInspections { get; set; }

        /// <summary>
        /// Every sensor heard over Bluetooth while the page is open, with one entry per sensor ID.
        /// SetSensorDataSource replaces an existing entry with the newest data.
        /// </summary>
        private List<SensorData> BluetoothSensors { get; set; }

        /// <summary>
        /// Stored mappings for this vehicle. The list is reloaded after each download and after
        /// each sensor change, so GetSensorId and GetPressureValue read current data.
        /// </summary>
        private List<TirematicsSensorPositionMapping> TirematicsSensorPositionMappingList { get; set; }

        private List<VehicleLayoutMountingPosition> VehicleLayoutMountingPositions { get; set; }

        public VehicleLayoutUserControlViewModel VehicleLayoutUserControlViewModel { get; private set; }

        public bool ShowVehicleLayout
        {
            get => _showVehicleLayout;
            set => SetProperty(ref _showVehicleLayout, value);
        }

        /// <summary>
        /// The count comes from the list itself. Adding items does not raise a change notification,
        /// so Initialize raises this property explicitly after filling the list.
        /// </summary>
        public string SensorListTitle => $"{ResourceLoader.GetString("VehicleInformation")} ({TirematicsSensorPositionOnVehicleList?.Count})";

        public bool IsDownloadLastSensorReadingInProgress
        {
            get => _isDownloadLastSensorReadingInProgress;
            // Setting the flag also sets IsLoading. While it is true, Bluetooth messages and
            // sensor searches are ignored, and the inspect and download commands return
            // immediately.
            set
            {
                SetProperty(ref _isDownloadLastSensorReadingInProgress, value);
                IsLoading = value;
            }
        }

        /// <summary>
        /// Initialize fills the list in place, and it keeps the same instance afterwards, so the
        /// setter never fires again. Code that mutates entries calls RaisePropertyChanged for this
        /// property by hand.
        /// </summary>
        public List<TirematicsSensorPositionOnVehicle> TirematicsSensorPositionOnVehicleList
        {
            get => _tirematicsSensorPositionOnVehicleList;
            private set => SetProperty(ref _tirematicsSensorPositionOnVehicleList, value);
        }

        public string VehicleLayoutLabel => ResourceLoader.GetString("VehicleLayout");

        public string InspectVehicle => ResourceLoader.GetString("InspectVehicle");

        public bool IsAllowLandscapeMode { get; private set; }

        public bool IsNavigateFromUntrackedInspection { get; private set; }

        public TMSensorVehiclePositionMappingViewModel(IResourceLoader resourceLoader,
                                            IVehicleService vehicleService,
                                            IAccountService accountService,
                                            IMasterService masterService,
                                            IFleetService fleetService,
                                            IMvxMessenger messenger,
                                            IUntrackedInspectionService untrackedInspectionService,
                                            IPlatformService platformService,
                                            IAnalyticsService analyticsService,
                                            IMvxNavigationService navigationService,
                                            IDialogManager dialogManager,
                                            ITirematicsService tirematicsService,
                                            ISelectableObjectFactory selectableObjectFactory)
        {
            ResourceLoader = resourceLoader;
            this.vehicleService = vehicleService;
            this.accountService = accountService;
            this.masterService = masterService;
            this.fleetService = fleetService;
            this.messenger = messenger;
            this.untrackedInspectionService = untrackedInspectionService;
            this.platformService = platformService;
            this.analyticsService = analyticsService;
            this.tirematicsService = tirematicsService;
            this.navigationService = navigationService;
            this.dialogManager = dialogManager;
            this.selectableObjectFactory = selectableObjectFactory;
            // Device culture, user culture and pressure unit are captured here, before any command
            // can run.
            this.deviceCultureInfo = platformService.GetDeviceCulture();
            this._userCultureInfo = this.accountService.CurrentUserCultureInfo;
            this._userPressureUnit = (PressureUnit?)this.accountService.CurrentUser.PressureUnit;
            // The helper view model must exist before Initialize, which calls
            // LoadInstockTirematicsSensors on it.
            InitializeTirematicsSensorGeneralViewModel();
            GoBackCommand = new MvxCommand(DoGoBack);
            InspectVehicleCommand = new MvxAsyncCommand(HandleInspectVehicleCommand);
            SensorSearchCommand = new MvxAsyncCommand<TirematicsSensorPositionOnVehicle>(HandleSensorSearchCommand);
            DownloadLastSensorReadingCommand = new MvxAsyncCommand(HandleDownloadLastSensorReadingCommand);
            MoreOptionsCommand = new MvxAsyncCommand(HandleMoreOptionsSelectedCommand);
            // Both dongle view models are built through the IoC container. ViewAppeared connects
            // and subscribes them, and ViewDisappeared releases them.
            LdlDongleConnectionViewModel = Mvx.IoCProvider.IoCConstruct<LdlDongleConnectionViewModel>();
            SteDongleConnectionViewModel = Mvx.IoCProvider.IoCConstruct<SteDongleConnectionViewModel>();
            VehicleLayoutUserControlViewModel = new VehicleLayoutUserControlViewModel(this.masterService, this.messenger, this.accountService);

            BluetoothSensors = new List<SensorData>();
            LocalInspections = new HashSet<string>();
            TirematicsSensorPositionOnVehicleList = new List<TirematicsSensorPositionOnVehicle>();

            // Both subscriptions start here in the constructor, so messages can arrive before
            // Initialize has built the list. Each handler looks entries up in the list and finds
            // nothing while it is still empty.
            SubscribeBluetoothLEMessageReceived();
            SubscribeVehicleControlMessage();
        }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so the vehicle ID and flags are set before
        /// any data is loaded.
        /// </summary>
        public void Prepare(TMSensorVehiclePositionMappingNavigationArgs parameter)
        {
            individualVehicleId = parameter.IndividualVehicleId;
            IsNavigateFromUntrackedInspection = parameter.NavigateFrom == Module.UntrackedInspectionModule;
            IsAllowLandscapeMode = parameter.IsAllowLandscapeMode;
        }

        /// <summary>
        /// The order of the loads matters. The preferred description setting, the layout positions
        /// and the mapping list must all exist before the loop, because GetMountingPositionIdByCode
        /// and GetSensorId read them for each entry. The vehicle is needed for its DepotId and
        /// VehicleLayoutId.
        /// </summary>
        public override async Task Initialize()
        {
            try
            {
                await base.Initialize();
                // A failure at any step is sent to analytics and skips the rest. The finally block
                // still clears loading and shows the layout, with whatever entries were added
                // before the failure.
                IsLoading = true;

                preferredMountingPositionDesc = await GetPreferredMountingPostionDescConfig();

                individualVehicle = await vehicleService.GetVehicleAsync(individualVehicleId);
                Title = individualVehicle?.Number;

                vehicleStandard = await vehicleService.GetVehicleStandardsByVehicleIdAsync(individualVehicleId);

                fleetId = (await fleetService.GetDepotAsync(individualVehicle.DepotId)).FleetId;

                TirematicsSensorPositionMappingList = await vehicleService.GetTirematicsSensorPositionMappingByVehicleIdAsync(individualVehicleId);

                VehicleLayoutMountingPositions = await masterService.GetVehicleLayoutMountingPositionsAsync(individualVehicle.VehicleLayoutId);

                await VehicleLayoutUserControlViewModel.RedrawLayoutAsync(individualVehicle.VehicleLayoutId, false);
                // An empty color list draws the layout with no per-position colors until the
                // readings are known.
                VehicleLayoutUserControlViewModel.UpdateButtonsBackground(new List<KeyValuePair<string, string>>());

                await TirematicsSensorGeneralViewModel.LoadInstockTirematicsSensors(fleetId);
                IEnumerable<VehicleLayoutMountingPosition> vehicleLayoutMountingPositions = VehicleLayoutMountingPositions;
                // Only an untracked inspection dated today for this vehicle is reused.
                // SaveUntrackedInspection extends it, and when none exists a new one is created
                // later.
                UntrackedInspection existingUntrackedInspection = (await untrackedInspectionService.GetUntrackedInspectionByVehicleIdAndInspectionDate(new List<int> { individualVehicleId }, DateTime.Today))?.FirstOrDefault();
                untrackedInspection = existingUntrackedInspection;
                string pressureUnit = Enum.GetName(typeof(PressureUnit), accountService.CurrentUser.PressureUnit);

                // Spare tires are skipped and positions are ordered by axle number, so the list
                // has one entry per road wheel. GetSensorId is awaited for each entry in turn.
                foreach (VehicleLayoutMountingPosition mpos in vehicleLayoutMountingPositions.Where(v => !v.IsSpareTire).OrderBy(v => v.AxleNumber).ToList())
                {
                    TirematicsSensorPositionOnVehicleList.Add(new TirematicsSensorPositionOnVehicle
                    {
                        IndividualVehicleId = individualVehicleId,
                        MountingPositionCode = mpos.MountingPositionCode,
                        Axle = mpos.AxleNumber.HasValue ? mpos.AxleNumber.ToString() : string.Empty,
                        DisplayMountingPosition = GetMountingPositionIdByCode(mpos.MountingPositionCode),
                        SensorId = await GetSensorId(mpos.MountingPositionCode),
                        PressureUnit = pressureUnit
                    });
                }

                await RaisePropertyChanged(() => SensorListTitle);
                await RaisePropertyChanged(() => TirematicsSensorPositionOnVehicleList);
                // Colors are applied only after the list is complete, because the color code is
                // written onto the entries by mounting position code.
                UpdateVehicleLayoutAndListCircleColors();

                onLoaded?.Invoke(null, null);

                // The last readings are downloaded at the end of loading. This toggles
                // IsDownloadLastSensorReadingInProgress, which in turn sets IsLoading back to
                // false before the finally block runs.
                await DownloadLastSensorReadingCommand.ExecuteAsync();
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
                ShowVehicleLayout = true;
            }
        }

        /// <summary>
        /// This method is async void, so the view lifecycle does not wait for the STE dongle
        /// connection to finish. The STE events are subscribed only after the connection attempt
        /// has completed.
        /// </summary>
        public override async void ViewAppeared()
        {
            base.ViewAppeared();
            LdlDongleConnectionViewModel.SubscribeToAllLdlServiceEvents();
            ScanSigfoxSensors();
            await SteDongleConnectionViewModel.ConnectToSteDongleAsync();
            SteDongleConnectionViewModel.SubscribeToAllSteServiceEvents();
        }

        /// <summary>
        /// Reverses ViewAppeared: LDL events and periodic scanning stop, and the STE dongle
        /// disconnects and is unsubscribed.
        /// </summary>
        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            LdlDongleConnectionViewModel.UnsubscribeToAllLdlServiceEvents();
            LdlDongleConnectionViewModel.StopPeriodicallyScanSigFoxSensors();
            SteDongleConnectionViewModel.DisconnectFromSteDongle();
            SteDongleConnectionViewModel.UnsubscribeToAllSteServiceEvents();
        }

        /// <summary>
        /// Message subscriptions end here, not in ViewDisappeared, so readings and layout taps are
        /// still handled while another page covers this one.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            UnsubscribeBluetoothLEMessageReceived();
            UnsubscribeVehicleControlMessage();
            base.ViewDestroy(viewFinishing);
        }

        private async void ScanSigfoxSensors()
        {
            // ContinueWith without options runs whether the connection task succeeded or faulted,
            // so periodic scanning starts in both cases.
            await LdlDongleConnectionViewModel.ConnectToLdlDongleAsync()
                .ContinueWith(task =>
                {
                    LdlDongleConnectionViewModel.StartPeriodicallyScanSigFoxSensors();
                });
        }

        /// <summary>
        /// Subscribe to event when pressure and rssi value was read via bluetooth connection.
        /// </summary>
        private void SubscribeBluetoothLEMessageReceived()
        {
            // Any existing shared token is removed first, so the null check that follows always
            // succeeds and exactly one subscription is left.
            UnsubscribeBluetoothLEMessageReceived();

            if (bluetoothLEtoken == null)
            {
                bluetoothLEtoken = messenger.Subscribe<BluetoothLEMessageReceived>(BluetoothLEMessageReceivedHandler);
            }
        }

        private void UnsubscribeBluetoothLEMessageReceived()
        {
            if (bluetoothLEtoken != null)
            {
                messenger.Unsubscribe<BluetoothLEMessageReceived>(bluetoothLEtoken);
                bluetoothLEtoken = null;
            }
        }

        /// <summary>
        /// Subscribe to event when inflation button is clicked in vehicle layout.
        /// </summary>
        private void SubscribeVehicleControlMessage()
        {
            // Removes any previous shared token before subscribing, the same way as for Bluetooth
            // messages.
            UnsubscribeVehicleControlMessage();

            if (vehicleControlMessageToken == null)
            {
                vehicleControlMessageToken = messenger.Subscribe<VehicleControlMessage>(MountingPositionSelectedAsync);
            }
        }

        private void UnsubscribeVehicleControlMessage()
        {
            if (vehicleControlMessageToken != null)
            {
                messenger.Unsubscribe<VehicleControlMessage>(vehicleControlMessageToken);
                vehicleControlMessageToken = null;
            }
        }

        private void InitializeTirematicsSensorGeneralViewModel()
        {
            TirematicsSensorGeneralViewModel = new TirematicsSensorGeneralViewModel(
                    tirematicsService,
                    vehicleService,
                    accountService,
                    dialogManager,
                    ResourceLoader,
                    selectableObjectFactory);
        }

        /// <summary>
        /// Handles a tap on a position in the layout by running the same sensor search that a list
        /// row uses.
        /// </summary>
        private void MountingPositionSelectedAsync(VehicleControlMessage vehicleControlMessage)
        {
            // Returns null when the tapped code is not in the list, for example a spare tyre. No
            // picker opens for such a position.
            TirematicsSensorPositionOnVehicle selectedMountingPosition = TirematicsSensorPositionOnVehicleList.FirstOrDefault(a => a.MountingPositionCode == vehicleControlMessage.MountingPositionCode);
            if (selectedMountingPosition != null)
            {
                // Execute starts the async command without awaiting it, so the picker opens after
                // this handler has returned.
                SensorSearchCommand.Execute(selectedMountingPosition);
            }
        }

        private async void DoGoBack()
        {
            await CloseView();
        }

        /// <summary>
        /// Unsubscribes before closing so that no message reaches a page that is closing.
        /// onViewWillClose is raised only after the navigation close has completed.
        /// </summary>
        private async Task CloseView()
        {
            UnsubscribeBluetoothLEMessageReceived();
            UnsubscribeVehicleControlMessage();
            await navigationService.Close(this);
            onViewWillClose?.Invoke(this, EventArgs.Empty);
        }

        private void BluetoothLEMessageReceivedHandler(BluetoothLEMessageReceived obj)
        {
            if (IsDownloadLastSensorReadingInProgress) // Will caused stucking when download the sensor reading
            {
                return;
            }

            // SetSensorDataSource is async void and returns at its first await.
            // HandlePressureAndRssiValues therefore runs without waiting for the BluetoothSensors
            // update.
            SetSensorDataSource(obj.sensorData);
            HandlePressureAndRssiValues(obj.sensorData);
        }

        /// <summary>
        /// Resetting to the default background first means a position that has lost its reading
        /// does not keep its old color before the new colors are applied.
        /// </summary>
        private void UpdateVehicleLayoutAndListCircleColors()
        {
            List<KeyValuePair<string, string>> mountingPositionsColor = GetMountingPositionsColorByPressure();
            VehicleLayoutUserControlViewModel.ResetToDefaultBackgroundColors();
            VehicleLayoutUserControlViewModel.UpdateButtonsBackground(mountingPositionsColor);

            UpdateMountingPositionsColorCodeInList(mountingPositionsColor);
        }

        /// <summary>
        /// Writes each computed color onto the list entry that has the same mounting position code.
        /// </summary>
        private void UpdateMountingPositionsColorCodeInList(List<KeyValuePair<string, string>> mPColors)
        {
            foreach (KeyValuePair<string, string> mPcolor in mPColors)
            {
                TirematicsSensorPositionOnVehicleList.FirstOrDefault(t => t.MountingPositionCode == mPcolor.Key).MountingPositionColorCode = mPcolor.Value;
            }
        }

        /// <summary>
        /// Returns a color for each entry that has a pressure value, paired with its position code,
        /// and sets the default color on the entries that have none. An empty list comes back when
        /// the vehicle or its standards are not loaded yet.
        /// </summary>
        private List<KeyValuePair<string, string>> GetMountingPositionsColorByPressure()
        {
            var listMpbgColor = new List<KeyValuePair<string, string>>();
            if (individualVehicle == null || vehicleStandard == null)
            {
                return listMpbgColor;
            }

            List<TirematicsSensorPositionOnVehicle> tirematicsSensorPositionOnVehicleList = TirematicsSensorPositionOnVehicleList.Where(t => t.Pressure.HasValue).ToList();
            foreach (TirematicsSensorPositionOnVehicle tirematicsSensorPosition in tirematicsSensorPositionOnVehicleList)
            {
                // The axle is matched by text, so an entry with an empty axle matches only a
                // standard with an empty axle code.
                VehicleStandard axleStandard = vehicleStandard.FirstOrDefault(x => x.AxleCode == tirematicsSensorPosition.Axle.ToString());
                decimal? minCriticalValue = null, maxCriticalValue = null, minWarningValue = null, maxWarningValue = null;
                var backgroundColor = "#00801A";

                // Example with a standard of 8.0, a critical limit of 20 and a warning limit of
                // 10: critical applies at or below 6.4 and at or above 9.6, and warning applies at
                // or below 7.2 and at or above 8.8. A reading of 7.0 is orange and 8.5 stays
                // green.
                if (axleStandard != null)
                {
                    if (axleStandard.Pressure.HasValue)
                    {
                        // A band is set only when the vehicle has that limit. Without it, its
                        // bounds stay null and the band flags nothing.
                        if (individualVehicle.CriticalLimit.HasValue)
                        {
                            maxCriticalValue = CalculateAbovePressureStandard(axleStandard.Pressure.Value, individualVehicle.CriticalLimit.Value);
                            minCriticalValue = CalculateBelowPressureStandard(axleStandard.Pressure.Value, individualVehicle.CriticalLimit.Value);
                        }
                        if (individualVehicle.WarningLimit.HasValue)
                        {
                            maxWarningValue = CalculateAbovePressureStandard(axleStandard.Pressure.Value, individualVehicle.WarningLimit.Value);
                            minWarningValue = CalculateBelowPressureStandard(axleStandard.Pressure.Value, individualVehicle.WarningLimit.Value);
                        }
                    }
                }

                decimal pressureValue = Convert.ToDecimal(tirematicsSensorPosition.Pressure);

                // The critical band is tested first, so a pressure outside both bands is drawn
                // red, not orange. The bounds are inclusive: a reading exactly equal to a limit is
                // flagged. When the axle has no standard or no standard pressure, or the vehicle
                // has no limits, every bound stays null and the wheel keeps the green default.
                if ((minCriticalValue.HasValue && pressureValue <= minCriticalValue) || (maxCriticalValue.HasValue && pressureValue >= maxCriticalValue))
                {
                    backgroundColor = "#CF3135";
                }
                else if ((minWarningValue.HasValue && pressureValue <= minWarningValue) || (maxWarningValue.HasValue && pressureValue >= maxWarningValue))
                {
                    backgroundColor = "#FF8B03";
                }

                listMpbgColor.Add(new KeyValuePair<string, string>(tirematicsSensorPosition.MountingPositionCode, backgroundColor));
            }

            // Except keeps the entries that were not selected for having a pressure value, so each
            // remaining entry gets the default color.
            IEnumerable<TirematicsSensorPositionOnVehicle> mountingPositioncodeWithNoPressureValue = TirematicsSensorPositionOnVehicleList.Except(tirematicsSensorPositionOnVehicleList);
            foreach (TirematicsSensorPositionOnVehicle mountingPosition in mountingPositioncodeWithNoPressureValue)
            {
                mountingPosition.MountingPositionColorCode = DEFAULT_PRESSURE_COLOR;
            }

            return listMpbgColor;
        }

        /// <summary>
        /// The percentage is cast to decimal before dividing, so 10 becomes 0.10 instead of integer
        /// zero. For example, 8.0 with 10 gives 8.0 × 1.10 = 8.8.
        /// </summary>
        private decimal CalculateAbovePressureStandard(double pressure, byte percentage)
        {
            return Convert.ToDecimal(pressure) * ((decimal)percentage / 100 + 1);
        }

        /// <summary>
        /// Mirror of the upper bound. For example, 8.0 with 10 gives 8.0 × 0.90 = 7.2.
        /// </summary>
        private decimal CalculateBelowPressureStandard(double pressure, byte percentage)
        {
            return Convert.ToDecimal(pressure) * (1 - (decimal)percentage / 100);
        }

        /// <summary>
        /// Update the pressure and signal information of tirematics sensor using rssi and pressure values.
        /// </summary>
        /// <param name="sensorData">signal values.</param>
        public void HandlePressureAndRssiValues(SensorData sensorData)
        {
            // The sensor ID is compared without regard to case. Entries with no sensor ID never
            // match, so a reading from an unmapped sensor changes nothing here.
            TirematicsSensorPositionOnVehicle tirematicsSensorPositionOnVehicle = TirematicsSensorPositionOnVehicleList?.FirstOrDefault(t => t.SensorId?.Equals(sensorData.SensorId, StringComparison.InvariantCultureIgnoreCase) == true);

            if (tirematicsSensorPositionOnVehicle == null)
            {
                return;
            }

            UpdateRssiValue(sensorData, tirematicsSensorPositionOnVehicle);
            // Sound, vibration, recoloring and the local-inspection record follow only a real
            // pressure change. A change in RSSI alone updates only the signal value.
            if (UpdatePressureValue(sensorData, tirematicsSensorPositionOnVehicle))
            {
                // Both calls are started on the thread pool without being awaited, so feedback
                // does not delay the message handler.
                Task.Run(async () => await platformService.PlaySound("pressure.wav", 1));
                Task.Run(() => platformService.Vibrate());

                UpdateVehicleLayoutAndListCircleColors();
                // Recording the position here keeps later downloads in PopulateLastSensorReadings
                // from overwriting this live value.
                LocalInspections.Add(tirematicsSensorPositionOnVehicle.MountingPositionCode);
            }
        }

        private bool UpdatePressureValue(SensorData sensorData, TirematicsSensorPositionOnVehicle tirematicsSensorPositionOnVehicle)
        {
            bool isUpdated = false;
            // The raw value is a string in bar, parsed with the thread's current culture. A value
            // that fails to parse leaves the entry unchanged and returns false.
            if (double.TryParse(sensorData.Pressure, out double pressure) && tirematicsSensorPositionOnVehicle != null)
            {
                double? convertedPressure = PressureUnitConverter.ConvertFromBar(pressure, _userPressureUnit);
                string strPressure = PressureUnitConverter.FormatPressureValueToString(convertedPressure, _userPressureUnit, _userCultureInfo);
                // The change is detected on the formatted text, so a difference smaller than the
                // displayed precision does not count as an update.
                if (strPressure != tirematicsSensorPositionOnVehicle.StrPressure)
                {
                    tirematicsSensorPositionOnVehicle.Pressure = convertedPressure.GetValueOrDefault();
                    tirematicsSensorPositionOnVehicle.StrPressure = strPressure;
                    tirematicsSensorPositionOnVehicle.LastInspectionDateTime = DateTime.UtcNow.AddSeconds(-5); //Bypass TPMS value, initial will be longer time before new value updated
                    isUpdated = true;
                }
            }

            return isUpdated;
        }

        private void UpdateRssiValue(SensorData sensorData, TirematicsSensorPositionOnVehicle tirematicsSensorPositionOnVehicle)
        {
            // A reading with no RSSI keeps the previous signal value.
            if (sensorData?.RSSI != null && tirematicsSensorPositionOnVehicle != null)
            {
                if (tirematicsSensorPositionOnVehicle.Rssi != sensorData.RSSI)
                {
                    tirematicsSensorPositionOnVehicle.Rssi = sensorData.RSSI;
                }
            }
        }

        /// <summary>
        /// Gets the preferred config of current logon country.
        /// </summary>
        private async Task<byte?> GetPreferredMountingPostionDescConfig()
        {
            // Null when the user has no country, and then the general description is used.
            Country userLocalizedCountry = await accountService.GetUserCountryAsync();

            return userLocalizedCountry?.PreferredMountingPositionDesc;
        }

        /// <summary>
        /// Gets the Sensor Id with reference to mounting position
        /// to assign in list.
        /// </summary>
        /// <param name="mountingPosCode">Mounting position code.</param>
        private async Task<string> GetSensorId(string mountingPosCode)
        {
            // The first mapping for the code wins. When it has no sensor ID, GetValueOrDefault
            // passes 0 to the lookup.
            TirematicsSensorPositionMapping tirematicsSensorPostionMapping = TirematicsSensorPositionMappingList.FirstOrDefault(a => a.MountingPositionCode == mountingPosCode);
            if (tirematicsSensorPostionMapping != null)
            {
                TirematicsSensor tirematicsSensor = await tirematicsService.GetTirematicsSensor(tirematicsSensorPostionMapping.TirematicsSensorId.GetValueOrDefault());
                return tirematicsSensor?.SensorId;
            }

            return null;
        }

        /// <summary>
        /// Gets the Pressure value with reference to mounting position.
        /// </summary>
        /// <param name="mountingPosCode">Mounting position code.</param>
        private double? GetPressureValue(string mountingPosCode)
        {
            // Unlike GetSensorId, this match also requires the mapping's vehicle ID to equal the
            // current vehicle.
            TirematicsSensorPositionMapping tirematicsSensor = TirematicsSensorPositionMappingList
                .FirstOrDefault(a => a.IndividualVehicleId == individualVehicleId && a.MountingPositionCode == mountingPosCode);

            return tirematicsSensor?.Pressure;
        }

        /// <summary>
        /// Handles the localized mounting position description.
        /// </summary>
        /// <returns>Returns Mounting position description.</returns>
        private string GetMountingPositionIdByCode(string mountingPositionCode)
        {
            if (preferredMountingPositionDesc.HasValue)
            {
                switch ((int?)preferredMountingPositionDesc)
                {
                    case (int)PreferredMountingPosDesc.UsDescription: // 2
                        return VehicleLayoutMountingPositions?.FirstOrDefault(x => x.MountingPositionCode == mountingPositionCode)?.USDescription;
                }
            }

            return VehicleLayoutMountingPositions?.FirstOrDefault(x => x.MountingPositionCode == mountingPositionCode)?.Description;
        }

        private async Task HandleSensorSearchCommand(TirematicsSensorPositionOnVehicle tirematicsSensorPositionOnVehicle)
        {
            // The target position is stored before the in-progress check, so these fields change
            // even when the search is then skipped.
            individualVehicleId = tirematicsSensorPositionOnVehicle.IndividualVehicleId;
            CurrentPositionCode = tirematicsSensorPositionOnVehicle.MountingPositionCode;
            sensorIdForSearchCommand = tirematicsSensorPositionOnVehicle.SensorId;

            if (IsDownloadLastSensorReadingInProgress)
            {
                return;
            }

            // On Android, periodic SigFox scanning stops before the picker opens.
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
            {
                LdlDongleConnectionViewModel.StopPeriodicallyScanSigFoxSensors();
            }

            IEnumerable<ISelectable> sensors = await GetSelectableSensorList();

            // The preselection is built from the ID alone, so the picker is expected to match it
            // against its items by sensor ID.
            ISelectable preselectedSensor = string.IsNullOrWhiteSpace(sensorIdForSearchCommand)
                ? null
                : selectableObjectFactory.Build(new SensorData { SensorId = sensorIdForSearchCommand });

            var mountingPositionId = GetMountingPositionIdByCode(CurrentPositionCode);
            var args = BaseSelectionArgs.Create(
                availableItems: sensors,
                currentSelection: preselectedSensor,
                subtitle: string.Format(ResourceLoader.GetString("SetSensorForMP"), mountingPositionId),
                title: mountingPositionId,
                searchPlaceholder: ResourceLoader.GetString("Searchormanuallyenter"),
                isAllowLandscapeMode: IsAllowLandscapeMode);

            BaseSelectionResult result = await navigationService
                .Navigate<TirematicsSensorSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);
            // The selected item's display text is passed to AddSensor as the sensor ID, so each
            // selectable sensor must show its ID as its display text.
            if (result.MadeSelection)
            {
                await AddSensor(((IHasDisplayText)result.SelectedItem).DisplayText);
            }
        }

        /// <summary>
        /// Builds the picker items in this order: a header naming the vehicle, the sensors mapped
        /// to other positions on this vehicle, a second header, the Bluetooth sensors heard that
        /// are not on those positions, and then all remaining fleet sensors.
        /// </summary>
        private async Task<IEnumerable<ISelectable>> GetSelectableSensorList()
        {
            List<VehicleMappedTirematicsSensorModel> sensors =
                await TirematicsSensorGeneralViewModel.GetSensors(fleetId);
            sensors = sensors.OrderBy(s => s.VehicleNumber).ThenBy(s => s.MountingPositionCode).ToList();

            Country userLocalizedCountry = await accountService.GetUserCountryAsync();

            // Filtering is by vehicle number. The sensor on the position being edited is left out
            // of this group, so it appears among the other fleet sensors.
            var sensorsOnVehicle = sensors.Where(s => s.VehicleNumber == individualVehicle.Number && s.MountingPositionCode != CurrentPositionCode);

            // Bluetooth sensors on other positions of this vehicle are left out by an exact,
            // case-sensitive ID match. The rest are sorted with the strongest signal first and
            // then by ID.
            IEnumerable<SelectableSensorData> selectableBluetoothSensorsData = BluetoothSensors
                .Where(bs => !sensorsOnVehicle.Any(sov => sov.SensorId == bs.SensorId))
                .OrderByDescending(s => s.RSSI)
                .ThenBy(s => s.SensorId)
                .Select(s => new SelectableSensorData(s));

            // Except removes the same entries that were put into the on-vehicle group, so no
            // sensor appears in both groups.
            sensors = sensors.Except(sensorsOnVehicle).ToList();
            IEnumerable<SelectableSensorData> selectableTirematicsSensors = sensors.Select(s => new SelectableSensorData(s, userLocalizedCountry?.PreferredMountingPositionDesc));
            IEnumerable<SelectableSensorData> selectableSensorOnVehicle = sensorsOnVehicle.Select(s => new SelectableSensorData(s, userLocalizedCountry?.PreferredMountingPositionDesc));

            string titleSensorOnVehicle = $"{ResourceLoader.GetString("SensorsOnVehicle")} {individualVehicle.Number}";

            var allSelectables = new List<ISelectable>
                {
                    new Selectable
                    {
                        Id = 0,
                        DisplayText = titleSensorOnVehicle,
                    }
                };

            allSelectables.AddRange(selectableSensorOnVehicle);
            allSelectables.Add(new Selectable { Id = 1, DisplayText = ResourceLoader.GetString("Sensor(s)").ToUpper(deviceCultureInfo) });
            allSelectables.AddRange(selectableBluetoothSensorsData);
            allSelectables.AddRange(selectableTirematicsSensors);

            return allSelectables;
        }

        /// <summary>
        /// Called for every Bluetooth reading. When the server maps the sensor to a position, the
        /// position description and vehicle number are written onto the reading before it is
        /// stored.
        /// </summary>
        public async void SetSensorDataSource(SensorData value)
        {
            var result = await TirematicsSensorGeneralViewModel.GetSensorMappedVehiclePositionInfo(value.SensorId);

            if (!string.IsNullOrEmpty(result.mountingPositionId))
            {
                value.MountingPosition = $"MP {GetMountingPositionIdByCode(result.mountingPositionId)}";
                value.VehicleNumber = result.vehicleNumber;
            }

            SensorData isSensorExisting = BluetoothSensors.FirstOrDefault(a => a.SensorId == value.SensorId);
            // A new sensor with a non-empty ID is added and published to the messenger as a
            // selectable item. A known sensor is replaced in place by the newer reading, and a
            // reading with an empty ID that is not yet known is dropped.
            if (isSensorExisting == null && !string.IsNullOrEmpty(value.SensorId))
            {
                BluetoothSensors.Add(value);
                ISelectable selectableSensor = TirematicsSensorGeneralViewModel.GetSensorForSearch(value);
                messenger.Publish(new TirematicsSensorMessage<ISelectable>(selectableSensor));
            }
            else if (isSensorExisting != null)
            {
                BluetoothSensors[BluetoothSensors.IndexOf(isSensorExisting)] = value;
            }
        }

        /// <summary>
        /// Runs after a picker selection. An empty sensor ID unassigns the position. The local list
        /// changes only when HandleTirematicsSensorSelection returns true.
        /// </summary>
        private async Task AddSensor(string sensorId)
        {
            TirematicsSensorPositionOnVehicle currentMountingPosition = TirematicsSensorPositionOnVehicleList
                .FirstOrDefault(a => a.IndividualVehicleId == individualVehicleId && a.MountingPositionCode == CurrentPositionCode);

            if (await TirematicsSensorGeneralViewModel.HandleTirematicsSensorSelection(sensorId, currentMountingPosition.SensorId, CurrentPositionCode, individualVehicleId, fleetId, individualVehicle.DepotId.Value))
            {
                // The same sensor is cleared from any other position first, so no two entries
                // share a sensor ID.
                ResetIfSelectedSensorIdAssignedToAnotherMountingPosition(sensorId);
                // The position's old sensor ID is read here, before the next line overwrites it,
                // so that Bluetooth entry loses its vehicle information while the new sensor gains
                // it.
                UpdateVehicleInfoForSensorData(sensorId, currentMountingPosition.SensorId, CurrentPositionCode);
                currentMountingPosition.SensorId = string.IsNullOrEmpty(sensorId) ? null : sensorId;
                currentMountingPosition.ResetSensorProperties();
                UpdateVehicleLayoutAndListCircleColors();

                // Reloading the mappings keeps later calls to GetSensorId and GetPressureValue in
                // line with the assignment that was just saved.
                TirematicsSensorPositionMappingList = await vehicleService.GetTirematicsSensorPositionMappingByVehicleIdAsync(individualVehicleId);
                onSensorUpdated?.Invoke(null, null);
            }
        }

        /// <summary>
        /// The match ignores case. When the sensor is found on another position, that entry's ID is
        /// set to null and ResetSensorProperties is called on it.
        /// </summary>
        private void ResetIfSelectedSensorIdAssignedToAnotherMountingPosition(string selectedSensorId)
        {
            if (!string.IsNullOrEmpty(selectedSensorId))
            {
                TirematicsSensorPositionOnVehicle duplicatedSensorId =
                    TirematicsSensorPositionOnVehicleList.FirstOrDefault(a => a.SensorId?.Equals(selectedSensorId, StringComparison.InvariantCultureIgnoreCase) == true);

                if (duplicatedSensorId != null)
                {
                    duplicatedSensorId.SensorId = null;
                    duplicatedSensorId.ResetSensorProperties();
                }
            }
        }

        /// <summary>
        /// Keeps the Bluetooth list labels in sync with an assignment: the old sensor's vehicle,
        /// position and secondary text are cleared, and the new sensor gets this vehicle's number
        /// and position description.
        /// </summary>
        private void UpdateVehicleInfoForSensorData(string selectedSensorId, string selectedPositionSensorId, string selectedMountingPositionCode)
        {
            if (!string.IsNullOrWhiteSpace(selectedPositionSensorId))
            {
                SensorData oldSensorData = BluetoothSensors.FirstOrDefault(s => s.SensorId?.Equals(selectedPositionSensorId, StringComparison.InvariantCultureIgnoreCase) == true);

                if (oldSensorData != null)
                {
                    oldSensorData.VehicleNumber = string.Empty;
                    oldSensorData.MountingPosition = string.Empty;
                    oldSensorData.SecondaryValue = string.Empty;
                }
            }

            if (!string.IsNullOrWhiteSpace(selectedSensorId))
            {
                SensorData newSensorData = BluetoothSensors.FirstOrDefault(s => s.SensorId?.Equals(selectedSensorId, StringComparison.InvariantCultureIgnoreCase) == true);

                if (newSensorData != null)
                {
                    newSensorData.VehicleNumber = individualVehicle.Number;
                    newSensorData.MountingPosition = $"MP {GetMountingPositionIdByCode(selectedMountingPositionCode)}";
                    newSensorData.SecondaryValue = string.Empty;
                }
            }
        }

        /// <summary>
        /// Save to untracked inspection record.
        /// </summary>
        private async Task<int?> SaveUntrackedInspection()
        {
            // No inspection is saved when no entry has a pressure value, and the caller then opens
            // a new inspection for the vehicle.
            if (!TirematicsSensorPositionOnVehicleList.Any(t => t.Pressure.HasValue))
            {
                return null;
            }

            if (untrackedInspection == null)
            {
                // The new inspection is assigned to the field before its details are built,
                // because PopulateUntrackedInspectionDetails reads untrackedInspection.Id for each
                // new detail.
                untrackedInspection = new UntrackedInspection(await untrackedInspectionService.GetNextNewInspectionIdAsync())
                {
                    InspectionDateTime = DateTime.Today,
                    IndividualVehicleId = individualVehicleId,
                    CreatedBy = accountService.CurrentUser.UserName,
                    CreatedDateTime = DateTime.Now,
                    LastUpdatedBy = accountService.CurrentUser.UserName,
                };

                untrackedInspection.LastUpdatedDateTime = untrackedInspection.CreatedDateTime;
                untrackedInspection.Details = PopulateUntrackedInspectionDetails(new List<UntrackedInspectionDetail>());
            }
            else
            {
                // For an existing inspection, its stored details are reloaded and merged with the
                // current readings, so positions without a reading keep their earlier detail.
                List<UntrackedInspectionDetail> oldUntrackedInspectionDetails = await untrackedInspectionService.GetUntrackedInspectionDetails(untrackedInspection.Id);
                untrackedInspection.Details = PopulateUntrackedInspectionDetails(oldUntrackedInspectionDetails);
                untrackedInspection.LastUpdatedBy = accountService.CurrentUser.UserName;
                untrackedInspection.LastUpdatedDateTime = untrackedInspection.CreatedDateTime;
            }

            await untrackedInspectionService.SaveInspectionAsync(untrackedInspection);
            return untrackedInspection?.Id;
        }

        /// <summary>
        /// Merges by mounting position code. Positions that have a reading update the pressure and
        /// audit fields of a matching detail, or add a new detail. Positions without a reading
        /// leave existing details untouched.
        /// </summary>
        private List<UntrackedInspectionDetail> PopulateUntrackedInspectionDetails(List<UntrackedInspectionDetail> existingInspectionDetails)
        {
            if (existingInspectionDetails == null)
            {
                existingInspectionDetails = new List<UntrackedInspectionDetail>();
            }

            foreach (TirematicsSensorPositionOnVehicle tirematicsSensorPositionOnVehicle in TirematicsSensorPositionOnVehicleList.Where(t => t.Pressure.HasValue))
            {
                // The timestamp is taken once per position and shared by the created and updated
                // fields of that detail.
                var datetimeNow = DateTime.Now;
                UntrackedInspectionDetail inspectionDetails = existingInspectionDetails.FirstOrDefault(i => i.MountingPositionCode == tirematicsSensorPositionOnVehicle.MountingPositionCode);

                if (inspectionDetails != null)
                {
                    inspectionDetails.Pressure = tirematicsSensorPositionOnVehicle.Pressure;
                    inspectionDetails.LastUpdatedBy = accountService.CurrentUser.UserName;
                    inspectionDetails.LastUpdatedDateTime = datetimeNow;
                }
                else
                {
                    var addedDetail = new UntrackedInspectionDetail
                    {
                        UntrackedInspectionId = untrackedInspection.Id,
                        Pressure = tirematicsSensorPositionOnVehicle.Pressure,
                        MountingPositionCode = tirematicsSensorPositionOnVehicle.MountingPositionCode,
                        MountingPositionDescription = tirematicsSensorPositionOnVehicle.DisplayMountingPosition,
                        IsReplace = false,
                        IsCapPresent = true,
                        CreatedBy = accountService.CurrentUser.UserName,
                        CreatedDateTime = datetimeNow,
                        LastUpdatedBy = accountService.CurrentUser.UserName,
                        LastUpdatedDateTime = datetimeNow
                    };

                    existingInspectionDetails.Add(addedDetail);
                }
            }

            return existingInspectionDetails;
        }

        /// <summary>
        /// Ignored while loading or downloading. The latest readings are downloaded first, and its
        /// result is not checked, so the inspection is saved even when the download fails.
        /// </summary>
        private async Task HandleInspectVehicleCommand()
        {
            if (IsLoading || IsDownloadLastSensorReadingInProgress)
            {
                return;
            }

            try
            {
                await HandleDownloadLastSensorReadingCommand();

                IsLoading = true;
                int? untrackedInspectionId = await SaveUntrackedInspection();

                // A null ID means nothing was saved, and a new inspection is opened for the
                // vehicle instead of editing one.
                UntrackedInspectionArgs navigationArg =
                    untrackedInspectionId == null ?
                    UntrackedInspectionArgs.NewInspection(individualVehicleId) :
                    UntrackedInspectionArgs.EditInspection(untrackedInspectionId.Value);
                // On iOS this page closes after the inspection page is shown. Other platforms
                // close this page first and then navigate.
                if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
                {
                    await navigationService.Navigate<UntrackedInspectionPageViewModel, UntrackedInspectionArgs>(navigationArg);

                    await CloseView();
                }
                else
                {
                    await CloseView();

                    // Adding 300ms delay due to close subpage animation is 300ms
                    await Task.Delay(300);

                    await navigationService.Navigate<UntrackedInspectionPageViewModel, UntrackedInspectionArgs>(navigationArg);
                }
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Returns true only when a required sync succeeded or was not needed, the device was
        /// online, and the download, refresh and recoloring all completed.
        /// </summary>
        private async Task<bool> HandleDownloadLastSensorReadingCommand()
        {
            var isDownloadSuccess = false;
            Task showMessageTask = Task.CompletedTask;

            if (IsDownloadLastSensorReadingInProgress)
            {
                return isDownloadSuccess;
            }

            if (await tirematicsService.IsTirematicsSensorMappingSyncUpRequired(individualVehicleId))
            {
                // When the user cancels the sync retry, no download runs and false is returned
                // without a message.
                if (!await SyncTirematicsData())
                {
                    return isDownloadSuccess;
                }
            }

            if (await platformService.IsConnectedToNetwork())
            {
                try
                {
                    // While this flag is set, Bluetooth updates and sensor searches are ignored,
                    // so they cannot change the entries during the refresh.
                    IsDownloadLastSensorReadingInProgress = true;
                    await DownloadAndLoadLatestTirematicsSensorPositionMappings();

                    await PopulateLastSensorReadings();

                    UpdateVehicleLayoutAndListCircleColors();

                    await RaisePropertyChanged(() => TirematicsSensorPositionOnVehicleList);
                    isDownloadSuccess = true;
                }
                catch (NoInternetConnectionException)
                {
                    showMessageTask = dialogManager.ShowMessageAsync(ResourceLoader.GetString("InternetConnetionRequired"), string.Empty);
                }
                catch (VehicleNotExistInTirematicsException)
                {
                    showMessageTask = dialogManager.ShowMessageAsync(ResourceLoader.GetString("VehicleNotExistInTirematics"), string.Empty);
                }
                catch (Exception)
                {
                    showMessageTask = dialogManager.ShowMessageAsync(ResourceLoader.GetString("ErrorDownloadingContents"), string.Empty);
                }
                finally
                {
                    IsDownloadLastSensorReadingInProgress = false;
                }
            }
            else
            {
                showMessageTask = dialogManager.ShowMessageAsync(ResourceLoader.GetString("InternetConnetionRequired"), string.Empty);
            }

            await showMessageTask;
            return isDownloadSuccess;
        }

        /// <summary>
        /// Opens the sync page, which returns whether the sync succeeded. After a failure it waits
        /// 500 ms and asks Sync or Cancel: Sync retries and Cancel returns false.
        /// </summary>
        private async Task<bool> SyncTirematicsData()
        {
            var isSyncSuccessful = false;
            DialogResult desiredUserAction = DialogResult.ForResponse(DialogResponse.Cancel);
            // This repeats until a sync succeeds or the user picks Cancel.
            do
            {
                isSyncSuccessful = await navigationService
                    .Navigate<SyncPageViewModel, bool, bool>(true);

                if (!isSyncSuccessful)
                {
                    await Task.Delay(500);

                    Dictionary<DialogResponse, string> messageOverrides = new Dictionary<DialogResponse, string>
                    {
                        { DialogResponse.Ok, ResourceLoader.GetString("Sync") },
                        { DialogResponse.Cancel, ResourceLoader.GetString("Cancel") }
                    };
                    desiredUserAction = await dialogManager.ShowMessageAsync("SyncUpErrorAndRetry", "SyncIncomplete", DialogButton.OkCancel, messageOverrides);
                }
            }
            while (!isSyncSuccessful && desiredUserAction.Response != DialogResponse.Cancel);
            return isSyncSuccessful;
        }

        /// <summary>
        /// Every entry's sensor ID is refreshed from the mappings. Pressure and inspection time are
        /// replaced with server values, converted from bar to the user's unit, only for positions
        /// not read over Bluetooth on this page.
        /// </summary>
        private async Task PopulateLastSensorReadings()
        {
            foreach (TirematicsSensorPositionOnVehicle sensor in TirematicsSensorPositionOnVehicleList)
            {
                sensor.SensorId = await GetSensorId(sensor.MountingPositionCode);
                if (!LocalInspections.Contains(sensor.MountingPositionCode))
                {
                    sensor.ResetSensorProperties();
                    sensor.LastInspectionDateTime = TirematicsSensorPositionMappingList
                        .FirstOrDefault(a => a.MountingPositionCode == sensor.MountingPositionCode)?.LastInspectionDateTime;
                    sensor.Pressure = PressureUnitConverter.ConvertFromBar(GetPressureValue(sensor.MountingPositionCode), _userPressureUnit);
                    sensor.StrPressure = PressureUnitConverter.FormatPressureValueToString(sensor.Pressure, _userPressureUnit, _userCultureInfo);
                }
            }
        }

        /// <summary>
        /// A negative vehicle ID skips the download and keeps the current mapping list. Otherwise
        /// the mappings and the vehicle's sensors are downloaded before the local mapping list is
        /// reloaded.
        /// </summary>
        private async Task DownloadAndLoadLatestTirematicsSensorPositionMappings()
        {
            if (individualVehicleId < 0)
            {
                return;
            }

            await vehicleService.DownloadLatestTirematicsSensorPositionMappingsAsync(individualVehicle.DepotId.Value, individualVehicleId);
            await tirematicsService.DownloadTirematicsSensorsByIndividualVehicleId(individualVehicleId);
            TirematicsSensorPositionMappingList = await vehicleService.GetTirematicsSensorPositionMappingByVehicleIdAsync(individualVehicleId);
        }

        /// <summary>
        /// Shows the more-options dialog. Only the Inspect Vehicle response runs the inspect
        /// command, and any other response does nothing.
        /// </summary>
        private async Task HandleMoreOptionsSelectedCommand()
        {
            Dictionary<DialogResponse, string> messageOverrides = new Dictionary<DialogResponse, string>
            {
                { DialogResponse.InspectVehicle, InspectVehicle },
                { DialogResponse.Cancel, ResourceLoader.GetString("Cancel") }
            };
            DialogResult result = await dialogManager.ShowMessageAsync(null, null, DialogButton.TirematicsSensorMappingMoreOptions, messageOverrides);

            if (result.Response == DialogResponse.InspectVehicle)
            {
                await InspectVehicleCommand.ExecuteAsync();
            }
        }
    }
}
