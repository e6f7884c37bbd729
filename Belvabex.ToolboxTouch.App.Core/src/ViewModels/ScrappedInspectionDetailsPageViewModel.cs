/*
 * View model for a page that creates or edits one scrapped tire inspection record and stores it
 * through IScrappedInspectionService. MvvmCross hands the page arguments to Prepare. Initialize
 * then turns them into a comma-separated key=value string, which the object overload parses to
 * load damages, the fleet's casings and retreads, user permissions and either a stored record or a
 * blank one, before copying record fields into the text properties the view binds to. Edits reach
 * ScrappedInspectionRecord partly at once, through the selection methods, toggles and StrLife, and
 * partly only at save time, when SetDotAge and SetRtdValues copy the DOT and tread depth text onto
 * it. Bluetooth gauge readings fill the four tread depth fields in a rotating focus order, and
 * RFID tags are parsed as SGTIN codes to fill the scanner code and casing, and may also fill
 * serial number and DOT. Saving a new record resets the page to a fresh record for the next tire,
 * while saving an existing one keeps it in place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.Models.ScrappedInspection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Bluetooth;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.UnitConverter;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Validation;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// Holds one inspection at a time in ScrappedInspectionRecord. Most bound properties mirror
    /// fields of that record, so any code that replaces the record, as Initialize and the reset
    /// after an insert do, must also reset those mirrors.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability",
        "CA1506:AvoidExcessiveClassCoupling",
        Justification = "This amount of classes needs to be retrieved for this page to function correctly.")]
    public class ScrappedInspectionDetailsPageViewModel : BaseViewModel, MvvmCross.ViewModels.IMvxViewModel<ScrappedInspectionDetailsPageArgs>
    {
        #region Events

        /// <summary>
        /// Raised when [RTD focus get].
        /// </summary>
        public event EventHandler onRTDFocusGet;

        /// <summary>
        /// Raised when [loaded].
        /// </summary>
        public event EventHandler onLoaded;

        /// <summary>
        /// Raised when [RTD focus updated].
        /// </summary>
        public event EventHandler onRTDFocusUpdated;

        /// <summary>
        /// Raised when [save succeed].
        /// </summary>
        public event EventHandler onSaveSucceed;

        /// <summary>
        /// Raised when [RFID status changed].
        /// </summary>
        public event EventHandler onRFIDStatusChanged;
        #endregion

        #region Fields
        /// <summary>
        /// Offset between the stored four-digit DOT year and the two-digit year shown in DotAge: a
        /// stored Dotyear of 2019 is shown as 19, and SetDotAge adds the offset back on save.
        /// </summary>
        private const int DOT_YEAR_FROM = 2000;
        public const int MAX_COMMENT_LENGTH = 250;
        public const int MAX_DOT_LENGTH = 4;
        public const int MAX_SERIAL_NUMBER_LENGTH = 50;
        /// <summary>
        /// Maximum tire number length, enforced by the StringLengthRule in
        /// ConfigureValidationRules.
        /// </summary>
        public const int MAX_TIRE_ID_LENGTH = 20;
        public const int MAX_VEHICLE_NUMBER_LENGTH = 20;
        public const int MAX_VEHICLE_POSITION_LENGTH = 5;

        private readonly IAccountService _accountService;
        private readonly IFleetService _fleetService;
        private readonly IPlatformService _platformService;
        private readonly IScrappedInspectionService _scrappedInspectionService;
        private readonly IMasterService _masterService;
        private readonly ISessionService _sessionService;
        private readonly IMvxNavigationService navigationService;
        private readonly ITreadDepthFormatService _treadDepthFormatService;
        private readonly ISelectableObjectFactory selectableObjectFactory;
        private readonly IMvxMessenger _messenger;
        private readonly IAnalyticsService analyticsService;
        private readonly IDotHelper dotHelper;

        /// <summary>
        /// Selectable other conditions for category 1. Their IsSelected flags are turned into
        /// category 1 ScrappedInspectionCondition rows by GetSelectedScrappedInspectionConditions.
        /// </summary>
        private IReadOnlyCollection<Condition> otherConditions;
        /// <summary>
        /// Selectable other conditions for category 2, the list that goes with the original removal
        /// reason. Their flags become category 2 rows.
        /// </summary>
        private IReadOnlyCollection<Condition> originalOtherConditions;
        /// <summary>
        /// Group the inspection belongs to. SetScrappedInspectionGroupDetails writes its Id and
        /// Date onto the record, and its Date is the upper bound in the mount and demount date
        /// rules.
        /// </summary>
        private ScrappedInspectionGroup scrappedInspectionGroup;
        /// <summary>
        /// Arguments received in Prepare. Initialize, DoGoBack and NavigateToScrappedInspectionPage
        /// all read them, so Prepare must have run before any of these.
        /// </summary>
        private ScrappedInspectionDetailsPageArgs scrappedInspectionDetailsPageArgs;
        protected static MvxSubscriptionToken bluetoothtoken;

        private string _dateFormat;
        private bool _isRetreadOn;
        private bool _allowUnreadableId;
        private bool _isRetreadToggle;
        private bool _useRFID;
        /// <summary>
        /// Focus flags for the four tread depth inputs. The Bluetooth handler reads them to decide
        /// which field gets a reading, then moves focus on to the next field.
        /// </summary>
        private bool _isFocusedRTD1;
        private bool _isFocusedRTD2;
        private bool _isFocusedRTD3;
        private bool _isFocusedRTD4;
        private bool _canViewOtherDetails;
        private bool _canViewSerialNumberField;
        /// <summary>
        /// Display text of the four tread depths in the user's culture. The record's RTD values are
        /// filled from this text only by SetRtdValues at save time.
        /// </summary>
        private string _strRTD1;
        private string _strRTD2;
        private string _strRTD3;
        private string _strRTD4;
        private string _strLife;
        private List<FleetRetread> _fleetRetread;
        private List<FleetNewTire> _fleetNewTire;
        /// <summary>
        /// Damages is the list offered in the pickers. The downloaded copy keeps the list as
        /// loaded, so it can be put back after a new record is inserted.
        /// </summary>
        private IReadOnlyCollection<Damage> _damages;
        private IReadOnlyCollection<Damage> _downloadedDamages;
        /// <summary>
        /// Message shown for the DOT field. It holds either the parse error from dotHelper or the
        /// error the validator recorded for DotAge.
        /// </summary>
        private string dotAgeError;
        #endregion

        #region Constructor
        /// <summary>
        /// Only wires dependencies and commands. No data is loaded here; loading waits for Prepare
        /// and Initialize.
        /// </summary>
        public ScrappedInspectionDetailsPageViewModel(
            ISessionService sessionService,
            IPlatformService platformService,
            IResourceLoader resourceLoader,
            IMvxMessenger messenger,
            IMasterService masterService,
            IFleetService fleetService,
            IScrappedInspectionService scrappedInspectionService,
            IAccountService accountService,
            IMvxNavigationService navigationService,
            ITreadDepthFormatService treadDepthFormatService,
            ISelectableObjectFactory selectableObjectFactory,
            IAnalyticsService analyticsService,
            IDotHelper dotHelper,
            IBluetoothService bluetoothService,
            IDialogManager dialogManager,
            IPressureUnitConverterService pressureUnitConverterService,
            ITreadDepthUnitConverterService treadDepthUnitConverterService)
        {
            ResourceLoader = resourceLoader;
            _accountService = accountService;
            _platformService = platformService;
            _messenger = messenger;
            _scrappedInspectionService = scrappedInspectionService;
            _fleetService = fleetService;
            _masterService = masterService;
            _sessionService = sessionService;
            _treadDepthFormatService = treadDepthFormatService;
            this.analyticsService = analyticsService;
            this.dotHelper = dotHelper;
            this.selectableObjectFactory = selectableObjectFactory;
            this.navigationService = navigationService;
            // The Bluetooth child view model is created here, but its events are hooked up only in
            // ViewCreated.
            BluetoothConnectionViewModel = new BluetoothConnectionViewModel(bluetoothService, _platformService, this.navigationService, ResourceLoader, this.analyticsService, dialogManager, _accountService, pressureUnitConverterService, treadDepthUnitConverterService);
            // The user's language code fixes the culture for the whole page: RTD parsing and
            // formatting, the decimal separator in IsValidTreadDepthFormat and the short date
            // pattern all use it.
            UserCultureInfo = new CultureInfo(_accountService.CurrentUser.LanguageCode);
            // Starts with empty lists so that pickers and lookups such as SelectCasingValueById
            // can run before Initialize loads the real lists.
            FleetNewTires = new List<FleetNewTire>();
            FleetRetreads = new List<FleetRetread>();
            DeleteScrappedInspectionCommand = new MvxCommand(DeleteScrappedInspection);
            SaveExistingScrappedInspectionCommand = new MvxCommand(SaveExistingScrappedInspection);
            TakePhotoCommand = new MvxCommand(TakePhoto);
            TakePhotoFromLocalCommand = new MvxCommand(TakePhotoFromLocal);
            RemovePhotoCommand = new MvxCommand(RemovePhoto);
            DamageSelectedCommand = new MvxCommand(DoDamageSelectedCommand);
            GoBackCommand = new MvxCommand(DoGoBack);
            // Exposed as a plain delegate rather than a command, so the view can pass the chosen
            // Damage object directly.
            DamageSelectedAction = this.DamageSelectedIndexChange;
            SelectCasingCommand = new MvxAsyncCommand(SelectCasing);
            SelectRetreadCommand = new MvxAsyncCommand(SelectRetread);
            ShowConditionsCommand = new MvxAsyncCommand(ShowConditions);
            ShowOriginalRemovalReasonsCommand = new MvxAsyncCommand(ShowOriginalRemovalReasons);
            NavigateToScrappedInspectionPhotoPageCommand = new MvxAsyncCommand(NavigateToScrappedInspectionPhotoPage);
            RFIDClearCommand = new MvxCommand(DoRFIDClearCommand);
            RFIDSubmitCommand = new MvxCommand(DoRFIDSubmitCommand);
            SelectOtherConditionsCommand = new MvxAsyncCommand(SelectOtherConditions);
            SelectOriginalOtherConditionsCommand = new MvxAsyncCommand(SelectOriginalOtherConditions);
        }

        /// <summary>
        /// Gets the bluetooth connection view model.
        /// </summary>
        public BluetoothConnectionViewModel BluetoothConnectionViewModel { get; }

        /// <summary>
        /// Views the created.
        /// </summary>
        public override void ViewCreated()
        {
            base.ViewCreated();
            // The handlers added here are removed in ViewDestroy. The two must stay paired, or
            // readings keep reaching this instance after its view is gone, or arrive twice.
            BluetoothConnectionViewModel.SubscribeToAllBluetoothEvents();
            BluetoothConnectionViewModel.TreadDepthReceived += OnBluetoothTreadDepthReceived;
            BluetoothConnectionViewModel.RFIDValueReceived += OnBluetoothRFIDValueReceived;
        }

        /// <summary>
        /// Views the destroy.
        /// </summary>
        /// <param name="viewFinishing">if set to <c>true</c> [view finishing].</param>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            BluetoothConnectionViewModel.UnsubscribeFromAllBluetoothEvents();
            BluetoothConnectionViewModel.TreadDepthReceived -= OnBluetoothTreadDepthReceived;
            BluetoothConnectionViewModel.RFIDValueReceived -= OnBluetoothRFIDValueReceived;

            // The base call runs last, after all Bluetooth handlers have been detached.
            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// Shows the conditions.
        /// </summary>
        /// <returns>The conditions.</returns>
        private async Task ShowConditions()
        {
            // Each damage is wrapped as a selectable item, and the record's current DamageId is
            // preselected. Nothing is preselected when the record is null.
            var selectableObjects = Damages.Select(d => selectableObjectFactory.Build(d));
            var selectionArgs = BaseSelectionArgs.Create(
                selectableObjects,
                selectableObjects.FirstOrDefault(d => d.Id == ScrappedInspectionRecord?.DamageId),
                ResourceLoader.GetString("Conditions"));
            var result = await navigationService.Navigate<BaseSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(selectionArgs);
            // A null selection clears the main condition, because SelectDamageValueByDamageId
            // treats a null id as none.
            SelectDamageValueByDamageId(result.SelectedItem?.Id, false);
        }

        /// <summary>
        /// Shows the original removal reasons.
        /// </summary>
        /// <returns>Shows the original removal reasons.</returns>
        private async Task ShowOriginalRemovalReasons()
        {
            // Offers the same damage list as ShowConditions, but preselects and writes
            // OriginalDamageId instead.
            var selectableObjects = Damages.Select(d => selectableObjectFactory.Build(d));
            var selectionArgs = BaseSelectionArgs.Create(
                selectableObjects,
                selectableObjects.FirstOrDefault(d => d.Id == ScrappedInspectionRecord?.OriginalDamageId),
                ResourceLoader.GetString("Conditions"));
            var result = await navigationService.Navigate<BaseSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(selectionArgs);
            // Passing true sends the choice to SelectedOriginalMainRemovalReason and
            // OriginalDamageId rather than to the main condition.
            SelectDamageValueByDamageId(result.SelectedItem?.Id, true);
        }

        /// <summary>
        /// Selects the fleet new tire.
        /// </summary>
        /// <param name="FleetNewTireId">The fleet new tire identifier.</param>
        /// <returns>Fleet tire.</returns>
        public async Task SelectFleetNewTire(int FleetNewTireId)
        {
            // The product is looked up first, so an unknown id shows the NoProduct message instead
            // of quietly clearing the casing.
            var fleetNewTire = await _fleetService.GetFleetNewTireByIdAsync(FleetNewTireId);

            if (fleetNewTire != null)
            {
                // The casing list is reloaded before selecting, because SelectCasingValueById only
                // finds ids present in FleetNewTires and clears the casing for any other id.
                var fleetNewTires = await _fleetService.GetFleetNewTiresWithoutUnknownCasingAsync(FleetId);

                FleetNewTires = fleetNewTires.OrderBy(x => x.ProductName).ToList();

                SelectCasingValueById(fleetNewTire.Id);
            }
            else
            {
                await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("NoProduct"));
            }
        }

        /// <summary>
        /// Called when [BLE tread depth device reading]
        /// </summary>
        /// <param name="sender">The Sender</param>
        /// <param name="incomingProbeValue">The ProbeValue</param>
        private async void OnBluetoothTreadDepthReceived(object sender, double incomingProbeValue)
        {
            try
            {
                // Raised before any focus flag is read, so a handler that updates the flags from
                // the view's actual focus takes effect for this reading.
                this.onRTDFocusGet?.Invoke(null, null);

                // Each branch writes the reading into the focused field, clears the other flags
                // and sets the next flag last, so onRTDFocusUpdated fires while only one field is
                // flagged. Focus rotates through fields 1, 2, 3 and 4, then back to 1. The sound's
                // second argument is the number of the field just filled.
                if (IsFocusedRTD1)
                {
                    StrRTD1 = _treadDepthFormatService.ToFormattedString(incomingProbeValue, UserCultureInfo);
                    RaisePropertyChanged("ScrappedInspectionRecord");
                    IsFocusedRTD3 = false;
                    IsFocusedRTD4 = false;
                    IsFocusedRTD1 = false;
                    IsFocusedRTD2 = true;
                    await _platformService.PlaySound("rtd.wav", 1);   //play sound
                    return;
                }

                if (IsFocusedRTD2)
                {
                    StrRTD2 = _treadDepthFormatService.ToFormattedString(incomingProbeValue, UserCultureInfo);
                    RaisePropertyChanged("UntrackedInspectionDetail");
                    IsFocusedRTD2 = false;
                    IsFocusedRTD4 = false;
                    IsFocusedRTD1 = false;
                    IsFocusedRTD3 = true;
                    await _platformService.PlaySound("rtd.wav", 2);   //play sound

                    return;
                }

                if (IsFocusedRTD3)
                {
                    StrRTD3 = _treadDepthFormatService.ToFormattedString(incomingProbeValue, UserCultureInfo);
                    RaisePropertyChanged("UntrackedInspectionDetail");
                    IsFocusedRTD3 = false;
                    IsFocusedRTD2 = false;
                    IsFocusedRTD1 = false;
                    IsFocusedRTD4 = true;
                    await _platformService.PlaySound("rtd.wav", 3);   //play sound

                    return;
                }

                if (IsFocusedRTD4)
                {
                    StrRTD4 = _treadDepthFormatService.ToFormattedString(incomingProbeValue, UserCultureInfo);
                    RaisePropertyChanged("UntrackedInspectionDetail");
                    IsFocusedRTD3 = false;
                    IsFocusedRTD4 = false;
                    IsFocusedRTD2 = false;
                    IsFocusedRTD1 = true;
                    await _platformService.PlaySound("rtd.wav", 4);   //play sound

                    return;
                }
                else
                {
                    // When no field is focused, the reading goes into RTD1 and focus moves to
                    // RTD2, just as if RTD1 had been focused.
                    StrRTD1 = _treadDepthFormatService.ToFormattedString(incomingProbeValue, UserCultureInfo);
                    RaisePropertyChanged("UntrackedInspectionDetail");
                    IsFocusedRTD2 = true;
                    await _platformService.PlaySound("rtd.wav", 1);   //play sound
                    return;
                }
            }
            catch (FormatException ex)
            {
                analyticsService.TrackError(ex);
                await UserDialogs.ShowMessageAsync(this["IncorrectReading"]);
            }
        }

        /// <summary>
        /// Called when [BLE rfid device submit button was executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="rfidHex">The rfid hex.</param>
        private void OnBluetoothRFIDValueReceived(object sender, string rfidHex)
        {
            // Empty payloads are ignored, so an empty scan does not overwrite the code already
            // shown.
            if (string.IsNullOrEmpty(rfidHex))
            {
                return;
            }

            RfidDisplayCode = rfidHex;
            // The submit runs through InvokeOnMainThread, so its bound property updates and any
            // dialogs happen on the UI thread.
            InvokeOnMainThread(DoRFIDSubmitCommand);
        }

        private async void BluetoothMessageReceivedHandler(BluetoothMessageReceived obj)
        {
            if (obj.Message.ToCharArray()[0] == 'T')
            {
                try
                {
                    OnBluetoothTreadDepthReceived(null, Convert.ToDouble(Regex.Replace(obj.Message, "[^0-9.]", ""), CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    await UserDialogs.ShowMessageAsync(this["IncorrectReading"]);
                }
            }
        }

        /// <summary>
        /// Puts focus back on RTD1 so the next gauge reading starts a new set. It is called after a
        /// successful save.
        /// </summary>
        private void ResetRTDFocus()
        {
            IsFocusedRTD1 = true;
            IsFocusedRTD2 = false;
            IsFocusedRTD3 = false;
            IsFocusedRTD4 = false;
        }

        /// <summary>
        /// Stores the navigation arguments of the page.
        /// </summary>
        /// <param name="parameter">The navigation arguments.</param>
        public void Prepare(ScrappedInspectionDetailsPageArgs parameter)
        {
            // MvvmCross calls Prepare before Initialize, so the arguments are only stored here and
            // used once Initialize runs.
            scrappedInspectionDetailsPageArgs = parameter;
        }

        /// <summary>
        /// Initializes the page from the navigation arguments.
        /// </summary>
        public override async Task Initialize()
        {
            // Without arguments nothing is loaded, and the page keeps the state set by its
            // constructor.
            if (scrappedInspectionDetailsPageArgs != null)
            {
                string navigationParameter;
                // For a new inspection the Id key is left out, so the parser sets InspectionId to
                // 0 and IsNewInspection becomes true; the isNewInspection key itself is never read
                // back. Example: FleetId 3 and DepotId 5 give
                // fleetId=3,depotId=5,isNewInspection=True.
                if (scrappedInspectionDetailsPageArgs.IsNewInspection)
                {
                    navigationParameter = string.Format("fleetId={0},depotId={1},isNewInspection={2}", scrappedInspectionDetailsPageArgs.FleetId, scrappedInspectionDetailsPageArgs.DepotId, scrappedInspectionDetailsPageArgs.IsNewInspection);
                }
                else
                {
                    navigationParameter = string.Format("fleetId={0},depotId={1},isNewInspection={2},Id={3}", scrappedInspectionDetailsPageArgs.FleetId, scrappedInspectionDetailsPageArgs.DepotId, scrappedInspectionDetailsPageArgs.IsNewInspection, scrappedInspectionDetailsPageArgs.ScrappedInspectionId);
                }

                // The group must be stored before the loader runs, because the loader writes the
                // group's Id and Date onto the record.
                scrappedInspectionGroup = scrappedInspectionDetailsPageArgs.ScrappedInspectionGroup;
                // The cast selects the object overload. Without it, the call would bind to the
                // async void string overload and could not be awaited.
                await Initialize((object)navigationParameter);
            }
        }

        /// <summary>
        /// Initializes the page from a navigation parameter string.
        /// </summary>
        /// <param name="parameter">The navigation parameter.</param>
        public async void Initialize(string parameter)
        {
            // Wrapper for callers that pass a string. Because it is async void, it returns to the
            // caller before loading finishes.
            await Initialize((object)parameter);
        }

        /// <summary>
        /// Initializes the page from the page arguments.
        /// </summary>
        /// <param name="pageArgs">The page arguments.</param>
        public void Initialize(ScrappedInspectionDetailsPageArgs pageArgs)
        {
            // Unlike Initialize(), this form also passes FleetNewTireId and FleetRetreadId. The
            // loader copies these onto the record to preselect a casing and a retread. It goes
            // through the string overload, so it returns before loading completes.
            Initialize(string.Format(
                "Id={5},fleetId={0},depotId={1},isNewInspection={2},FleetNewTireId={3},FleetRetreadId={4}",
                pageArgs.FleetId.ToString(),
                pageArgs.DepotId.ToString(),
                pageArgs.IsNewInspection.ToString(),
                pageArgs.FleetNewTireId.ToString(),
                pageArgs.FleetRetreadId.ToString(),
                pageArgs.ScrappedInspectionId.ToString()));
        }

        /// <summary>
        /// Loads the master data and the scrapped_inspection record described by the navigation parameter.
        /// </summary>
        /// <param name="navigationParameter">The navigation parameter.</param>
        public async Task Initialize(object navigationParameter)
        {
            // Rules are registered before the first await. Their lambdas read
            // ScrappedInspectionRecord only when validation runs, so the record may still be null
            // at this point.
            ConfigureValidationRules();
            DateFormat = UserCultureInfo.DateTimeFormat.ShortDatePattern;
            // The save button starts enabled and delete starts disabled. Further down, delete is
            // enabled only for stored records.
            IsSaveButtonEnabled = true;
            CanDelete = false;

            // One damage list feeds the main picker, the restore copy and both condition lists.
            var damages = await _masterService.GetDamageByUserPreferenceAsync(null);
            Damages = damages;
            DownloadedDamages = damages;
            otherConditions = Damages.Select(damage => (Condition)damage).ToList();
            originalOtherConditions = Damages.Select(damage => (Condition)damage).ToList();

            // IsLoading stays true until the end of this method.
            IsLoading = true;

            // Parses key=value pairs separated by commas. A missing key falls back to 0 below; for
            // example, fleetId=3,depotId=5 gives InspectionId 0.
            var parameters = Utility.SplitStringParametersToDictionary(Convert.ToString(navigationParameter), ',');
            if (parameters == null)
            {
                return;
            }

            InspectionId = parameters.ContainsKey("Id") ? Convert.ToInt32(parameters["Id"]) : 0;
            DepotId = parameters.ContainsKey("depotId") ? Convert.ToInt32(parameters["depotId"]) : 0;
            FleetId = parameters.ContainsKey("fleetId") ? Convert.ToInt32(parameters["fleetId"]) : 0;
            int fleetNewTireId = parameters.ContainsKey("FleetNewTireId") ? Convert.ToInt32(parameters["FleetNewTireId"]) : 0;
            int fleetRetreadId = parameters.ContainsKey("FleetRetreadId") ? Convert.ToInt32(parameters["FleetRetreadId"]) : 0;
            // Whether the page creates or updates is decided by the id alone: 0 means a new
            // inspection.
            IsNewInspection = InspectionId == 0;
            UseRFID = _accountService.CurrentUser.UseRFID;

            // The fleet is used without a null check, so FleetId must resolve to a stored fleet.
            // Its flags control the barcode and RFID inputs and whether RFID scanning is enabled
            // on the Bluetooth side.
            var fleet = await _fleetService.GetFleetByIdAsync(FleetId);
            ShowBarcode = fleet.AllowBarcode;
            ShowRFID = fleet.AllowRFID;
            BluetoothConnectionViewModel.IsRfidScanEnabled = fleet.AllowRFID;

            await CheckRequiredUserPermissions();

            // Both ids must be positive. Otherwise no record is created and
            // ScrappedInspectionRecord stays as it was.
            if (FleetId > 0 && DepotId > 0)
            {
                DepotRecord = await _fleetService.GetDepotAsync(DepotId);
                Title = DepotRecord.DisplayName;
                // The depot name is upper-cased in place on the loaded object.
                // InsertNewScrappedInspection later uses it to name photos in the device album.
                DepotRecord.Name = DepotRecord.Name.ToUpper();

                // Casings and retreads are sorted by product name for the pickers. They must be
                // loaded before the Select...ValueById calls below, which search these lists.
                var fleetRetreads = await _fleetService.GetFleetRetreadsAsync(FleetId);
                FleetRetreads = fleetRetreads.OrderBy(a => a.ProductName).ToList();

                var fleetNewTires = await _fleetService.GetFleetNewTiresWithoutUnknownCasingAsync(FleetId);
                FleetNewTires = fleetNewTires.OrderBy(a => a.ProductName).ToList();

                // Blank record used for a new inspection, or when the stored one is not found. The
                // InspectionDateTime set here is later replaced by the group date in
                // SetScrappedInspectionGroupDetails.
                var scrappedInspection = new ScrappedInspection
                {
                    FleetId = FleetId,
                    FleetDepotId = DepotId,
                    IsRegrooved = false,
                    IsRetreadable = false,
                    InspectionDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day),
                    CreatedDateTime = new DateTime(),
                    CreatedBy = _accountService.CurrentUser.UserName,
                    LastUpdateDateTime = new DateTime(),
                    LastUpdateBy = _accountService.CurrentUser.UserName
                };

                if (InspectionId != 0)
                {
                    var existingInspection = await _scrappedInspectionService.GetScrappedInspectionWithConditionsAndPhotosAsync(InspectionId);

                    if (existingInspection != null)
                    {
                        scrappedInspection = existingInspection;
                        // The AllowUnreadableId setter writes to ScrappedInspectionRecord, which
                        // is not assigned yet here. The loaded object already carries the same
                        // value.
                        AllowUnreadableId = scrappedInspection.AllowUnreadableId;

                        // A positive Life marks a retread. IsRetreadOn also writes to
                        // ScrappedInspectionRecord, which is not assigned yet, so IsRetread is
                        // also set directly on the loaded object.
                        if (scrappedInspection.Life > 0)
                        {
                            IsRetreadToggle = true;
                            scrappedInspection.IsRetread = true;
                            IsRetreadOn = true;
                        }

                        if (scrappedInspection.IsPhotoAvailable)
                        {
                            IsPhotoAvailable = true;
                        }

                        // A record flagged as having a photo but with no local path gets that path
                        // from the service.
                        if (scrappedInspection.IsPhotoAvailable && scrappedInspection.Id > 0 && string.IsNullOrEmpty(scrappedInspection.ImagePath))
                        {
                            scrappedInspection.ImagePath = await _scrappedInspectionService.GetScrappedInspectionPhotoAysnc(scrappedInspection.Id);
                        }
                    }

                    // Positive ids can be deleted only while the device is online. Negative ids
                    // can be deleted without a network check. An id of 0 never reaches this point.
                    if (InspectionId > 0)
                    {
                        CanDelete = await _platformService.IsConnectedToNetwork();
                    }
                    else
                    {
                        CanDelete = InspectionId < 0;
                    }
                }

                // A record held in the static PreviousInspectionRecord takes precedence over the
                // one just loaded. It is then cleared, so the next opening of the page loads
                // normally.
                if (PreviousInspectionRecord != null)
                {
                    ScrappedInspectionRecord = PreviousInspectionRecord;
                    PreviousInspectionRecord = null;
                }
                else
                {
                    ScrappedInspectionRecord = scrappedInspection;
                }

                // Called with the loaded or blank object. It overwrites InspectionDateTime with
                // the group date, which is null when no group was passed.
                SetScrappedInspectionGroupDetails(scrappedInspection);

                // A null IsRetread is set to false so that later code can read .Value. A value of
                // true turns the retread toggle on.
                if (ScrappedInspectionRecord.IsRetread.HasValue)
                {
                    if (ScrappedInspectionRecord.IsRetread.Value)
                    {
                        IsRetreadOn = true;
                    }
                }
                else
                {
                    ScrappedInspectionRecord.IsRetread = false;
                }

                if (ScrappedInspectionRecord?.OriginalDamageId.HasValue == true)
                {
                    SelectedOriginalMainRemovalReason = GetDamageDisplayNameById(ScrappedInspectionRecord.OriginalDamageId);
                }

                // DamageId > 0 is false for null, so records without a main condition skip this
                // step. The lookup fills the picker name and rewrites DamageName and Condition
                // from the current damage list.
                if (ScrappedInspectionRecord != null && ScrappedInspectionRecord.DamageId > 0)
                {
                    SelectDamageValueByDamageId(ScrappedInspectionRecord.DamageId.Value);
                }

                // An id passed in the navigation string overrides the one on the record. The
                // selection is then resolved against FleetNewTires, and an id not in that list
                // clears the casing to 0.
                if (ScrappedInspectionRecord != null && fleetNewTireId != 0)
                {
                    ScrappedInspectionRecord.FleetNewTireId = fleetNewTireId;
                }

                if (ScrappedInspectionRecord != null && ScrappedInspectionRecord.FleetNewTireId != 0)
                {
                    SelectCasingValueById(ScrappedInspectionRecord.FleetNewTireId);
                }

                if (ScrappedInspectionRecord != null && fleetRetreadId != 0)
                {
                    ScrappedInspectionRecord.FleetRetreadId = fleetRetreadId;
                }

                // A FleetRetreadId that is not found in FleetRetreads is reset to 0 by
                // SelectRetreadValueById.
                if (ScrappedInspectionRecord != null && ScrappedInspectionRecord.FleetRetreadId.HasValue)
                {
                    SelectRetreadValueById(ScrappedInspectionRecord.FleetRetreadId);
                }

                // For a linked tag, the stored hex code is parsed again in edit mode. This fills
                // the scanner code and display text but does not pick a casing. If a scanner code
                // results, the RFID inputs are locked.
                if (ScrappedInspectionRecord.ScannerCodeId.HasValue)
                {
                    var scannerCode = await _scrappedInspectionService.GetScannerCodeByIdAsync(ScrappedInspectionRecord.ScannerCodeId.Value);
                    Rfid = scannerCode.HexadecimalCode;
                    await PopulateScannerCodeDetails(Rfid, true);

                    if (CurrentScannerCode != null)
                    {
                        // The display form joins the decimal company, item and serial parts with
                        // dashes; for example, company 123, item 4567 and serial 89 show as
                        // 123-4567-89.
                        RfidDisplayCode = $"{CurrentScannerCode.CompanyCodeDecimalCode}" +
                                          $"-{CurrentScannerCode.ItemCodeDecimalCode}-{CurrentScannerCode.SerialNumberDecimalCode}";
                        IsRFIDLocked = true;
                    }
                }

                // Builds the DOT text from the week and the two-digit year: Dotweek 7 and Dotyear
                // 2019 give 07 plus 19, that is 0719. When both are null, the two nulls
                // concatenate to an empty string. The DotAge setter then parses the text back into
                // CurrentDotWeek and CurrentDotYear.
                DotAge = ScrappedInspectionRecord.Dotweek?.ToString("D2") + (ScrappedInspectionRecord.Dotyear - DOT_YEAR_FROM)?.ToString("D2");
                // Flags the conditions stored on the record in both condition lists and fills the
                // two display texts.
                PopulateScrappedInspectionOtherConditions(ScrappedInspectionRecord);
                IsAnyScrappedInspectionPhotos = ScrappedInspectionRecord.ScrappedInspectionPhotos?.Any() ?? false;
                // Each stored tread depth is formatted in the user's culture. The setters then
                // keep the text only if it parses back.
                StrRTD1 = _treadDepthFormatService.ToFormattedString(ScrappedInspectionRecord.RTD1, UserCultureInfo);
                StrRTD2 = _treadDepthFormatService.ToFormattedString(ScrappedInspectionRecord.RTD2, UserCultureInfo);
                StrRTD3 = _treadDepthFormatService.ToFormattedString(ScrappedInspectionRecord.RTD3, UserCultureInfo);
                StrRTD4 = _treadDepthFormatService.ToFormattedString(ScrappedInspectionRecord.RTD4, UserCultureInfo);
                // N0 formats Life as a whole number, so 2 gives 2. The StrLife setter then writes
                // the parsed value back to Life.
                StrLife = ScrappedInspectionRecord.Life?.ToString("N0");
            }

            IsLoading = false;
            // onLoaded fires after all fields are set, so handlers read a complete state.
            onLoaded?.Invoke(null, null);
            IsLoading = false;
        }

        /// <summary>
        /// Applies the retread toggle to the scrapped_inspection record.
        /// </summary>
        public void DoReTreadToggleSwitchToggledAsync()
        {
            // Copies the toggle onto the record so the checks below read a non-null IsRetread.
            ScrappedInspectionRecord.IsRetread = IsRetreadOn;

            if (ScrappedInspectionRecord.IsRetread.Value)
            {
                // Turning retread on while Life is not positive sets Life to 1 through the StrLife
                // setter, which falls inside ValidateLife's range of 1 to 20.
                if (ScrappedInspectionRecord.Life.GetValueOrDefault() <= 0)
                {
                    StrLife = "1";
                    return;
                }
            }

            // Turning retread off clears Life, the retread id and the picker text. ValidateLife
            // then accepts the record, and ValidateFleetRetread no longer asks for a retread.
            if (!ScrappedInspectionRecord.IsRetread.Value)
            {
                StrLife = null;
                ScrappedInspectionRecord.FleetRetreadId = null;
                SelectedRetreadProductName = null;
            }
        }

        /// <summary>
        /// Leaves the page only after the user agrees to discard a modified record. Choosing Keep
        /// editing leaves everything as it is.
        /// </summary>
        private async void DoGoBack()
        {
            if (await IsUserDiscardChanges())
            {
                // The static record and its session copy are both cleared, so the next opening of
                // this page starts from storage rather than from this draft.
                PreviousInspectionRecord = null;

                if (_sessionService.ContainsKey<ScrappedInspection>("PreviousInspectionRecord"))
                {
                    await _sessionService.Remove("PreviousInspectionRecord");
                }

                // When the page was opened from the add-group page, the inspections list for the
                // group is opened after closing, so going back lands on that list.
                if (scrappedInspectionDetailsPageArgs.IsNavigateFromAddScrappedInspectionGroupPage)
                {
                    await navigationService.Close(this);
                    await NavigateToScrappedInspectionPage();
                }
                else
                {
                    await navigationService.Close(this);
                }
            }
        }

        private async Task NavigateToScrappedInspectionPage()
        {
            var args = new ScrappedInspectionArgs
            {
                DepotId = scrappedInspectionDetailsPageArgs.DepotId,
                ScrappedInspectionGroup = scrappedInspectionDetailsPageArgs.ScrappedInspectionGroup
            };

            await navigationService.Navigate<ScrappedInspectionsPageViewModel, ScrappedInspectionArgs>(args);
        }

        private async Task<bool> IsUserDiscardChanges()
        {
            // Defaults to true, so an unmodified record closes without a prompt.
            bool isDiscarded = true;

            // IsModifiedNewRecord decides whether to prompt, for stored records as well as new
            // ones, so any filled-in field counts as a change.
            if (ScrappedInspectionRecord != null && IsModifiedNewRecord(ScrappedInspectionRecord))
            {
                Dictionary<DialogResponse, string> buttons = new Dictionary<DialogResponse, string>()
                {
                    { DialogResponse.Cancel, ResourceLoader.GetString("KeepEditing") },
                    { DialogResponse.Discard, ResourceLoader.GetString("Discard") }
                };
                var result = await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("DiscardEditing"), string.Empty, DialogButton.DiscardCancel, buttons);
                // Only the Discard button leaves the page. Cancel, or any other response, keeps
                // the user editing.
                isDiscarded = result.Response == DialogResponse.Discard;
            }

            return isDiscarded;
        }

        public void DoDamageSelectedCommand()
        {
            // Selects the damage with id 191 as the main condition if Damages contains it;
            // otherwise nothing changes.
            SelectDamageValueByDamageId(191, false);
        }

        private string GetDamageDisplayNameById(int? damageId)
        {
            // Returns null when Damages is null or has no damage with that id.
            return Damages?.Where(x => x.Id == damageId).FirstOrDefault()?.DisplayName;
        }

        /// <summary>
        /// Selects the damage (or original removal reason) with the given identifier.
        /// </summary>
        /// <param name="damageId">The damage identifier.</param>
        /// <param name="isOriginalRemovalReason">if set to <c>true</c> the original removal reason is selected.</param>
        public void SelectDamageValueByDamageId(int? damageId, bool isOriginalRemovalReason = false)
        {
            // Before Initialize loads the damages nothing can be selected, so the call is ignored.
            if (Damages == null)
            {
                return;
            }

            // An id that matches no damage, or matches a damage with a non-positive id, leaves the
            // current selection unchanged. Only a null id clears it.
            if (damageId.HasValue)
            {
                var damage = Damages.Where(x => x.Id == damageId).FirstOrDefault();

                if (damage != null && damage.Id > 0)
                {
                    if (!isOriginalRemovalReason)
                    {
                        // The picker shows the display name. The record stores both the damage's
                        // Name and its display name, the latter as Condition.
                        SelectedDamageId = damage.Id;
                        SelectedDamageName = damage.DisplayName;

                        if (ScrappedInspectionRecord != null)
                        {
                            ScrappedInspectionRecord.DamageId = damage.Id;
                            ScrappedInspectionRecord.DamageName = damage.Name;
                            ScrappedInspectionRecord.Condition = damage.DisplayName;
                        }
                    }
                    else
                    {
                        SelectedOriginalMainRemovalReason = damage.DisplayName;

                        if (ScrappedInspectionRecord != null)
                        {
                            ScrappedInspectionRecord.OriginalDamageId = damage.Id;
                        }
                    }
                }
            }
            else if (!isOriginalRemovalReason)
            {
                // A null id clears the main condition from the picker and from the record.
                SelectedDamageName = null;

                if (ScrappedInspectionRecord != null)
                {
                    ScrappedInspectionRecord.DamageId = null;
                    ScrappedInspectionRecord.DamageName = null;
                    ScrappedInspectionRecord.Condition = null;
                }
            }
            else
            {
                // A null id clears the original removal reason from the picker and from the
                // record.
                SelectedOriginalMainRemovalReason = null;

                if (ScrappedInspectionRecord != null)
                {
                    ScrappedInspectionRecord.OriginalDamageId = null;
                }
            }
        }

        /// <summary>
        /// Selects the casing with the given fleet new tire identifier, or clears it.
        /// </summary>
        /// <param name="fleetNewTireId">The fleet new tire identifier.</param>
        public void SelectCasingValueById(int? fleetNewTireId)
        {
            // An id of null or 0, or one not found in FleetNewTires, falls through to the clear
            // block, leaving the record with FleetNewTireId 0 and no name. The list must therefore
            // be loaded before this is called.
            if (fleetNewTireId.HasValue)
            {
                var casing = FleetNewTires.FirstOrDefault(x => x.Id == fleetNewTireId);

                if (casing != null && casing.Id != 0)
                {
                    // Id, object and product name are all set, so the picker and the product name
                    // label stay in step.
                    SelectedCasingId = casing.Id;
                    SelectedCasing = casing;
                    SelectedCasingProductName = casing.ProductName;

                    if (ScrappedInspectionRecord != null)
                    {
                        ScrappedInspectionRecord.FleetNewTireId = casing.Id;
                        ScrappedInspectionRecord.FleetNewTireName = casing.ProductName;
                    }

                    return;
                }
            }

            SelectedCasingId = 0;
            SelectedCasing = null;
            SelectedCasingProductName = null;

            if (ScrappedInspectionRecord != null)
            {
                ScrappedInspectionRecord.FleetNewTireId = 0;
                ScrappedInspectionRecord.FleetNewTireName = null;
            }
        }

        /// <summary>
        /// Selects the retread with the given fleet retread identifier, or clears it.
        /// </summary>
        /// <param name="fleetRetreadId">The fleet retread identifier.</param>
        public void SelectRetreadValueById(int? fleetRetreadId)
        {
            // Works like SelectCasingValueById but against FleetRetreads: an id that is not found
            // clears the retread.
            if (fleetRetreadId.HasValue)
            {
                var retread = FleetRetreads.FirstOrDefault(x => x.Id == fleetRetreadId);

                if (retread != null && retread.Id != 0)
                {
                    SelectedRetreadId = retread.Id;
                    SelectedRetread = retread;
                    SelectedRetreadProductName = retread.ProductName;

                    if (ScrappedInspectionRecord != null)
                    {
                        ScrappedInspectionRecord.FleetRetreadId = retread.Id;
                        ScrappedInspectionRecord.FleetRetreadName = retread.ProductName;
                    }

                    return;
                }
            }

            // Clearing writes 0 rather than null to FleetRetreadId. ValidateFleetRetread treats
            // both values as no retread.
            SelectedRetreadId = 0;
            SelectedRetread = null;
            SelectedRetreadProductName = null;

            if (ScrappedInspectionRecord != null)
            {
                ScrappedInspectionRecord.FleetRetreadId = 0;
                ScrappedInspectionRecord.FleetRetreadName = null;
            }
        }

        /// <summary>
        /// Handles a change of the selected damage.
        /// </summary>
        /// <param name="parameter">The selected damage.</param>
        public void DamageSelectedIndexChange(object parameter)
        {
            if (parameter != null)
            {
                // The parameter must be a Damage; any other type throws in the cast.
                var damage = (Damage)parameter;

                if (damage != null && damage.Id > 0)
                {
                    // Both calls write the same fields, so the final state is the passed damage.
                    // The first call changes anything only if a damage with id 1 exists in
                    // Damages.
                    SelectDamageValueByDamageId(1, false);
                    SelectDamageValueByDamageId(damage.Id, false);
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the activity navigation action.
        /// </summary>
        /// <value>The activity navigation action.</value>
        public Action<object> ActivityNavigationAction { get; private set; }

        /// <summary>
        /// Gets or sets the delete scrapped inspection command.
        /// </summary>
        public MvxCommand DeleteScrappedInspectionCommand { get; set; }

        /// <summary>
        /// Gets or sets the save existing scrapped inspection command.
        /// </summary>
        public MvxCommand SaveExistingScrappedInspectionCommand { get; set; }

        /// <summary>
        /// Gets or sets the take photo command.
        /// </summary>
        public MvxCommand TakePhotoCommand { get; set; }

        ///<summary>
        /// Gets or sets the take photo from local command.
        /// </summary>
        public MvxCommand TakePhotoFromLocalCommand { get; set; }

        ///<summary>
        /// Gets or sets the remove photo command.
        /// </summary>
        public MvxCommand RemovePhotoCommand { get; set; }

        /// <summary>
        /// Gets or sets the damage selected command.
        /// </summary>
        public MvxCommand DamageSelectedCommand { get; set; }

        /// <summary>
        /// Gets or sets the damage selected action.
        /// </summary>
        public Action<object> DamageSelectedAction { get; set; }

        /// <summary>
        /// Gets select casing command.
        /// </summary>
        public IMvxAsyncCommand SelectCasingCommand { get; private set; }

        /// <summary>
        /// Gets select retread command.
        /// </summary>
        public IMvxAsyncCommand SelectRetreadCommand { get; private set; }

        /// <summary>
        /// Gets or sets show conditions command.
        /// </summary>
        public IMvxCommand ShowConditionsCommand { get; set; }

        /// <summary>
        /// Gets or sets show original removal reasons command.
        /// </summary>
        public IMvxCommand ShowOriginalRemovalReasonsCommand { get; set; }

        /// <summary>
        /// Gets the current date.
        /// </summary>
        public DateTime CurrentDate => DateTime.Today.AddDays(1).Subtract(new TimeSpan(0, 0, 1));

        /// <summary>
        /// Gets the navigate to scrapped_inspection photo page command.
        /// </summary>
        public IMvxCommand NavigateToScrappedInspectionPhotoPageCommand { get; private set; }

        /// <summary>
        /// Gets or sets the RFID clear command.
        /// </summary>
        public MvxCommand RFIDClearCommand { get; set; }

        /// <summary>
        /// Gets or sets the RFID submit command.
        /// </summary>
        public MvxCommand RFIDSubmitCommand { get; set; }

        /// <summary>
        /// Opens the multi-select for category 1 other conditions through SelectOtherConditions.
        /// </summary>
        public IMvxAsyncCommand SelectOtherConditionsCommand { get; private set; }

        /// <summary>
        /// Opens the multi-select for category 2 other conditions through
        /// SelectOriginalOtherConditions.
        /// </summary>
        public IMvxAsyncCommand SelectOriginalOtherConditionsCommand { get; private set; }

        /// <summary>
        /// Gets or sets the date format.
        /// </summary>
        public string DateFormat
        {
            get
            {
                return _dateFormat;
            }

            set
            {
                _dateFormat = value;
                RaisePropertyChanged("DateFormat");
            }
        }

        /// <summary>
        /// Gets or sets the retread on.
        /// </summary>
        public bool IsRetreadOn
        {
            get
            {
                return _isRetreadOn;
            }

            set
            {
                _isRetreadOn = value;

                // The null check lets the flag be set before a record exists. Once a record is
                // assigned, the toggle and the record's IsRetread stay in step.
                if (ScrappedInspectionRecord != null)
                {
                    ScrappedInspectionRecord.IsRetread = _isRetreadOn;
                }

                RaisePropertyChanged("IsRetreadOn");
            }
        }

        /// <summary>
        /// When true, ValidateTireId accepts a record with no tire number, serial number or RFID
        /// code.
        /// </summary>
        public bool AllowUnreadableId
        {
            get
            {
                return _allowUnreadableId;
            }

            set
            {
                _allowUnreadableId = value;
                // ValidateTireId reads the record's copy of this flag, so the toggle affects
                // validation only once a record exists.
                if (ScrappedInspectionRecord != null)
                {
                    ScrappedInspectionRecord.AllowUnreadableId = _allowUnreadableId;   
                }
                RaisePropertyChanged("AllowUnreadableId");
            }
        }

        /// <summary>
        /// Only Initialize sets this flag, to true, when the loaded record has a positive Life.
        /// </summary>
        public bool IsRetreadToggle
        {
            get { return _isRetreadToggle; }
            private set
            {
                _isRetreadToggle = value;
                RaisePropertyChanged("IsRetreadToggle");
            }
        }

        /// <summary>
        /// Comes from the current user's UseRFID setting during Initialize.
        /// </summary>
        public bool UseRFID
        {
            get
            {
                return _useRFID;
            }

            private set
            {
                _useRFID = value;
                RaisePropertyChanged("UseRFID");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is focused RTD1.
        /// </summary>
        public bool IsFocusedRTD1
        {
            get
            {
                return _isFocusedRTD1;
            }

            set
            {
                _isFocusedRTD1 = value;
                // onRTDFocusUpdated fires only when a field gains focus, not when it loses it.
                // Code that clears several flags and sets one, as the Bluetooth handler does,
                // therefore triggers the event once.
                if (value && onRTDFocusUpdated != null)
                {
                    onRTDFocusUpdated(null, null);
                }

                RaisePropertyChanged("IsFocusedRTD1");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is focused RTD2.
        /// </summary>
        public bool IsFocusedRTD2
        {
            get
            {
                return _isFocusedRTD2;
            }

            set
            {
                _isFocusedRTD2 = value;
                if (value && onRTDFocusUpdated != null)
                {
                    onRTDFocusUpdated(null, null);
                }

                RaisePropertyChanged("IsFocusedRTD2");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is focused RTD3.
        /// </summary>
        public bool IsFocusedRTD3
        {
            get
            {
                return _isFocusedRTD3;
            }

            set
            {
                _isFocusedRTD3 = value;
                if (value && onRTDFocusUpdated != null)
                {
                    onRTDFocusUpdated(null, null);
                }

                RaisePropertyChanged("IsFocusedRTD3");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is focused RTD4.
        /// </summary>
        public bool IsFocusedRTD4
        {
            get
            {
                return _isFocusedRTD4;
            }

            set
            {
                _isFocusedRTD4 = value;
                if (value && onRTDFocusUpdated != null)
                {
                    onRTDFocusUpdated(null, null);
                }

                RaisePropertyChanged("IsFocusedRTD4");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user can view details other than tire information.
        /// </summary>
        public bool CanViewOtherDetails
        {
            get
            {
                return _canViewOtherDetails;
            }

            set
            {
                // Set from the role feature FleetAudit.OutSvcTire.ViewOtherDetails in
                // CheckRequiredUserPermissions. It is false when the user has no role.
                SetProperty(ref _canViewOtherDetails, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user can view the serial number field.
        /// </summary>
        public bool CanViewSerialNumberField
        {
            get
            {
                return _canViewSerialNumberField;
            }

            set
            {
                // Set from the role feature FleetAudit.OutSvcTire.SerialNumber.View. It is false
                // when the user has no role or the feature is missing.
                SetProperty(ref _canViewSerialNumberField, value);
            }
        }
        /// <summary>
        /// Gets or sets the RTD1 display.
        /// </summary>
        public string StrRTD1
        {
            get
            {
                return _strRTD1;
            }

            set
            {
                // Text that does not parse in the user's culture is dropped and the previous value
                // kept, but the change is still raised so the view shows the kept value. Example:
                // with 5 stored, typing 5a leaves 5. Empty text is accepted and later saves RTD1
                // as null.
                if (string.IsNullOrWhiteSpace(value) || TryParseRtd(value, out double result))
                {
                    _strRTD1 = value;
                }
                RaisePropertyChanged(nameof(StrRTD1));
                // Validation runs even when the text was rejected, so the error reflects the value
                // actually kept.
                ValidateProperty(nameof(StrRTD1));
            }
        }

        /// <summary>
        /// Gets or sets the RTD2 display.
        /// </summary>
        public string StrRTD2
        {
            get
            {
                return _strRTD2;
            }

            set
            {
                // Same acceptance rule as StrRTD1: text that does not parse is ignored, but the
                // change is still raised and validated.
                if (string.IsNullOrWhiteSpace(value) || TryParseRtd(value, out double result))
                {
                    _strRTD2 = value;
                }
                RaisePropertyChanged(nameof(StrRTD2));
                ValidateProperty(nameof(StrRTD2));
            }
        }

        /// <summary>
        /// Gets or sets the RTD3 display.
        /// </summary>
        public string StrRTD3
        {
            get
            {
                return _strRTD3;
            }

            set
            {
                if (string.IsNullOrWhiteSpace(value) || TryParseRtd(value, out double result))
                {
                    _strRTD3 = value;
                }
                RaisePropertyChanged(nameof(StrRTD3));
                ValidateProperty(nameof(StrRTD3));
            }
        }

        /// <summary>
        /// Gets or sets the RTD4 display.
        /// </summary>
        public string StrRTD4
        {
            get
            {
                return _strRTD4;
            }

            set
            {
                if (string.IsNullOrWhiteSpace(value) || TryParseRtd(value, out double result))
                {
                    _strRTD4 = value;
                }
                RaisePropertyChanged(nameof(StrRTD4));
                ValidateProperty(nameof(StrRTD4));
            }
        }

        /// <summary>
        /// Gets or sets the string format of Life.
        /// </summary>
        public string StrLife
        {
            get
            {
                return _strLife;
            }

            set
            {
                // The typed text is normalised through RetreadTimesHelper and the result is
                // written straight to Life. ScrappedInspectionRecord must therefore be non-null
                // whenever StrLife is set, and the field shows the normalised number rather than
                // the typed text.
                byte? life = RetreadTimesHelper.GetFormattedRetreadTimes(value);
                _strLife = life?.ToString();
                ScrappedInspectionRecord.Life = life;
                RaisePropertyChanged("StrLife");
                ValidateProperty("StrLife");
            }
        }

        /// <summary>
        /// Gets or sets the fleet retreads.
        /// </summary>
        [RestorableState]
        public List<FleetRetread> FleetRetreads
        {
            get
            {
                return _fleetRetread;
            }

            private set
            {
                // Assigning a new list raises the change. NavigateToRegisterRetread adds to the
                // existing list and then assigns a sorted copy, so the picker refreshes.
                _fleetRetread = value;
                RaisePropertyChanged("FleetRetreads");
            }
        }

        /// <summary>
        /// Gets or sets the fleet_new tires.
        /// </summary>
        [RestorableState]
        public List<FleetNewTire> FleetNewTires
        {
            get
            {
                return _fleetNewTire;
            }

            private set
            {
                _fleetNewTire = value;
                RaisePropertyChanged("FleetNewTires");
            }
        }

        /// <summary>
        /// Gets or sets Damage.
        /// </summary>
        public IReadOnlyCollection<Damage> Damages
        {
            get
            {
                return _damages;
            }

            private set
            {
                // InsertNewScrappedInspection replaces this list with DownloadedDamages after each
                // insert.
                _damages = value;
                RaisePropertyChanged("Damages");
            }
        }

        /// <summary>
        /// Gets a copy of the downloaded Damages for the new inspection.
        /// </summary>
        public IReadOnlyCollection<Damage> DownloadedDamages
        {
            get
            {
                return _downloadedDamages;
            }

            private set
            {
                _downloadedDamages = value;
                RaisePropertyChanged("DownloadedDamages");
            }
        }

        /// <summary>
        /// Parsed from DotAge by dotHelper. SetDotAge copies it onto the record only at save time.
        /// </summary>
        public int? CurrentDotWeek { get; set; }

        /// <summary>
        /// SetDotAge adds DOT_YEAR_FROM to this value, so 19 is stored as 2019.
        /// </summary>
        public int? CurrentDotYear { get; set; }

        public string DotAgeError
        {
            get
            {
                return dotAgeError;
            }

            set
            {
                dotAgeError = value;
                RaisePropertyChanged("DotAgeError");
            }
        }

        public string DotAge
        {
            get
            {
                return dotAge;
            }

            set
            {
                // The value is stored even when it does not parse. dotHelper then splits it into
                // week, year and any parse error.
                SetProperty(ref dotAge, value);

                var (week, year, validationError) = dotHelper.ParseDotStringAsDateParts(DotAge, false);

                CurrentDotWeek = week;
                CurrentDotYear = year;
                // DotAgeError is set before validation because the DotAge rule checks that it is
                // empty. Afterwards, when there is no parse error, it takes whatever message the
                // validator recorded for DotAge.
                DotAgeError = validationError;

                ValidateProperty(nameof(DotAge));
                DotAgeError = string.IsNullOrEmpty(validationError) ? Errors[nameof(DotAge)] : validationError;
            }
        }

        /// <summary>
        /// This backing field is also passed by ref to SetOtherConditionsSelectedFlag, which
        /// bypasses the setter, so callers raise the change themselves.
        /// </summary>
        private string selectedOtherCondition;
        private string dotAge;

        public string SelectedOtherCondition
        {
            get
            {
                return selectedOtherCondition;
            }

            set
            {
                selectedOtherCondition = value;
                RaisePropertyChanged("SelectedOtherCondition");
            }
        }

        private string selectedOriginalMainRemovalReason;

        public string SelectedOriginalMainRemovalReason
        {
            get
            {
                return selectedOriginalMainRemovalReason;
            }

            set
            {
                SetProperty(ref selectedOriginalMainRemovalReason, value);
            }
        }

        /// <summary>
        /// Written by ref in the same way as selectedOtherCondition, so callers raise
        /// SelectedOriginalOtherCondition themselves.
        /// </summary>
        private string selectedOriginalOtherCondition;

        public string SelectedOriginalOtherCondition
        {
            get
            {
                return selectedOriginalOtherCondition;
            }

            private set
            {
                selectedOriginalOtherCondition = value;
                RaisePropertyChanged("SelectedOriginalOtherCondition");
            }
        }

        /// <summary>
        /// Gets name of the currently selected Damage.
        /// </summary>
        private string _selectedDamageName;
        public string SelectedDamageName
        {
            get
            {
                return _selectedDamageName;
            }

            private set
            {
                _selectedDamageName = value;
                RaisePropertyChanged("SelectedDamageName");
            }
        }

        /// <summary>
        /// Gets bind selected value for Damage dropdown.
        /// </summary>
        private int _selectedDamageId;
        /// <summary>
        /// Id of the chosen main condition. NavigateToScrappedInspectionPhotoPage passes it to the
        /// photo page.
        /// </summary>
        public int SelectedDamageId
        {
            get
            {
                return _selectedDamageId;
            }

            private set
            {
                _selectedDamageId = value;
                RaisePropertyChanged("SelectedDamageId");
            }
        }

        /// <summary>
        /// Gets bind selected value for Casing dropdown.
        /// </summary>
        private int _selectedCasingId;
        public int SelectedCasingId
        {
            get
            {
                return _selectedCasingId;
            }

            private set
            {
                _selectedCasingId = value;
                RaisePropertyChanged("SelectedCasingId");
            }
        }

        private FleetNewTire _selectedCasing;
        /// <summary>
        /// Gets selected casing.
        /// </summary>
        public FleetNewTire SelectedCasing
        {
            get
            {
                return _selectedCasing;
            }

            private set
            {
                _selectedCasing = value;
                // A non-null casing also updates the product name label. Null leaves the label for
                // the caller to clear.
                if (_selectedCasing != null)
                {
                    SelectedCasingProductName = _selectedCasing.ProductName;
                }
                RaisePropertyChanged("SelectedCasing");
            }
        }

        private FleetRetread _selectedRetread;
        /// <summary>
        /// Gets selected retread.
        /// </summary>
        public FleetRetread SelectedRetread
        {
            get
            {
                return _selectedRetread;
            }

            private set
            {
                _selectedRetread = value;
                // A non-null retread also updates the product name label, as SelectedCasing does.
                if (_selectedRetread != null)
                {
                    SelectedRetreadProductName = _selectedRetread.ProductName;
                }
                RaisePropertyChanged("SelectedRetread");
            }
        }

        /// <summary>
        /// Gets bind selected value for retread dropdown.
        /// </summary>
        private int _selectedRetreadId;
        public int SelectedRetreadId
        {
            get
            {
                return _selectedRetreadId;
            }

            private set
            {
                _selectedRetreadId = value;
                RaisePropertyChanged("SelectedRetreadId");
            }
        }

        private string _selectedCasingProductName;
        /// <summary>
        /// Gets or sets the selected casing product name.
        /// </summary>
        public string SelectedCasingProductName
        {
            get
            {
                return _selectedCasingProductName;
            }

            set
            {
                _selectedCasingProductName = value;
                RaisePropertyChanged("SelectedCasingProductName");
            }
        }

        private string _selectedRetreadProductName;
        /// <summary>
        /// Gets or sets the selected retread product name.
        /// </summary>
        public string SelectedRetreadProductName
        {
            get
            {
                return _selectedRetreadProductName;
            }

            set
            {
                _selectedRetreadProductName = value;
                RaisePropertyChanged("SelectedRetreadProductName");
            }
        }

        /// <summary>
        /// Gets a value indicating whether is photo availale.
        /// </summary>
        private bool _isPhotoAvailable;
        /// <summary>
        /// Follows the single ImagePath photo, set by ShowHideButton and Initialize. The photo list
        /// is tracked separately by IsAnyScrappedInspectionPhotos.
        /// </summary>
        public bool IsPhotoAvailable
        {
            get
            {
                return _isPhotoAvailable;
            }

            private set
            {
                _isPhotoAvailable = value;
                RaisePropertyChanged("IsPhotoAvailable");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is any scrapped_inspection photos.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is any scrapped_inspection photos; otherwise, <c>false</c>.
        /// </value>
        private bool _isAnyScrappedInspectionPhotos;
        /// <summary>
        /// Initialize counts every photo in the list. After the photo page returns, only photos not
        /// marked deleted count.
        /// </summary>
        public bool IsAnyScrappedInspectionPhotos
        {
            get
            {
                return _isAnyScrappedInspectionPhotos;
            }

            set
            {
                SetProperty(ref _isAnyScrappedInspectionPhotos, value);
            }
        }

        private ScannerCode currentScannerCode;
        /// <summary>
        /// Gets or sets the currentScannerCode.
        /// </summary>
        public ScannerCode CurrentScannerCode
        {
            get
            {
                return currentScannerCode;
            }

            set
            {
                // Only an actual change updates the record's ScannerCodeId, to the new code's Id
                // or to null. The record must exist whenever this property is set.
                if (SetProperty(ref currentScannerCode, value))
                {
                    ScrappedInspectionRecord.ScannerCodeId = currentScannerCode?.Id;
                }
            }
        }

        private bool isRFIDLocked;
        /// <summary>
        /// Gets or sets a value indicating whether this IsRFIDLocked
        /// </summary>
        public bool IsRFIDLocked
        {
            get
            {
                return isRFIDLocked;
            }

            set
            {
                // Unlocking undoes everything a scan filled in: casing, RFID hex and display text,
                // scanner code, serial number and DOT. Locking changes no data.
                // onRFIDStatusChanged fires in both cases.
                isRFIDLocked = value;
                if (!isRFIDLocked)
                {
                    SelectCasingValueById(null);
                    Rfid = null;
                    CurrentScannerCode = null;
                    RfidDisplayCode = null;
                    ScrappedInspectionRecord.ScannerCodeId = null;
                    ScrappedInspectionRecord.SerialNumber = null;
                    // Clearing DotAge goes through its setter, so the DOT parts and DOT error are
                    // recomputed for the empty value.
                    DotAge = null;
                    RaisePropertyChanged(nameof(ScrappedInspectionRecord));
                }

                onRFIDStatusChanged?.Invoke(null, null);
                RaisePropertyChanged(nameof(IsRFIDLocked));
            }
        }

        private string rfid;
        /// <summary>
        /// Gets or sets a value indicating whether this Rfid
        /// </summary>
        public string Rfid
        {
            get
            {
                return rfid;
            }

            set
            {
                // Hex code of the linked tag. Initialize loads it from the stored scanner code.
                SetProperty(ref rfid, value);
            }
        }

        private string rfidDisplayCode;
        /// <summary>
        /// Gets or sets a value indicating whether this RfidDisplayCode
        /// </summary>
        public string RfidDisplayCode
        {
            get
            {
                return rfidDisplayCode;
            }

            set
            {
                // Holds the raw code while a tag is typed or scanned, then the dash-separated
                // decimal form once PopulateScannerCodeDetails has parsed it.
                SetProperty(ref rfidDisplayCode, value);
            }
        }

        private bool showRFID;
        /// <summary>
        /// Gets or sets a value indicating whether this ShowRFID
        /// </summary>
        public bool ShowRFID
        {
            get
            {
                return showRFID;
            }

            // Follows the fleet's AllowRFID flag, set in Initialize.
            private set { SetProperty(ref showRFID, value); }
        }

        private bool showBarcode;
        /// <summary>
        /// Gets or sets a value indicating whether this ShowBarcode
        /// </summary>
        public bool ShowBarcode
        {
            get
            {
                return showBarcode;
            }

            // Follows the fleet's AllowBarcode flag, set in Initialize.
            private set { SetProperty(ref showBarcode, value); }
        }

        /// <summary>
        /// Filled from the navigation string in Initialize. It is 0 when the key is missing.
        /// </summary>
        public int FleetId { get; set; }

        public int DepotId { get; set; }

        /// <summary>
        /// Zero for a new inspection. Negative and positive ids both refer to existing records,
        /// with different delete rules in Initialize.
        /// </summary>
        public int InspectionId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is a new Inspection..
        /// </summary>
        public bool IsNewInspection { get; set; }

        /// <summary>
        /// Set to true after a successful update or insert.
        /// </summary>
        public bool IsFormSaved { get; set; }

        /// <summary>
        /// DepotRecord of Depot domain model
        /// </summary>
        public Depot DepotRecord
        {
            get
            {
                return _depot;
            }

            set
            {
                _depot = value;
                RaisePropertyChanged("DepotRecord");
            }
        }

        /// <summary>
        /// Gets the culture of the current user.
        /// </summary>
        public CultureInfo UserCultureInfo { get; }

        #endregion // Properties

        #region Fields
        private Depot _depot;
        private bool _IsSaveButtonEnabled;
        private bool _canDelete;
        /// <summary>
        /// Backing field of ScrappedInspectionRecord. StrLife, CurrentScannerCode and IsRFIDLocked
        /// write into it without a null check.
        /// </summary>
        private ScrappedInspection _scrappedInspectionRecord;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance is save button is enabled.
        /// </summary>
        public bool IsSaveButtonEnabled
        {
            get
            {
                return _IsSaveButtonEnabled;
            }

            set
            {
                // Also acts as a re-entry guard: SaveExistingScrappedInspection clears it for the
                // length of a save and restores it at the end.
                _IsSaveButtonEnabled = value;
                RaisePropertyChanged("IsSaveButtonEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is can delete.
        /// </summary>
        public bool CanDelete
        {
            get
            {
                return _canDelete;
            }

            private set
            {
                // Set in Initialize: true for positive ids while online and for negative ids,
                // false otherwise.
                _canDelete = value;
                RaisePropertyChanged("CanDelete");
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the scrapped_inspection record.
        /// </summary>
        [RestorableState]
        public ScrappedInspection ScrappedInspectionRecord
        {
            get
            {
                return _scrappedInspectionRecord;
            }

            set
            {
                // Whenever the record is replaced, the three photo commands are told to re-check
                // whether they can run.
                _scrappedInspectionRecord = value;
                RaisePropertyChanged("ScrappedInspectionRecord");

                this.TakePhotoCommand.RaiseCanExecuteChanged();
                this.TakePhotoFromLocalCommand.RaiseCanExecuteChanged();
                this.RemovePhotoCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets previous scrapped_inspection record. Use this property to access.
        /// </summary>
        [RestorableState]
        public static ScrappedInspection PreviousInspectionRecord { get; private set; }

        /// <summary>
        /// Is record updated..
        /// </summary>
        /// <param name="newScrappedInspection">Scrapped inspection to check</param>
        /// <returns>
        /// <c>true</c> Record updated
        /// <c>false</c> Invalid record
        /// </returns>
        private async Task<bool> IsModifiedRecords(ScrappedInspection newScrappedInspection)
        {
            bool isModified = false;

            var inspectionModel = new ScrappedInspection { FleetId = FleetId, FleetDepotId = DepotId };
            var oldScrappedInspection = (await _scrappedInspectionService.GetScrappedInspectionsAsync(FleetId))
                .FirstOrDefault(p => p.Id == InspectionId);

            if (oldScrappedInspection != null)
            {
                inspectionModel = oldScrappedInspection;

                if (inspectionModel.IsPhotoAvailable)
                {
                    IsPhotoAvailable = true;
                }

                if (inspectionModel.IsPhotoAvailable && inspectionModel.Id > 0 && string.IsNullOrEmpty(inspectionModel.ImagePath))
                {
                    inspectionModel.ImagePath = await _scrappedInspectionService.GetScrappedInspectionPhotoAysnc(inspectionModel.Id);
                }
            }

            if (inspectionModel != null)
            {
                if (!(inspectionModel.TireNumber == newScrappedInspection.TireNumber
                    && inspectionModel.DamageId == newScrappedInspection.DamageId
                    && inspectionModel.InspectionDateTime == newScrappedInspection.InspectionDateTime
                    && inspectionModel.FleetNewTireId == newScrappedInspection.FleetNewTireId
                    && inspectionModel.FleetRetreadId == newScrappedInspection.FleetRetreadId
                    && inspectionModel.RTD1 == newScrappedInspection.RTD1
                    && inspectionModel.RTD2 == newScrappedInspection.RTD2
                    && inspectionModel.RTD3 == newScrappedInspection.RTD3
                    && inspectionModel.RTD4 == newScrappedInspection.RTD4
                    && inspectionModel.IsRegrooved == newScrappedInspection.IsRegrooved
                    && inspectionModel.IsRetreadable == newScrappedInspection.IsRetreadable
                    && inspectionModel.IsPhotoAvailable == newScrappedInspection.IsPhotoAvailable
                    && inspectionModel.Life == newScrappedInspection.Life
                    && inspectionModel.Comment == newScrappedInspection.Comment
                    && inspectionModel.Dotweek == newScrappedInspection.Dotweek
                    && inspectionModel.Dotyear == newScrappedInspection.Dotyear))
                {
                    isModified = true;
                }
            }

            return isModified;
        }

        /// <summary>
        /// Treats the record as changed when any field differs from a blank one: a tire number or
        /// casing text is present, an id or depth is above 0, a photo is flagged, Life is positive,
        /// or a DOT part differs from the values parsed from DotAge.
        /// </summary>
        private bool IsModifiedNewRecord(ScrappedInspection scrappedInspection)
        {
            bool isModified = false;

            if (!string.IsNullOrEmpty(scrappedInspection.TireNumber)
                || ((scrappedInspection.DamageId != null && scrappedInspection.DamageId > 0)
                || (scrappedInspection.FleetRetreadId != null && scrappedInspection.FleetRetreadId > 0)
                || (scrappedInspection.FleetNewTireId > 0)
                || (scrappedInspection.RTD1 != null && scrappedInspection.RTD1 > 0)
                || (scrappedInspection.RTD2 != null && scrappedInspection.RTD2 > 0)
                || (scrappedInspection.RTD3 != null && scrappedInspection.RTD3 > 0)
                || (scrappedInspection.RTD4 != null && scrappedInspection.RTD4 > 0)
                || (scrappedInspection.IsPhotoAvailable)
                || (scrappedInspection.Life != null && scrappedInspection.Life > 0)
                || (!string.IsNullOrEmpty(scrappedInspection.Casing))
                || (scrappedInspection.Dotweek != CurrentDotWeek)
                || (scrappedInspection.Dotyear != CurrentDotYear)))
            {
                isModified = true;
            }

            return isModified;
        }
        #endregion // Properties

        #region DelegateCommands
        /// <summary>
        /// Saves the existing scrapped_inspection.
        /// </summary>
        public async void SaveExistingScrappedInspection()
        {
            // CanSave only checks IsSaveButtonEnabled, so a second tap while a save is running is
            // ignored.
            if (CanSave())
            {
                if (!IsSaveButtonEnabled)
                {
                    return;
                }

                // The button is disabled before the first await, so a save cannot start twice.
                // Every path that returns normally enables it again.
                IsSaveButtonEnabled = false;
                IsLoading = true;

                // New inspections take the insert path, which resets the page afterwards. Existing
                // inspections are updated in place.
                if (IsNewInspection)
                {
                    await InsertNewScrappedInspection();
                }
                else
                {
                    // Page-level rules run first. If any rule fails, nothing is saved and the
                    // method ends with the button enabled again.
                    ValidateAllProperties();

                    if (!HasErrors)
                    {
                        if (ScrappedInspectionRecord == null)
                        {
                            IsLoading = false;
                            IsSaveButtonEnabled = true;
                            return;
                        }

                        // DOT and tread depths live only in the text properties until this point.
                        // They must be copied onto the record before its own validation and the
                        // save.
                        SetDotAge(ScrappedInspectionRecord);
                        SetRtdValues(ScrappedInspectionRecord);
                        // A set ImagePath is moved into the app's local photo folder and the
                        // returned path is stored. An empty path marks the record as having no
                        // photo.
                        if (!string.IsNullOrEmpty(ScrappedInspectionRecord.ImagePath))
                        {
                            ScrappedInspectionRecord.ImagePath = await this.MoveToLocalFolder(ScrappedInspectionRecord.ImagePath, ScrappedInspectionRecord.Id);
                            ScrappedInspectionRecord.IsPhotoAvailable = true;
                        }
                        else
                        {
                            ScrappedInspectionRecord.IsPhotoAvailable = false;
                        }

                        // The record's own ValidateProperties is a second check. When it fails,
                        // the save is skipped without a message.
                        if (ScrappedInspectionRecord.ValidateProperties())
                        {
                            // A retread needs a Life of at least 1, or the save stops with the
                            // RetreadLife message. For a non-retread, Life is reset through
                            // StrLife and the retread id is cleared.
                            if (ScrappedInspectionRecord.IsRetread.HasValue)
                            {
                                if (ScrappedInspectionRecord.IsRetread.Value)
                                {
                                    if (ScrappedInspectionRecord.Life == null || ScrappedInspectionRecord.Life <= 0)
                                    {
                                        IsLoading = false;
                                        await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("SaveError"), ResourceLoader.GetString("RetreadLife"));
                                        IsSaveButtonEnabled = true;
                                        return;
                                    }
                                }
                                else
                                {
                                    StrLife = null;
                                    ScrappedInspectionRecord.FleetRetreadId = null;
                                }
                            }
                            else
                            {
                                StrLife = null;
                                ScrappedInspectionRecord.FleetRetreadId = null;
                            }

                            // Stamps the record with the id of the device doing the save.
                            ScrappedInspectionRecord.DeviceId = _platformService.GetDeviceId();

                            IsLoading = true;
                            // Conditions are merged rather than replaced, so stored rows keep
                            // their objects and deselected rows are sent marked as deleted.
                            this.UpdateSelectedScrappedInspectionConditions(ScrappedInspectionRecord);

                            // Photos are moved to local storage and their condition links pruned
                            // before the record is saved.
                            await UpdateScrappedInspectionPhotoAssociatedConditions();
                            // A new or changed scanner code is written before the record that
                            // refers to it.
                            await SaveScannerCode();

                            if (await _scrappedInspectionService.SaveScrappedInspectionAsync(ScrappedInspectionRecord))
                            {
                                IsFormSaved = true;
                                IsLoading = false;
                                // Focus goes back to RTD1 so the next gauge reading starts a new
                                // set.
                                ResetRTDFocus();
                                await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("OOSTASaveSuccessTitle"), "");
                            }
                            else
                            {
                                IsLoading = false;
                                await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("SaveError"), "");
                            }
                        }
                    }
                }

                IsLoading = false;
                IsSaveButtonEnabled = true;
            }
        }

        /// <summary>
        /// A write happens only for a negative Id or when PopulateScannerCodeDetails has set
        /// IsUpdated. Other codes are left alone.
        /// </summary>
        private async Task SaveScannerCode()
        {
            if (CurrentScannerCode != null)
            {
                if (CurrentScannerCode.Id < 0 || CurrentScannerCode.IsUpdated)
                {
                    await _scrappedInspectionService.SaveScannerCodeAsync(CurrentScannerCode);
                }
            }
        }

        /// <summary>
        /// Merge example: stored rows (damage 5, category 1) and (8, 2) with selections (5, 1) and
        /// (9, 1) keep row (5, 1), mark (8, 2) as deleted and append a new row (9, 1). Rows match
        /// only when both damage and category agree.
        /// </summary>
        private void UpdateSelectedScrappedInspectionConditions(ScrappedInspection scrappedInspectionRecord)
        {
            var selectedConditions = this.GetSelectedScrappedInspectionConditions();

            // With no stored rows, the selection is used as it is. The collection must not be
            // null, since Any is called on it.
            if (!scrappedInspectionRecord.ScrappedInspectionConditions.Any())
            {
                scrappedInspectionRecord.ScrappedInspectionConditions = selectedConditions;
                return;
            }

            var existingConditions = scrappedInspectionRecord.ScrappedInspectionConditions.ToList();
            // Every stored row starts out deleted and is revived only if it is still selected.
            existingConditions.ForEach(condition => condition.IsDeleted = true);
            var newConditions = new List<ScrappedInspectionCondition>();

            foreach (var selectedCondition in selectedConditions)
            {
                var matchingCondition = existingConditions
                    .FirstOrDefault(condition => (condition.DamageId == selectedCondition.DamageId)
                                                && (condition.Category == selectedCondition.Category));

                if (matchingCondition == null)
                {
                    newConditions.Add(selectedCondition);
                }
                else
                {
                    matchingCondition.IsDeleted = false;
                }
            }

            existingConditions.AddRange(newConditions);
            scrappedInspectionRecord.ScrappedInspectionConditions = existingConditions;
        }

        /// <summary>
        /// Determines whether this instance can save.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance can save; otherwise, <c>false</c>.
        /// </returns>
        private bool CanSave()
        {
            return IsSaveButtonEnabled;
        }

        /// <summary>
        /// Moves to local folder.
        /// </summary>
        /// <returns>The to local folder.</returns>
        /// <param name="imagePath">Image path.</param>
        /// <param name="id">Identifier.</param>
        private async Task<string> MoveToLocalFolder(string imagePath, int id)
        {
            // Returns the path given back by the service, which replaces the caller's path.
            return await _scrappedInspectionService.MoveToLocalInspectionDetailPhotoAsync(imagePath, id);
        }

        /// <summary>
        /// Called only from SaveExistingScrappedInspection, which restores IsLoading and the save
        /// button after this method returns on any path.
        /// </summary>
        private async Task InsertNewScrappedInspection()
        {
            if (ScrappedInspectionRecord == null)
            {
                return;
            }

            this.IsLoading = true;

            bool success = false;
            this.ValidateAllProperties();
            var errors = this.Errors;
            if (!this.HasErrors)
            {
                // A retread without a positive Life stops the insert with the RetreadLife message.
                // Non-retreads are stored with Life 0 and no retread id.
                if (ScrappedInspectionRecord.IsRetread.HasValue && ScrappedInspectionRecord.IsRetread.Value)
                {
                    if (ScrappedInspectionRecord.Life == null
                        || ScrappedInspectionRecord.Life <= 0)
                    {
                        IsLoading = false;

                        await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("SaveError"),
                            ResourceLoader.GetString("RetreadLife"));

                        return;
                    }
                }
                else
                {
                    ScrappedInspectionRecord.Life = 0;
                    ScrappedInspectionRecord.FleetRetreadId = null;
                }

                // As in the update path, the DOT and tread depth text must be copied onto the
                // record before it is stored.
                SetDotAge(ScrappedInspectionRecord);
                SetRtdValues(ScrappedInspectionRecord);

                if (!string.IsNullOrEmpty(ScrappedInspectionRecord.ImagePath))
                {
                    ScrappedInspectionRecord.ImagePath = await this.MoveToLocalFolder(ScrappedInspectionRecord.ImagePath, ScrappedInspectionRecord.Id);
                    ScrappedInspectionRecord.IsPhotoAvailable = true;
                }
                else
                {
                    ScrappedInspectionRecord.IsPhotoAvailable = false;
                }

                ScrappedInspectionRecord.DeviceId = _platformService.GetDeviceId();
                // A new record has no stored condition rows, so the selection is assigned directly
                // without a merge.
                ScrappedInspectionRecord.ScrappedInspectionConditions = GetSelectedScrappedInspectionConditions();
                await this.UpdateScrappedInspectionPhotoAssociatedConditions();
                await SaveScannerCode();

                if (await _scrappedInspectionService.InserScrappedtInspectionAsync(ScrappedInspectionRecord))
                {
                    // Save the photos to the album.
                    if (ScrappedInspectionRecord.ScrappedInspectionPhotos != null)
                    {
                        // Each photo is also copied to the device album. Its name is the
                        // upper-cased depot name, an underscore and the inspection date formatted
                        // by UtcDateForIncrementalSync.ToFileNameString.
                        foreach (var photo in ScrappedInspectionRecord.ScrappedInspectionPhotos)
                        {
                            var date = Convert.ToDateTime(ScrappedInspectionRecord.InspectionDate);
                            string inspectionName = DepotRecord.Name + "_" + UtcDateForIncrementalSync.ToFileNameString(date);
                            await _platformService.SaveInspectionsPhotoToPhotoAlbam(photo.PhotoPath, Module.ScrappedTireInspection, inspectionName);
                        }
                    }

                    success = true;

                    IsLoading = false;
                    IsFormSaved = true;
                    await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("OOSTASaveSuccessTitle"), "");
                }
                else
                {
                    IsLoading = false;

                    await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("SaveError"), "");
                }
            }
            else
            {
                this.IsLoading = false;
            }

            // After a successful insert, the page is reset for the next tire: a fresh record with
            // the same inspection date and group replaces the saved one, and every mirror property
            // is cleared.
            if (success)
            {
                IsLoading = true;

                var inspectionDateTime = ScrappedInspectionRecord.InspectionDateTime;
                var newTire = new ScrappedInspection { FleetDepotId = DepotId, FleetId = FleetId, IsRegrooved = false, IsRetreadable = false, InspectionDateTime = inspectionDateTime, CreatedDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day), CreatedBy = _accountService.CurrentUser.UserName, LastUpdateDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day), LastUpdateBy = _accountService.CurrentUser.UserName, ImagePath = null, IsPhotoAvailable = false, DamageId = null, DamageName = null };

                // The new record is assigned first because IsRetreadOn, StrLife, DotAge,
                // CurrentScannerCode and IsRFIDLocked write into ScrappedInspectionRecord.
                // Assigning it first means these resets leave the saved object untouched.
                this.ScrappedInspectionRecord = newTire;
                this.SetScrappedInspectionGroupDetails(this.ScrappedInspectionRecord);

                // Damages are restored from the copy taken in Initialize.
                this.Damages = this.DownloadedDamages;
                this.SelectedDamageId = 0;
                this.SelectedDamageName = string.Empty;
                this.SelectedOtherCondition = string.Empty;
                this.SelectedOriginalMainRemovalReason = string.Empty;
                this.SelectedOriginalOtherCondition = string.Empty;
                this.SelectedCasingId = 0;
                this.SelectedCasing = null;
                this.SelectedRetreadProductName = string.Empty;
                this.SelectedCasingProductName = string.Empty;
                this.SelectedRetreadId = 0;
                this.SelectedRetread = null;
                this.IsRetreadOn = false;
                this.StrLife = string.Empty;
                this.DotAge = null;
                this.StrRTD1 = string.Empty;
                this.StrRTD2 = string.Empty;
                this.StrRTD3 = string.Empty;
                this.StrRTD4 = string.Empty;

                ResetRTDFocus();
                // Both condition lists have their IsSelected flags cleared, so the next record
                // starts with no other conditions.
                ResetOtherCoditionsSeletedFlag(this.otherConditions);
                ResetOtherCoditionsSeletedFlag(this.originalOtherConditions);
                this.IsAnyScrappedInspectionPhotos = false;
                this.CurrentScannerCode = null;
                this.Rfid = null;
                this.RfidDisplayCode = null;
                // Unlocking also clears the casing and all RFID-filled fields through the
                // IsRFIDLocked setter.
                IsRFIDLocked = false;
                AllowUnreadableId = false;

                if (IsNewInspection)
                {
                    onSaveSucceed?.Invoke(this, EventArgs.Empty);
                }

                IsLoading = false;
            }
        }

        /// <summary>
        /// Deletes the scrapped_inspection.
        /// </summary>
        private async void DeleteScrappedInspection()
        {
            // Deletes the record with this id through the service and shows the result. The page
            // stays open in both cases.
            int id = this.ScrappedInspectionRecord.Id;

            if (await _scrappedInspectionService.DeleteScrappedInspectionAsync(id))
            {
                await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("DeleteSuccessful"), "");
            }
            else
            {
                await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("DeleteError"), "");
            }
        }

        /// <summary>
        /// Takes the photo.
        /// </summary>
        private async void TakePhoto()
        {
        }

        /// <summary>
        /// Takes the photo from local.
        /// </summary>
        private void TakePhotoFromLocal()
        {
            // Only refreshes IsPhotoAvailable from the current ImagePath.
            ShowHideButton(ScrappedInspectionRecord.ImagePath);
        }

        /// <summary>
        /// Removes the photo.
        /// </summary>
        public void RemovePhoto()
        {
            // The path is set to empty rather than null. Both count as no photo in the save paths
            // and in ShowHideButton.
            ScrappedInspectionRecord.ImagePath = "";
            ScrappedInspectionRecord.IsPhotoAvailable = false;
            ShowHideButton(ScrappedInspectionRecord.ImagePath);
        }

        /// <summary>
        /// Setting the photo
        /// </summary>
        /// <param name="imagePath">Image path.</param>
        public void setPhoto(string imagePath)
        {
            // Null or empty paths are ignored, so this method can add or replace a photo but never
            // remove one.
            if (imagePath != null && imagePath != "")
            {
                ScrappedInspectionRecord.ImagePath = imagePath;
                ScrappedInspectionRecord.IsPhotoAvailable = true;
                ShowHideButton(ScrappedInspectionRecord.ImagePath);
            }
        }

        /// <summary>
        /// Shows the hide button.
        /// </summary>
        /// <param name="imagePath">Image path.</param>
        private void ShowHideButton(string imagePath)
        {
            // True only when a record exists and the path has non-blank text.
            IsPhotoAvailable = ScrappedInspectionRecord != null &&
                !string.IsNullOrWhiteSpace(imagePath);
        }

        public static string GetPhotoPath(string photoFilename)
        {
            return $"ms-appdata:///temp/images/ScrappedInspections/{photoFilename}";
        }
        #endregion

        private void UnsubscribeBluetoothReceivedMessage()
        {
            if (bluetoothtoken != null)
            {
                _messenger.Unsubscribe<BluetoothMessageReceived>(bluetoothtoken);
                bluetoothtoken = null;
            }
        }

        private void ResetOtherCoditionsSeletedFlag(IReadOnlyCollection<Condition> otherConditions)
        {
            if (otherConditions != null)
            {
                // Flags are set on the condition objects themselves; ToList is used only to get
                // ForEach.
                otherConditions.ToList().ForEach(condition => condition.IsSelected = false);
            }
        }

        private void SetOtherConditionsSelectedFlag(IReadOnlyCollection<Condition> otherConditions, IEnumerable<ISelectable> selectedList, ref string selectedConditionText)
        {
            // Replaces the selection with the picker result: all flags are cleared, each returned
            // id found in the list is flagged, and the text joins their names. The text is written
            // through a ref to a backing field, so callers raise the property change.
            selectedConditionText = string.Empty;

            // With a null or empty list, only the text is cleared.
            if (otherConditions == null || !otherConditions.Any())
            {
                return;
            }

            this.ResetOtherCoditionsSeletedFlag(otherConditions);

            foreach (var selectedItem in selectedList)
            {
                var selectedCondition = otherConditions.FirstOrDefault(c => c.Id == selectedItem.Id);
                if (selectedCondition != null)
                {
                    selectedCondition.IsSelected = true;
                    // Names are appended with a leading separator. For A and B this builds ", A,
                    // B", and the step below removes the first comma and trims the result to "A,
                    // B".
                    selectedConditionText = selectedConditionText + ", " + selectedCondition.DisplayName;
                }
            }

            // Any on a string checks for at least one character.
            if (selectedConditionText.Any())
            {
                selectedConditionText = selectedConditionText.Remove(0, 1).TrimStart();
            }
        }

        private void SetOtherConditionsSelectedFlag(IReadOnlyCollection<Condition> otherConditions, IEnumerable<ScrappedInspectionCondition> selectedConditions, ref string selectedConditionText)
        {
            // Same as the picker version, but stored rows are matched on DamageId. With no rows it
            // returns after clearing the text, leaving the flags as they were.
            selectedConditionText = string.Empty;

            if (otherConditions == null || !otherConditions.Any())
            {
                return;
            }

            if (selectedConditions == null || !selectedConditions.Any())
            {
                return;
            }

            this.ResetOtherCoditionsSeletedFlag(otherConditions);

            foreach (var selectedItem in selectedConditions)
            {
                var selectedCondition = otherConditions.FirstOrDefault(c => c.Id == selectedItem.DamageId);
                if (selectedCondition != null)
                {
                    selectedCondition.IsSelected = true;
                    selectedConditionText = selectedConditionText + ", " + selectedCondition.DisplayName;
                }
            }

            if (selectedConditionText.Any())
            {
                selectedConditionText = selectedConditionText.Remove(0, 1).TrimStart();
            }
        }

        private void SetScrappedInspectionGroupDetails(ScrappedInspection scrappedInspection)
        {
            // With no group, both the group id and InspectionDateTime become null, overwriting any
            // date already on the record.
            scrappedInspection.ScrappedInspectionGroupId = this.scrappedInspectionGroup?.Id;
            scrappedInspection.InspectionDateTime = this.scrappedInspectionGroup?.Date;
        }

        private IEnumerable<ScrappedInspectionCondition> GetSelectedScrappedInspectionConditions()
        {
            // Category 1 rows come from otherConditions and category 2 rows from
            // originalOtherConditions, each using the condition's Id as DamageId.
            // UpdateSelectedScrappedInspectionConditions and
            // PopulateScrappedInspectionOtherConditions match on these category numbers.
            var selectedScrappedInspectionConditions = new List<ScrappedInspectionCondition>();

            var selectedOtherConditionCategoryOne = this.otherConditions.Where(condition => condition.IsSelected);
            foreach (var condition in selectedOtherConditionCategoryOne)
            {
                selectedScrappedInspectionConditions.Add(
                    new ScrappedInspectionCondition
                    {
                        DamageId = condition.Id,
                        Category = 1
                    });
            }

            var selectedOtherConditionCategoryTwo = this.originalOtherConditions.Where(condition => condition.IsSelected);
            foreach (var condition in selectedOtherConditionCategoryTwo)
            {
                selectedScrappedInspectionConditions.Add(
                    new ScrappedInspectionCondition
                    {
                        DamageId = condition.Id,
                        Category = 2
                    });
            }

            return selectedScrappedInspectionConditions;
        }

        private void PopulateScrappedInspectionOtherConditions(ScrappedInspection scrappedInspectionRecord)
        {
            // Splits the record's rows by category and flags the matching conditions. Both texts
            // are written through their backing fields, so their changes are raised here by hand.
            if (scrappedInspectionRecord?.ScrappedInspectionConditions?.Any() == true)
            {
                var conditionsCategoryOne = scrappedInspectionRecord.ScrappedInspectionConditions.Where(condition => condition.Category == 1);
                var conditionsCategoryTwo = scrappedInspectionRecord.ScrappedInspectionConditions.Where(condition => condition.Category == 2);

                this.SetOtherConditionsSelectedFlag(this.otherConditions, conditionsCategoryOne, ref selectedOtherCondition);
                this.SetOtherConditionsSelectedFlag(this.originalOtherConditions, conditionsCategoryTwo, ref selectedOriginalOtherCondition);
                RaisePropertyChanged("SelectedOtherCondition");
                RaisePropertyChanged("SelectedOriginalOtherCondition");
            }
        }

        private async Task CheckRequiredUserPermissions()
        {
            // A user without a role sees neither the other details nor the serial number field.
            if (!_accountService.CurrentUser.RoleId.HasValue)
            {
                CanViewOtherDetails = false;
                CanViewSerialNumberField = false;
                return;
            }

            var features = await _accountService.GetUserRoleFeatureByRoleIdAsync(_accountService.CurrentUser.RoleId.Value);

            // Each flag comes from its feature key, matched case-insensitively. A missing feature
            // or a null list means not allowed.
            CanViewOtherDetails = features?.FirstOrDefault(feature => feature.Key.Equals("FleetAudit.OutSvcTire.ViewOtherDetails", StringComparison.OrdinalIgnoreCase))?.IsAllowed ?? false;
            CanViewSerialNumberField = features?.FirstOrDefault(feature => feature.Key.Equals("FleetAudit.OutSvcTire.SerialNumber.View", StringComparison.OrdinalIgnoreCase))?.IsAllowed ?? false;
        }

        private async Task NavigateToScrappedInspectionPhotoPage()
        {
            // Photos already marked deleted are hidden from the photo page and appended to its
            // result afterwards, so their deletion stays on the record. Example: with P1 kept and
            // P2 deleted, the page gets P1 and returns P1 and P3, and the record ends with P1, P3
            // and P2.
            var deletedPhotos = this.ScrappedInspectionRecord.ScrappedInspectionPhotos?.Where(photo => photo.IsDeleted)?.ToList() ??
                                new List<ScrappedInspectionPhoto>();

            var scrappedInspectionPhotos = ScrappedInspectionRecord.ScrappedInspectionPhotos?.Except(deletedPhotos);
            // Besides the photos, the photo page gets the record id, the main condition id and the
            // selected main and category 1 conditions.
            ScrappedInspectionPhotoArgs args = new ScrappedInspectionPhotoArgs(ScrappedInspectionRecord.Id, scrappedInspectionPhotos, this.SelectedDamageId, this.GetSelectedMainAndOtherConditions());
            var resultScrappedInspectionPhotos = await navigationService.Navigate<ScrappedInspectionPhotoViewModel, ScrappedInspectionPhotoArgs, IEnumerable<ScrappedInspectionPhoto>>(args);

            if (deletedPhotos.Any())
            {
                resultScrappedInspectionPhotos = resultScrappedInspectionPhotos.Concat(deletedPhotos);
            }

            ScrappedInspectionRecord.ScrappedInspectionPhotos = resultScrappedInspectionPhotos;

            // Only photos not marked deleted count toward the flag.
            IsAnyScrappedInspectionPhotos = ScrappedInspectionRecord.ScrappedInspectionPhotos
                .Any(photo => !photo.IsDeleted);
        }

        private IEnumerable<Damage> GetSelectedMainAndOtherConditions()
        {
            // Returns the main condition followed by each selected category 1 condition as Damage
            // objects; category 2 is not included. A damage chosen as both main and other
            // condition appears twice.
            var allConditions = new List<Damage>();
            var selectedConditionCategoryOne = this.Damages.FirstOrDefault(damage => damage.Id == this.ScrappedInspectionRecord.DamageId);
            // First requires each selected condition's id to exist in Damages. Both lists come
            // from the same load in Initialize.
            var otherSelectedConditionCategoryOne = this.otherConditions.Where(condition => condition.IsSelected).Select(condition => this.Damages.First(damage => damage.Id == condition.Id));
            if (selectedConditionCategoryOne != null)
            {
                allConditions.Add(selectedConditionCategoryOne);
            }

            if (otherSelectedConditionCategoryOne.Any())
            {
                allConditions.AddRange(otherSelectedConditionCategoryOne);
            }

            return allConditions;
        }

        private async Task UpdateScrappedInspectionPhotoAssociatedConditions()
        {
            // Nothing to do when the record has no photo list or an empty one.
            if (this.ScrappedInspectionRecord.ScrappedInspectionPhotos == null || !this.ScrappedInspectionRecord.ScrappedInspectionPhotos.Any())
            {
                return;
            }

            // Runs before each save. Every photo with a path is moved to the local folder, and
            // each photo condition whose damage is no longer among the main or selected category 1
            // conditions is marked deleted, with its photo flagged as updated. Example: a photo
            // linked to damages 5 and 8 while only 5 is selected loses its link to 8.
            var selectedConditions = this.GetSelectedMainAndOtherConditions();

            foreach (var scrappedInspectionPhoto in this.ScrappedInspectionRecord.ScrappedInspectionPhotos)
            {
                if (!string.IsNullOrEmpty(scrappedInspectionPhoto.PhotoPath))
                {
                    scrappedInspectionPhoto.PhotoPath = await MoveToLocalFolder(scrappedInspectionPhoto.PhotoPath, scrappedInspectionPhoto.Id);
                }

                if (scrappedInspectionPhoto.ScrappedInspectionPhotoConditions != null && scrappedInspectionPhoto.ScrappedInspectionPhotoConditions.Any())
                {
                    // Rows already marked deleted are skipped, so only live links are checked.
                    foreach (var photoCondition in scrappedInspectionPhoto.ScrappedInspectionPhotoConditions.Where(c => !c.IsDeleted))
                    {
                        if (!selectedConditions.Any(c => c.Id == photoCondition.DamageId))
                        {
                            photoCondition.IsDeleted = true;
                            scrappedInspectionPhoto.IsUpdated = true;
                        }
                    }
                }
            }
        }

        private void SetDotAge(ScrappedInspection scrappedInspection)
        {
            // Copies the parsed DOT parts onto the record. The year is stored in four digits, so
            // CurrentDotYear 19 becomes 2019, and null stays null.
            scrappedInspection.Dotweek = CurrentDotWeek;
            scrappedInspection.Dotyear = CurrentDotYear == null ? null as int? : DOT_YEAR_FROM + CurrentDotYear;
        }

        private void SetRtdValues(ScrappedInspection scrappedInspection)
        {
            // All four depths are reset first, so a field that is empty or does not parse saves as
            // null rather than keeping an old value.
            scrappedInspection.RTD1 = null;
            scrappedInspection.RTD2 = null;
            scrappedInspection.RTD3 = null;
            scrappedInspection.RTD4 = null;
            if (TryParseRtd(StrRTD1, out var parsedValue))
            {
                scrappedInspection.RTD1 = parsedValue;
            }

            if (TryParseRtd(StrRTD2, out parsedValue))
            {
                scrappedInspection.RTD2 = parsedValue;
            }

            if (TryParseRtd(StrRTD3, out parsedValue))
            {
                scrappedInspection.RTD3 = parsedValue;
            }

            if (TryParseRtd(StrRTD4, out parsedValue))
            {
                scrappedInspection.RTD4 = parsedValue;
            }
        }

        public void SetComputeTreadDepth(string rtdField)
        {
            // Rewrites one tread depth field in the format service's format, given the field's
            // property name. Text that does not parse is left as typed. Any other name throws
            // NotImplementedException.
            switch (rtdField)
            {
                case nameof(StrRTD1):
                    if (TryParseRtd(StrRTD1, out var parsedValue))
                    {
                        StrRTD1 = _treadDepthFormatService.ToFormattedString(parsedValue, UserCultureInfo);
                    }

                    break;

                case nameof(StrRTD2):
                    if (TryParseRtd(StrRTD2, out parsedValue))
                    {
                        StrRTD2 = _treadDepthFormatService.ToFormattedString(parsedValue, UserCultureInfo);
                    }

                    break;

                case nameof(StrRTD3):
                    if (TryParseRtd(StrRTD3, out parsedValue))
                    {
                        StrRTD3 = _treadDepthFormatService.ToFormattedString(parsedValue, UserCultureInfo);
                    }

                    break;

                case nameof(StrRTD4):
                    if (TryParseRtd(StrRTD4, out parsedValue))
                    {
                        StrRTD4 = _treadDepthFormatService.ToFormattedString(parsedValue, UserCultureInfo);
                    }

                    break;

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Try to parse RTD value into double value.
        /// </summary>
        /// <param name="value">May be in 32nds or mm format.</param>
        /// <param name="result">Out parameter containing the result.</param>
        /// <returns>Returns true if RTD parse is successful.</returns>
        private bool TryParseRtd(string value, out double result)
        {
            // AllowDecimalPoint alone rejects signs, surrounding spaces and group separators. With
            // a comma-decimal culture, 5,5 parses as 5.5, while -1 and " 5" fail.
            return double.TryParse(value, NumberStyles.AllowDecimalPoint, UserCultureInfo, out result);
        }

        private void ConfigureValidationRules()
        {
            // Registers the page's field rules. The lambdas read ScrappedInspectionRecord and the
            // text properties when validation runs, not now. Any exception during registration is
            // logged and rethrown.
            try
            {
                string requiredResource = ResourceLoader.GetString("Message_FS_Required");
                string greaterThanInspectionDate = ResourceLoader.GetString("NotEarilerThen") + " " + ResourceLoader.GetString("InspectionDate");
                string invalidCommentLength = ResourceLoader.GetString("ErrorUntrackedInspectionCommentsInvalidLength");
                string invalidTireNumberLength = ResourceLoader.GetString("TireNumberInvalidLength");
                string invalidRtdValue = ResourceLoader.GetString("InvalidRTDValue");
                string demountMustBeAfterFirstMountDate = ResourceLoader.GetString("NotLaterThen") + " " + ResourceLoader.GetString("FirstMountDate") + " or " + greaterThanInspectionDate;
                string firstMountDateMustBeGreaterOrEqualToInspectionDate = greaterThanInspectionDate;
                // The range messages spell out the same bounds used by the range rules further
                // down.
                string removalLifeDistanceMessage = ResourceLoader.GetString("RemovalLifeDistance") + ": " + ResourceLoader.GetString("MustBeBetween") + " 0 - 1000000";
                string removalLifeHoursMessage = ResourceLoader.GetString("RemovalLifeHours") + ": " + ResourceLoader.GetString("MustBeBetween") + " 0 - 100000";


                Validator.AddRequiredRule(() => ScrappedInspectionRecord.InspectionDateTime, requiredResource);
                // The tire number rule passes when any one identifier is present, as
                // ValidateTireId decides, and shows the required message otherwise.
                Validator.AddValidationRule(() => ScrappedInspectionRecord.TireNumber, () => ValidateTireId(), requiredResource);
                Validator.AddRequiredRule(() => ScrappedInspectionRecord.DamageId, requiredResource);
                Validator.AddRequiredRule(() => ScrappedInspectionRecord.DamageName, requiredResource);
                Validator.AddRequiredRule(() => ScrappedInspectionRecord.CreatedBy, requiredResource);
                Validator.AddRequiredRule(() => ScrappedInspectionRecord.LastUpdateBy, requiredResource);
                Validator.AddRequiredRule(() => ScrappedInspectionRecord.CreatedDateTime, requiredResource);
                Validator.AddRequiredRule(() => ScrappedInspectionRecord.LastUpdateDateTime, requiredResource);
                // Caps the comment at 200 characters.
                Validator.StringLengthRule(() => ScrappedInspectionRecord.Comment, 200, invalidCommentLength);
                Validator.StringLengthRule(() => ScrappedInspectionRecord.TireNumber, MAX_TIRE_ID_LENGTH, invalidTireNumberLength);
                Validator.RequiredIffWithRangeRule(() => ScrappedInspectionRecord.FleetNewTireId, requiredResource);
                AddValidationRule(() => StrLife, () => this.ValidateLife(), requiredResource);
                AddValidationRule(() => ScrappedInspectionRecord.FleetRetreadId, () => this.ValidateFleetRetread(), requiredResource);
                // The depth rules check the text, because the record's RTD values are filled only
                // at save time.
                AddValidationRule(() => StrRTD1, () => this.ValidateRTD(StrRTD1), invalidRtdValue);
                AddValidationRule(() => StrRTD2, () => this.ValidateRTD(StrRTD2), invalidRtdValue);
                AddValidationRule(() => StrRTD3, () => this.ValidateRTD(StrRTD3), invalidRtdValue);
                AddValidationRule(() => StrRTD4, () => this.ValidateRTD(StrRTD4), invalidRtdValue);
                AddValidationRule(() => ScrappedInspectionRecord.FirstMountDate, this.ValidateFirstMountDate, firstMountDateMustBeGreaterOrEqualToInspectionDate);
                AddValidationRule(() => ScrappedInspectionRecord.DemountDate, this.ValidateDemountDate, demountMustBeAfterFirstMountDate);
                Validator.AddRangeRule(() => ScrappedInspectionRecord.RemovalLifeDistance, 0, 1000000, removalLifeDistanceMessage);
                Validator.AddRangeRule(() => ScrappedInspectionRecord.RemovalLifeHours, 0, 100000, removalLifeHoursMessage);
                // The DOT rule passes only while DotAgeError is empty. The DotAge setter fills
                // DotAgeError from the parser before it validates.
                Validator.AddValidationRule(() => this.DotAge, () => string.IsNullOrEmpty(this.DotAgeError), requiredResource);
            }
            catch (Exception exception)
            {
                analyticsService.TrackError(exception);
                throw exception;
            }
        }

        private bool ValidateRTD(string strRtd)
        {
            // Empty text is valid. Otherwise the text must match the unit's format, parse in the
            // user's culture and lie between 0 and the format service's MaxValue, both inclusive.
            bool isRtdValid = false;

            if (string.IsNullOrWhiteSpace(strRtd))
            {
                isRtdValid = true;
            }
            else if (IsValidTreadDepthFormat(strRtd) && TryParseRtd(strRtd, out var parsedValue) && parsedValue >= 0 && parsedValue <= _treadDepthFormatService.MaxValue)
            {
                isRtdValid = true;
            }

            return isRtdValid;
        }

        private bool ValidateTireId()
        {
            // AllowUnreadableId waives the check. Otherwise any one of tire number, serial number
            // or RFID display code is enough.
            if (this.ScrappedInspectionRecord.AllowUnreadableId == true)
            {
                return true;
            }

            if (!string.IsNullOrEmpty(ScrappedInspectionRecord.TireNumber)
                || !string.IsNullOrEmpty(ScrappedInspectionRecord.SerialNumber)
                || !string.IsNullOrEmpty(RfidDisplayCode))
            {
                return true;
            }

            return false;
        }

        private bool ValidateLife()
        {
            // For a retread, Life must be between 1 and 20. A non-retread is valid, and a null
            // IsRetread fails. A null Life makes both comparisons false, so a retread without a
            // Life fails.
            bool isValid = true;
            if (ScrappedInspectionRecord.IsRetread.HasValue)
            {
                if (ScrappedInspectionRecord.IsRetread.Value)
                {
                    var lifeValue = ScrappedInspectionRecord.Life;
                    if (lifeValue >= 1 && lifeValue <= 20)
                    {
                        isValid = true;
                    }
                    else
                    {
                        isValid = false;
                    }
                }
            }

            if (!ScrappedInspectionRecord.IsRetread.HasValue)
            {
                isValid = false;
            }

            return isValid;
        }

        private bool ValidateFleetRetread()
        {
            // Fails only for a retread whose FleetRetreadId is 0 or null.
            return !(ScrappedInspectionRecord.IsRetread.HasValue &&
                ScrappedInspectionRecord.IsRetread.Value &&
                (ScrappedInspectionRecord.FleetRetreadId == 0 || ScrappedInspectionRecord.FleetRetreadId == null));
        }

        private bool ValidateDemountDate()
        {
            // Fails when the demount date is earlier than the first mount date or later than the
            // group date; an empty demount date passes. scrappedInspectionGroup is read whenever a
            // demount date is set and the first mount check has not already failed.
            if (ScrappedInspectionRecord.DemountDate != null &&
                ((ScrappedInspectionRecord.FirstMountDate != null &&
                ScrappedInspectionRecord.FirstMountDate > ScrappedInspectionRecord.DemountDate) ||
                ScrappedInspectionRecord.DemountDate > scrappedInspectionGroup.Date))
            {
                return false;
            }

            return true;
        }

        private bool ValidateFirstMountDate()
        {
            // Fails only when a first mount date is later than the group date. The group must be
            // set whenever a first mount date is present.
            if (ScrappedInspectionRecord.FirstMountDate != null &&
                ScrappedInspectionRecord.FirstMountDate > scrappedInspectionGroup.Date)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Determines whether the provided value matches the tread depth format expected
        /// </summary>
        /// <param name="depth">The supplied string</param>
        /// <returns>A <see cref="bool"/> indicating whether the tread depth format is valid</returns>
        private bool IsValidTreadDepthFormat(string depth)
        {
            bool isValid = false;
            Regex rg;

            // In 32nds, only whole numbers of one to three digits pass, such as 12. In
            // millimetres, one to three digits may be followed by the culture's decimal separator
            // and at most one more digit, so with a dot separator 12.5 and 12. pass but 12.55
            // fails.
            if (_treadDepthFormatService.IsTreadDepthInThirtySeconds())
            {
                rg = new Regex(@"^[0-9]{1,3}?$");
            }
            else
            {
                // The separator is escaped so that a dot matches only itself rather than any
                // character.
                rg = new Regex(@"^[0-9]{1,3}(\" + UserCultureInfo.NumberFormat.CurrencyDecimalSeparator + @"[0-9]?)?$");
            }

            if (rg.IsMatch(depth))
            {
                isValid = true;
            }

            return isValid;
        }

        private async Task PopulateScannerCodeDetails(string rfidHex, bool isEditInspection = false)
        {
            // Turns a hex tag code into a scanner code. An invalid SGTIN stops here with nothing
            // changed. Otherwise the external lookup may fill serial and DOT, then a stored code
            // for the hex is reused, or a new one is built with the next new id. In edit mode the
            // casing lookup is skipped, so a stored casing is kept.
            Sgtin sgtin = SgtinHelper.ParseSGTIN(rfidHex);
            if (!sgtin.IsValid)
            {
                return;
            }

            await PopulateTireInfoFromExternalDatabase(rfidHex);

            ScannerCode scannerCode = await _scrappedInspectionService.GetScannerCodeAsync(rfidHex);

            if (scannerCode != null)
            {
                // When the stored code's item or company code differs from the parsed tag, all
                // three parts are replaced and IsUpdated is set, so SaveScannerCode writes the
                // code back.
                if (scannerCode.ItemCodeDecimalCode != sgtin.ItemCode ||
                    scannerCode.CompanyCodeDecimalCode != sgtin.CompanyCode)
                {
                    scannerCode.ItemCodeDecimalCode = sgtin.ItemCode;
                    scannerCode.CompanyCodeDecimalCode = sgtin.CompanyCode;
                    scannerCode.SerialNumberDecimalCode = sgtin.SerialNumber;
                    scannerCode.IsUpdated = true;
                }

                // ScannerCodeId is also set explicitly, because the CurrentScannerCode setter
                // writes it only when the reference changes.
                ScrappedInspectionRecord.ScannerCodeId = scannerCode.Id;
                CurrentScannerCode = scannerCode;
            }
            else
            {
                CurrentScannerCode = new ScannerCode
                {
                    Id = await _scrappedInspectionService.GetNextNewScannerCodeIdAsync(),
                    ItemCodeDecimalCode = sgtin.ItemCode,
                    CompanyCodeDecimalCode = sgtin.CompanyCode,
                    SerialNumberDecimalCode = sgtin.SerialNumber,
                    HexadecimalCode = rfidHex
                };
            }

            if (CurrentScannerCode != null)
            {
                RfidDisplayCode = $"{CurrentScannerCode.CompanyCodeDecimalCode}" +
                                  $"-{CurrentScannerCode.ItemCodeDecimalCode}-{CurrentScannerCode.SerialNumberDecimalCode}";
            }

            if (!isEditInspection)
            {
                await this.PopulateCasingFromRFID();
            }
        }

        private async Task PopulateTireInfoFromExternalDatabase(string rfidHex)
        {
            bool isError = true;
            // The external lookup runs only on Android while online. Anywhere else it
            // is skipped without a message.
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
            {
                isError = !await _platformService.IsConnectedToNetwork();
            }

            if (isError)
            {
                return;
            }

            try
            {
                // Failures are logged, not shown. A result fills the serial number and the DOT,
                // the latter through the DotAge setter so the DOT parts are parsed as well.
                RFIDResult rfidResult = await _scrappedInspectionService.GetTireDetailByRFIDAsync(rfidHex);

                if (rfidResult != null)
                {
                    this.ScrappedInspectionRecord.SerialNumber = rfidResult.SerialNumber;
                    this.DotAge = rfidResult.DotWeekYear;
                    // The record's change is raised by hand because SerialNumber was set on the
                    // record object itself.
                    await this.RaisePropertyChanged(nameof(ScrappedInspectionRecord));
                }
            }
            catch (Exception ex)
            {
                this.analyticsService.TrackError(ex);
            }
        }

        private async Task PopulateCasingFromRFID()
        {
            // Finds the casing for the tag's product by matching the item and company codes, as
            // decimal strings, against master products. A casing already in the fleet is selected;
            // otherwise one is created, saved and selected after the list is reloaded. In both
            // cases the RFID inputs are locked. An unknown product only shows a message and leaves
            // the casing as it is.
            NewTireProductCompanyItem productCompanyItem = await _masterService.GetNewTireProductByItemCodeandCompanyCodeAsync(CurrentScannerCode.ItemCodeDecimalCode.ToString(), CurrentScannerCode.CompanyCodeDecimalCode.ToString());
            if (productCompanyItem != null)
            {
                FleetNewTire fleetNewTire = FleetNewTires.FirstOrDefault(a => a.NewTireProductId == productCompanyItem.NewTireProductId);
                if (fleetNewTire != null)
                {
                    SelectCasingValueById(fleetNewTire.Id);
                    IsRFIDLocked = true;
                }
                else
                {
                    NewTireProduct tireProduct = await _masterService.GetNewTireProductAsync(productCompanyItem.NewTireProductId);
                    Size size = await _masterService.GetSizeAsync(tireProduct.SizeId);
                    string sizeName = size == null ? null : size.Name;

                    NewTireBrand newTireBrand = await _masterService.GetNewTireBrandAsync(tireProduct.BrandId);
                    string brandCode = newTireBrand == null ? null : newTireBrand.Code;

                    string patternName = tireProduct.ConcatenatedPatternName;

                    // The product name joins size, brand code and pattern with spaces, so size S,
                    // brand B and pattern P give S B P. A missing size or brand leaves an empty
                    // part, since null concatenates as an empty string.
                    FleetNewTire newFleetNewTire = new FleetNewTire(await _fleetService.GetNextNewFleetNewTireIdAsync())
                    {
                        FleetId = this.FleetId,
                        ProductName = sizeName + " " + brandCode + " " + patternName,
                        NewTireProductId = productCompanyItem.NewTireProductId
                    };

                    if (await _fleetService.SaveFleetNewTireAsync(newFleetNewTire))
                    {
                        List<FleetNewTire> fleetNewTires = await _fleetService.GetFleetNewTiresWithoutUnknownCasingAsync(FleetId);

                        // The list is reloaded so that the new casing is present when
                        // SelectCasingValueById searches for it.
                        FleetNewTires = fleetNewTires?.OrderBy(a => a.ProductName)?.ToList();

                        SelectCasingValueById(newFleetNewTire.Id);
                        IsRFIDLocked = true;
                    }
                }
            }
            else
            {
                Dictionary<DialogResponse, string> buttons = new Dictionary<DialogResponse, string>() { { DialogResponse.Ok, ResourceLoader.GetString("Close") } };
                await UserDialogs.ShowMessageAsync("The Product is not found in our local database. \n \nThe RFID tag will be linked to casing but you will need to manually select the casing", ResourceLoader.GetString("NoMatchFound"), DialogButton.OkCancel, buttons);
            }
        }

        private async void DoRFIDSubmitCommand()
        {
            // Only a code exactly 24 characters long is parsed; 24 hex digits make 96 bits. Any
            // other length is ignored.
            if (RfidDisplayCode?.Length == 24)
            {
                await PopulateScannerCodeDetails(RfidDisplayCode);
            }
        }

        private void DoRFIDClearCommand()
        {
            // Unlocking clears all RFID-derived fields through the IsRFIDLocked setter.
            IsRFIDLocked = false;
        }

        private async Task SelectOtherConditions()
        {
            // Offers all category 1 conditions with the flagged ones preselected. Only a confirmed
            // selection replaces the flags. The text change is raised in every case, because the
            // backing field is written by ref.
            var selectableObjects = this.otherConditions?.Select(service => { return selectableObjectFactory.Build(service); });
            var selectedServices = this.otherConditions?.Where(s => s.IsSelected)?.Select(service => { return selectableObjectFactory.Build(service); });
            var selectionArgs = BaseMultiSelectionArgs.CreateMultiSelect(
                selectableObjects,
                selectedServices,
                ResourceLoader.GetString("OtherConditions"),
                null,
                string.Empty);

            var result = await navigationService.Navigate<BaseMultiSelectionViewModel, BaseMultiSelectionArgs, BaseMultiSelectionResult>(selectionArgs);
            if (result.MadeSelection)
            {
                this.SetOtherConditionsSelectedFlag(this.otherConditions, result.SelectedItems, ref selectedOtherCondition);
            }

            await this.RaisePropertyChanged("SelectedOtherCondition");
        }

        private async Task SelectOriginalOtherConditions()
        {
            // Same as SelectOtherConditions, but for the category 2 list, under the
            // OriginalOtherConditions title.
            var selectableObjects = this.originalOtherConditions?.Select(service => { return selectableObjectFactory.Build(service); });
            var selectedServices = this.originalOtherConditions?.Where(s => s.IsSelected)?.Select(service => { return selectableObjectFactory.Build(service); });
            var selectionArgs = BaseMultiSelectionArgs.CreateMultiSelect(
                selectableObjects,
                selectedServices,
                ResourceLoader.GetString("OriginalOtherConditions"),
                null,
                string.Empty);

            var result = await navigationService.Navigate<BaseMultiSelectionViewModel, BaseMultiSelectionArgs, BaseMultiSelectionResult>(selectionArgs);
            if (result.MadeSelection)
            {
                this.SetOtherConditionsSelectedFlag(this.originalOtherConditions, result.SelectedItems, ref selectedOriginalOtherCondition);
            }

            await this.RaisePropertyChanged("SelectedOriginalOtherCondition");
        }

        private async Task SelectCasing()
        {
            // The picker lists the fleet casings plus an AddNewCasing entry, and shows a Clear
            // header button only while a casing is selected. Clear writes 0 and null to the
            // record, the add entry opens registration, and any other item becomes the casing. A
            // null result changes nothing.
            var menuItems = FleetNewTires.Select(casing => { return selectableObjectFactory.Build(casing); });
            var selectionArgs = BaseSelectionArgs.Create(
                menuItems,
                menuItems.FirstOrDefault(item => item.Id == SelectedCasing?.Id),
                ResourceLoader.GetString("Casing"),
                searchPlaceholder: ResourceLoader.GetString("SearchForACasing"),
                shouldShowHeaderActionButton: SelectedCasing != null,
                headerActionButtonText: ResourceLoader.GetString("Clear")).AddSelectableItemFor(
                selectableObjectFactory.BuildPlaceholderSelectable("AddNewCasing"));
            var selection = await navigationService.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(selectionArgs);

            if (selection == null)
                return;
            if (selection.DidSelectHeaderButtonAction)
            {
                SelectedCasing = null;
                SelectedCasingProductName = null;
                SelectedCasingId = 0;
                ScrappedInspectionRecord.FleetNewTireId = SelectedCasingId;
                ScrappedInspectionRecord.FleetNewTireName = SelectedCasingProductName;
            }
            else if (selection.SelectedItem != null)
            {
                if (selection.SelectedItem is PlaceholderSelectable)
                {
                    await NavigateToRegisterNewTire();
                }
                else
                {
                    var selectedTire = FleetNewTires.Where(a => a.Id == selection.SelectedItem.Id)
                        .FirstOrDefault();
                    SelectedCasing = selectedTire;
                    SelectedCasingProductName = selectedTire.ProductName;
                    SelectedCasingId = selectedTire.Id;
                    ScrappedInspectionRecord.FleetNewTireId = SelectedCasingId;
                    ScrappedInspectionRecord.FleetNewTireName = SelectedCasingProductName;
                }
            }
        }

        public async Task NavigateToRegisterNewTire()
        {
            // OldNavigationParameter has the form FleetId,<id>, for example FleetId,3. A returned
            // casing is added and the list is re-sorted into a new list so the picker sees the
            // change, then the casing is selected. A null result leaves everything as it is.
            var args = new RegisterNewTirePageArgs
            {
                OldNavigationParameter = string.Format("{0},{1}", nameof(this.FleetId), this.FleetId),
                FleetId = this.FleetId
            };

            FleetNewTire fleetNewTire = await navigationService.Navigate<RegisterNewTirePageViewModel, RegisterNewTirePageArgs, FleetNewTire>(args);

            if (fleetNewTire != null)
            {
                FleetNewTires.Add(fleetNewTire);
                FleetNewTires = FleetNewTires
                    .OrderBy(newTire => newTire.ProductName)
                    .ToList();
                SelectCasingValueById(fleetNewTire.Id);
            }
        }

        private async Task SelectRetread()
        {
            // Works like SelectCasing for retread products, with an AddRetreadProduct entry. Clear
            // sets FleetRetreadId to 0.
            var menuItems = FleetRetreads.Select(product => { return selectableObjectFactory.Build(product); });
            var selectionArgs = BaseSelectionArgs.Create(
                menuItems,
                 menuItems.FirstOrDefault(item => item.Id == SelectedRetread?.Id),
                ResourceLoader.GetString("Retread"),
                searchPlaceholder: ResourceLoader.GetString("SearchForARetread"),
                shouldShowHeaderActionButton: SelectedRetread != null,
                headerActionButtonText: ResourceLoader.GetString("Clear")).AddSelectableItemFor(
                selectableObjectFactory.BuildPlaceholderSelectable("AddRetreadProduct"));
            var selection = await navigationService.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(selectionArgs);

            if (selection == null)
                return;
            if (selection.DidSelectHeaderButtonAction)
            {
                SelectedRetread = null;
                SelectedRetreadId = 0;
                SelectedRetreadProductName = null;
                ScrappedInspectionRecord.FleetRetreadId = SelectedRetreadId;
                ScrappedInspectionRecord.FleetRetreadName = SelectedRetreadProductName;
            }
            else if (selection.SelectedItem != null)
            {
                if (selection.SelectedItem is PlaceholderSelectable)
                {
                    await NavigateToRegisterRetread();
                }
                else
                {
                    var selectedRetread = FleetRetreads.Where(a => a.Id == selection.SelectedItem.Id)
                        .FirstOrDefault();
                    SelectedRetread = selectedRetread;
                    SelectedRetreadId = selectedRetread.Id;
                    SelectedRetreadProductName = selectedRetread.ProductName;
                    ScrappedInspectionRecord.FleetRetreadId = SelectedRetreadId;
                    ScrappedInspectionRecord.FleetRetreadName = SelectedRetreadProductName;
                }
            }
        }

        private async Task NavigateToRegisterRetread()
        {
            // Works like NavigateToRegisterNewTire for retreads: a returned retread is added, the
            // list re-sorted into a new list and the retread selected.
            var args = new RegisterRetreadPageArgs
            {
                OldNavigationParameter = string.Format("{0},{1}", nameof(this.FleetId), this.FleetId),
                FleetId = this.FleetId
            };

            FleetRetread fleetRetread = await navigationService.Navigate<RegisterRetreadPageViewModel, RegisterRetreadPageArgs, FleetRetread>(args);

            if (fleetRetread != null)
            {
                FleetRetreads.Add(fleetRetread);
                FleetRetreads = FleetRetreads
                    .OrderBy(retreadTire => retreadTire.ProductName)
                    .ToList();
                SelectRetreadValueById(fleetRetread.Id);
            }
        }
    }
}
