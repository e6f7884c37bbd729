/*
 * Drives a sensor picker on top of the base selection view model, which holds AvailableItems,
 * FilteredItems, SearchText and SelectedItem; sensors can be tapped, typed into the search and
 * added, scanned from a QR code, or pushed in over the messenger. Every route ends in
 * HandleClickAndSave, which asks for confirmation before moving a sensor already installed. Pushed
 * sensors replace any entry with the same display text, and the list is re-sorted by signal
 * strength. Sensor-message and Android dongle subscriptions live from ViewAppearing to
 * ViewDisappeared, while the Scannect result subscription stays until ViewDestroy, so Scannect
 * results keep arriving after the view disappears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UsbDongle;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Belvabex.Common.App.Core.Utilities;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection
{
    /// <summary>
    /// Implements IDialogPresenter through LocalizeAndPresentDialog, which shows a dialog from
    /// resource keys.
    /// </summary>
    public class TirematicsSensorSelectionViewModel : BaseSelectionViewModel, IDialogPresenter
    {
        bool showAddSensorButton;
        bool showRemoveSensorButton;
        bool isSearchCollectionUnavailable;
        /// <summary>
        /// Token for Scannect QR results; set in ViewAppearing, cleared in ViewDestroy, null while
        /// not subscribed.
        /// </summary>
        MvxSubscriptionToken qrCodeToken;
        /// <summary>
        /// Token for pushed sensor data; held only between ViewAppearing and ViewDisappeared.
        /// </summary>
        MvxSubscriptionToken tirematicsSensorMessageToken;

        readonly IResourceLoader resourceLoader;
        readonly IDialogManager dialogManager;
        readonly IMvxMessenger messenger;
        readonly IMediaService mediaService;
        readonly IPlatformService platformService;

        /// <summary>
        /// analyticsService is not stored; it only goes to the dongle view model, which also gets
        /// the same messenger this class keeps.
        /// </summary>
        public TirematicsSensorSelectionViewModel(IMvxNavigationService navigationService,
                                                  IResourceLoader resourceLoader,
                                                  IDialogManager dialogManager,
                                                  IMvxMessenger messenger,
                                                  IMediaService mediaService,
                                                  IPlatformService platformService,
                                                  IAnalyticsService analyticsService) : base(navigationService, resourceLoader)
        {
            this.resourceLoader = resourceLoader;
            this.dialogManager = dialogManager;
            this.messenger = messenger;
            this.mediaService = mediaService;
            this.platformService = platformService;

            AddSensorCommand = new MvxAsyncCommand(HandleAddSensorCommand);
            RemoveSensorCommand = new MvxAsyncCommand(HandleRemoveSensorCommand);
            ScanSensorCommand = new MvxAsyncCommand(HandleScanCommand);
            LdlDongleConnectionViewModel = new LdlDongleConnectionViewModel(analyticsService, messenger);
        }

        public LdlDongleConnectionViewModel LdlDongleConnectionViewModel { get; }

        #region Commands

        public IMvxAsyncCommand AddSensorCommand { get; private set; }
        public IMvxAsyncCommand RemoveSensorCommand { get; private set; }
        public IMvxAsyncCommand ScanSensorCommand { get; private set; }

        #endregion

        #region Texts

        /// <summary>
        /// The resource holds literal backslash-n sequences, which become real line breaks; the
        /// null-conditional keeps a missing resource from throwing and yields null instead.
        /// </summary>
        public string EmptySensorCollectionMessage => ResourceLoader
            .GetString("TirematicsEmptySearchCollectionMessage")
            ?.Replace("\\n", Environment.NewLine);

        public string AddSensorSensorButtonText => ResourceLoader.GetString("AddSensor");
        public string RemoveSensorSensorButtonText => ResourceLoader.GetString("RemoveSensor");
        public string SensorIdHeaderText => ResourceLoader.GetString("SensorId");
        public string AssociatedPositionHeaderText => ResourceLoader.GetString("AssociatedPosition");
        /// <summary>
        /// Mirrors the base Subtitle so the footer shows the same text.
        /// </summary>
        public string FooterLabelText => Subtitle;

        public string QRIcon => "\uF029";

        #endregion

        #region Visibility Properties

        public bool ShowAddSensorButton
        {
            get => showAddSensorButton;
            set => SetProperty(ref showAddSensorButton, value);
        }

        /// <summary>
        /// Backed by showRemoveSensorButton; SetProperty stores the value and notifies the view
        /// only when it changes.
        /// </summary>
        public bool ShouldShowRemoveSensorButton
        {
            get => showRemoveSensorButton;
            set => SetProperty(ref showRemoveSensorButton, value);
        }

        public bool IsSearchCollectionUnavailable
        {
            get => isSearchCollectionUnavailable;
            set => SetProperty(ref isSearchCollectionUnavailable, value);
        }

        #endregion

        /// <summary>
        /// Runs the base search handling first, then recomputes Add/Remove visibility so the
        /// buttons match the new SearchText.
        /// </summary>
        protected override void HandleSearchTextChanged()
        {
            base.HandleSearchTextChanged();

            HandleAddRemoveSensorButtonVisibility();
        }

        /// <summary>
        /// Runs after base.Initialize has filled the items and any preselection; the Remove button
        /// starts visible only when a sensor is already selected.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            IsSearchCollectionUnavailable = AvailableItems.Any();
            ShouldShowRemoveSensorButton = SelectedItem != null;
        }

        /// <summary>
        /// Called on every appearance; each Subscribe helper drops its previous token first, so
        /// repeated appearances do not stack handlers.
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppeared();

            SubscribeScannectConnectMessage();
            SubscribeTMSensorMessage();
            // Dongle events and SigFox scanning start only on Android; other platforms skip the
            // dongle entirely.
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
            {
                LdlDongleConnectionViewModel.SubscribeToAllLdlServiceEvents();
                ScanSigfoxSensors();
            }
        }

        /// <summary>
        /// Stops pushed sensor updates and, on Android, dongle events and periodic scanning; the
        /// Scannect subscription is left for ViewDestroy.
        /// </summary>
        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            UnsubscribeTMSensorMessage();

            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
            {
                LdlDongleConnectionViewModel.UnsubscribeToAllLdlServiceEvents();
                LdlDongleConnectionViewModel.StopPeriodicallyScanSigFoxSensors();
            }
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);
            UnsubscribeScannectConnectMessage();
        }

        /// <summary>
        /// Handles only SelectableSensorData; any other ISelectable is ignored. An installed sensor
        /// is saved only after the user answers Yes (Move) in the dialog; Cancel saves nothing.
        /// </summary>
        protected override async Task HandleClickAndSave(ISelectable selectable)
        {
            if (selectable is SelectableSensorData sensor)
            {
                if (sensor.IsInstalled)
                {
                    var message = resourceLoader.GetString("SensorWillBeMoved");
                    var title = resourceLoader.GetString("MoveSensor");
                    var options = new Dictionary<DialogResponse, string>
                    {
                        [DialogResponse.No] = resourceLoader.GetString("Cancel"),
                        [DialogResponse.Yes] = resourceLoader.GetString("Move")
                    };

                    var dialogResult = await dialogManager.ShowMessageAsync(message, title, DialogButton.YesNo, options);

                    if (dialogResult.Response == DialogResponse.Yes)
                    {
                        // When the tapped sensor matches the current selection, SelectedItem is
                        // reset before the base save, so the base sees no prior selection.
                        if (IsSelectedItemSameAsCurrent(selectable))
                        {
                            SelectedItem = null;
                        }

                        await base.HandleClickAndSave(selectable);
                    }
                }
                else
                {
                    await base.HandleClickAndSave(selectable);
                }
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so Remove shows when the search is blank and a sensor
        /// is selected, or when the search equals the selected text ignoring case; any other
        /// non-blank search shows Add; a blank search with no selection hides both. Example:
        /// selected "A1B2", search "a1b2" gives Remove, search "A1B3" gives Add.
        /// </summary>
        void HandleAddRemoveSensorButtonVisibility()
        {
            if (string.IsNullOrWhiteSpace(SearchText) &&
                !string.IsNullOrWhiteSpace(SelectedItem?.DisplayText) ||
                SelectedItem?.DisplayText.Equals(SearchText, StringComparison.OrdinalIgnoreCase) == true)
            {
                ShowAddSensorButton = false;
                ShouldShowRemoveSensorButton = true;
            }
            else if (!string.IsNullOrWhiteSpace(SearchText))
            {
                ShowAddSensorButton = true;
                ShouldShowRemoveSensorButton = false;
            }
            else
            {
                ShowAddSensorButton = false;
                ShouldShowRemoveSensorButton = false;
            }
        }

        /// <summary>
        /// Picks the filtered entry whose text matches the id ignoring case, or builds a new
        /// SelectableSensorData for the id, then saves it; an entry hidden by the current filter is
        /// not matched.
        /// </summary>
        async Task HandleSensorSelection(string sensorId)
        {
            var selectedItem = FilteredItems.FirstOrDefault(s => s.DisplayText.Equals(sensorId, StringComparison.InvariantCultureIgnoreCase));
            selectedItem ??= new SelectableSensorData(sensorId);

            await HandleClickAndSave(selectedItem);
        }

        /// <summary>
        /// Add uses the typed search text as the sensor id.
        /// </summary>
        async Task HandleAddSensorCommand() => await HandleSensorSelection(SearchText);
        /// <summary>
        /// Remove passes an empty id, so unless a filtered entry has empty text, a new
        /// SelectableSensorData with an empty id is saved.
        /// </summary>
        async Task HandleRemoveSensorCommand() => await HandleSensorSelection(string.Empty);

        /// <summary>
        /// On iOS scanning is handed to the Scannect app and its result arrives later as a
        /// ScannectConnectMessage; other platforms scan in-process and handle the result at once.
        /// </summary>
        async Task HandleScanCommand()
        {
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
            {
                try
                {
                    await platformService.ConnectScannect(QRScanRequestType.SensorQrCode);
                }
                catch (ScannectNotInstalledException)
                {
                    // A missing Scannect install is shown to the user instead of being passed on
                    // to the caller.
                    await dialogManager.ShowMessageAsync(ResourceLoader.GetString("ScannectNotInstalled"), string.Empty);
                }
            }
            else
            {
                var qrResult = await mediaService.ScanQRImage(QRScanRequestType.SensorQrCode);
                await HandleQrScanResult(qrResult);
            }
        }

        /// <summary>
        /// Shared by in-process and Scannect scans: a successful scan selects its text as the
        /// sensor id, a failed one shows the InvalidQrCode message.
        /// </summary>
        async Task HandleQrScanResult(QRScanResultModel qrResult)
        {
            if (qrResult.IsScanSuccessful)
            {
                await HandleSensorSelection(qrResult.ScanResult);
            }
            else
            {
                await dialogManager.ShowMessageAsync(ResourceLoader.GetString("InvalidQrCode"), string.Empty);
            }
        }

        /// <summary>
        /// Looks up both keys and passes the message before the title, the same order
        /// ShowMessageAsync gets elsewhere in this class.
        /// </summary>
        public async Task LocalizeAndPresentDialog(string titleKey, string messageKey)
        {
            await dialogManager.ShowMessageAsync(resourceLoader.GetString(messageKey), resourceLoader.GetString(titleKey));
        }

        /// <summary>
        /// Unsubscribing first keeps a single handler even when ViewAppearing runs repeatedly;
        /// messages are delivered on the main thread.
        /// </summary>
        void SubscribeScannectConnectMessage()
        {
            UnsubscribeScannectConnectMessage();

            qrCodeToken = messenger.SubscribeOnMainThread<ScannectConnectMessage>(async scm => await HandleScannectQrCode(scm));
        }

        /// <summary>
        /// Skips null messages and those answering another QRScanRequestType, then wraps the
        /// Scannect result code in a QRScanResultModel so it takes the same path as in-process
        /// scans.
        /// </summary>
        async Task HandleScannectQrCode(ScannectConnectMessage scannectMessage)
        {
            if (scannectMessage != null && scannectMessage.ScannectRequestType == QRScanRequestType.SensorQrCode)
            {
                var qrResult = new QRScanResultModel(scannectMessage.ScannectResultCode, scannectMessage.ScannectRequestType);
                await HandleQrScanResult(qrResult);
            }
        }

        /// <summary>
        /// Does nothing when no token is held; otherwise unsubscribes, disposes and clears the
        /// token so a later subscribe starts fresh.
        /// </summary>
        void UnsubscribeScannectConnectMessage()
        {
            if (qrCodeToken != null)
            {
                messenger.Unsubscribe<ScannectConnectMessage>(qrCodeToken);
                qrCodeToken.Dispose();
                qrCodeToken = null;
            }
        }

        /// <summary>
        /// Same teardown as for Scannect messages, for the pushed sensor data token.
        /// </summary>
        void UnsubscribeTMSensorMessage()
        {
            if (tirematicsSensorMessageToken != null)
            {
                messenger.Unsubscribe<TirematicsSensorMessage<ISelectable>>(tirematicsSensorMessageToken);
                tirematicsSensorMessageToken.Dispose();
                tirematicsSensorMessageToken = null;
            }
        }

        void SubscribeTMSensorMessage()
        {
            UnsubscribeTMSensorMessage();

            tirematicsSensorMessageToken = messenger.SubscribeOnMainThread<TirematicsSensorMessage<ISelectable>>(HandleTirematicsSensorMessage);
        }

        /// <summary>
        /// Upserts a pushed sensor keyed by DisplayText: an existing entry with the same text is
        /// removed, the new one is added, and the list is sorted strongest RSSI first, e.g. -40,
        /// -70, -55 become -40, -55, -70. The cast needs every available item to be
        /// SelectableSensorData.
        /// </summary>
        void HandleTirematicsSensorMessage(TirematicsSensorMessage<ISelectable> message)
        {
            var newSensor = message?.NewSensorData;
            if (newSensor != null)
            {
                var existingSensor = AvailableItems.FirstOrDefault(s => s.DisplayText == newSensor.DisplayText);
                if (existingSensor != null)
                {
                    AvailableItems.Remove(existingSensor);
                }

                AvailableItems.Add(newSensor);
                AvailableItems = AvailableItems.OrderByDescending(item => ((SelectableSensorData)item).RSSI)
                                      .Cast<ISelectable>()
                                      .ToList();

                IsSearchCollectionUnavailable = AvailableItems.Any();

                // No refilter runs here while a search is typed, so the new sensor appears in the
                // filtered list only after the search text changes.
                if (string.IsNullOrWhiteSpace(SearchText))
                {
                    HandleSearchTextChanged();
                }
            }
        }

        /// <summary>
        /// Fire-and-forget, started from the synchronous ViewAppearing; ContinueWith without
        /// options starts periodic SigFox scanning whether the dongle connection finished, faulted
        /// or was cancelled.
        /// </summary>
        async void ScanSigfoxSensors()
        {
            await LdlDongleConnectionViewModel.ConnectToLdlDongleAsync()
                                              .ContinueWith(task =>
                                              {
                                                  LdlDongleConnectionViewModel.StartPeriodicallyScanSigFoxSensors();
                                              });
        }
    }
}
