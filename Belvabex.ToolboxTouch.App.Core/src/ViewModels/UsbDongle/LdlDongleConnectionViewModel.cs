/*
 * Mirrors a USB dongle service's connection and attach state into bindable properties and reads
 * sensor data through it, on Android only; elsewhere the service is never resolved and the
 * platform-checking methods return at once. Once SubscribeToAllLdlServiceEvents has run, the
 * service's events update IsConnected and IsLdlDongleAttached, and each setter raises a matching
 * plain event. Scans share the IsScanning flag, which keeps the periodic timer from starting a
 * bulk read while one runs. The timer polls every four seconds only once connected, publishes each
 * sensor result through the messenger, and stops when the service reports a disconnect.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.UsbDongle;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Timer = System.Timers.Timer;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UsbDongle
{
    public class LdlDongleConnectionViewModel : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Null unless the platform is Android; it is resolved from the IoC container rather than
        /// injected.
        /// </summary>
        private readonly ILdlDongleService ldlDongleService;
        private readonly IAnalyticsService analyticsService;
        private readonly IMvxMessenger messenger;
        private bool isConnected;
        private bool isScanning;
        /// <summary>
        /// Created by StartPeriodicallyScanSigFoxSensors and set back to null by
        /// StopPeriodicallyScanSigFoxSensors; while it is non-null no second timer is created.
        /// </summary>
        private Timer aTimer;
        private bool isLdlDongleAttached;

        /// <summary>
        /// These events are raised by the setters below on every assignment, even when SetProperty
        /// finds the value unchanged, so listeners may receive the same value repeatedly.
        /// </summary>
        public EventHandler<bool> ConnectionStatusChanged;
        public EventHandler<bool> DongleAttachedStatusChanged;
        public EventHandler<bool> ScanStatusChanged;

        public bool IsLdlDongleAttached
        {
            get => isLdlDongleAttached;
            set
            {
                SetProperty(ref isLdlDongleAttached, value);
                DongleAttachedStatusChanged?.Invoke(this, isLdlDongleAttached);
            }
        }

        public bool IsConnected
        {
            get => isConnected;
            set
            {
                SetProperty(ref isConnected, value);
                ConnectionStatusChanged?.Invoke(this, value);
            }
        }

        public bool IsScanning
        {
            get => isScanning;
            set
            {
                SetProperty(ref isScanning, value);
                ScanStatusChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// The backing fields are written directly, so the initial state raises neither
        /// PropertyChanged nor the status events; the service is asked to update its attach status
        /// before the flags are copied.
        /// </summary>
        public LdlDongleConnectionViewModel(IAnalyticsService analyticsService, IMvxMessenger messenger)
        {
            this.analyticsService = analyticsService;
            this.messenger = messenger;
            if (ValidateSelectedPlatform())
            {
                ldlDongleService = Mvx.IoCProvider.Resolve<ILdlDongleService>();
                ldlDongleService.UpdateDongleAttachStatus();
                isConnected = ldlDongleService.IsDongleConnected;
                isLdlDongleAttached = ldlDongleService.IsDongleAttached;
            }
        }

        public async Task ConnectToLdlDongleAsync()
        {
            if (!ValidateSelectedPlatform()) return;
            try
            {
                // An already connected dongle is not reconnected; assigning true still raises
                // ConnectionStatusChanged so listeners resync.
                if (ldlDongleService.IsDongleConnected)
                {
                    IsConnected = true;
                    return;
                }

                var isConnected = await ldlDongleService?.ConnectToDongleAsync();
                IsConnected = isConnected;
            }
            catch (Exception e)
            {
                // On failure IsConnected keeps its previous value.
                analyticsService.TrackError(e, GetTrackErroProperty("ConnectLdlDongle"));
            }
        }

        public void DisconnectFromLdlDongle()
        {
            if (!ValidateSelectedPlatform()) return;
            try
            {
                // IsConnected is not changed here; the new state arrives only through the
                // service's connection event, which needs SubscribeToAllLdlServiceEvents.
                ldlDongleService?.DisconnectDongle();
            }
            catch (Exception e)
            {
                analyticsService.TrackError(e, GetTrackErroProperty("DisconnectLdlDongle"));
            }
        }

        public void SubscribeToAllLdlServiceEvents()
        {
            if (!ValidateSelectedPlatform()) return;
            // Removing the handlers first keeps repeated calls from attaching each handler twice.
            UnsubscribeToAllLdlServiceEvents();
            ldlDongleService.DongleConnectionStatusChanged += LdlDongleConnectionStatusChanged;
            ldlDongleService.DongleAttachedStatusChanged += LdlDongleAttachedStatusChanged;
        }

        public void UnsubscribeToAllLdlServiceEvents()
        {
            if (!ValidateSelectedPlatform()) return;
            ldlDongleService.DongleConnectionStatusChanged -= LdlDongleConnectionStatusChanged;
            ldlDongleService.DongleAttachedStatusChanged -= LdlDongleAttachedStatusChanged;
        }

        public async Task<SensorData> GetSigfoxSensorDetailAsync(string sensorId)
        {
            // This read starts even if another scan is running; a failure is logged and returns
            // null, and finally clears IsScanning either way.
            try
            {
                IsScanning = true;
                var sensorData = await ldlDongleService?.GetSensorDetailAsync(sensorId);
                return sensorData;
            }
            catch (Exception e)
            {
                analyticsService.TrackError(e, GetTrackErroProperty("GetSensorDetail"));
                return null;
            }
            finally
            {
                IsScanning = false;
            }
        }


        public async Task<IEnumerable<SensorData>> GetAllSigfoxSensorDetailsAsync()
        {
            // An empty list means a scan was already running, while null means the read threw, so
            // callers can tell the two apart.
            if (IsScanning) return new List<SensorData>();
            try
            {
                IsScanning = true;
                var sensorDetails = await ldlDongleService?.GetAllSensorDetailsAsync();
                return sensorDetails;
            }
            catch (Exception e)
            {
                analyticsService.TrackError(e, GetTrackErroProperty("GetAllSensorDetails"));
                return null;
            }
            finally
            {
                IsScanning = false;
            }
        }

        public void StartPeriodicallyScanSigFoxSensors()
        {
            if (!ValidateSelectedPlatform()) return;
            // Only one timer exists at a time, and none is created while disconnected.
            if (aTimer != null) return;
            if (aTimer?.Enabled != true && IsConnected)
            {
                // Create a aTimer with a four second interval.
                aTimer = new Timer(4 * 1000);
                // Hook up the Elapsed event for the aTimer. 
                aTimer.Elapsed += OnTimedEvent;
                // System.Timers.Timer repeats by default (AutoReset) and raises Elapsed on a
                // thread-pool thread every 4000 ms.
                aTimer.Start();
            }
        }

        public void StopPeriodicallyScanSigFoxSensors()
        {
            if (!ValidateSelectedPlatform()) return;
            if (aTimer == null || !aTimer.Enabled) return;

            // Disposing and clearing the field lets a later start create a fresh timer.
            aTimer.Stop();
            aTimer.Dispose();
            aTimer = null;
        }

        private void OnTimedEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            // Skips a tick while any read is running, so slow reads do not pile up.
            if (IsScanning) return;
            // Fire-and-forget: the async void call returns at its first await, and read failures
            // are already caught inside GetAllSigfoxSensorDetailsAsync.
            GetAllSigfoxSensorDetailsAndPublishTheMessageAsync();
        }

        private async void GetAllSigfoxSensorDetailsAndPublishTheMessageAsync()
        {
            var sensorDetails = await GetAllSigfoxSensorDetailsAsync();
            if (sensorDetails == null) return;
            foreach (var sensorData in sensorDetails)
                messenger.Publish(new BluetoothLEMessageReceived(this) {sensorData = sensorData});
        }

        /// <summary>
        /// Handler for the service's connection event: a disconnect also ends periodic scanning.
        /// </summary>
        private void LdlDongleConnectionStatusChanged(object sender, bool isConnected)
        {
            IsConnected = isConnected;
            if (!IsConnected)
            {
                StopPeriodicallyScanSigFoxSensors();
            }
        }

        private void LdlDongleAttachedStatusChanged(object sender, bool isAttached)
        {
            IsLdlDongleAttached = isAttached;
        }

        private Dictionary<string, string> GetTrackErroProperty(string methodName)
        {
            // Holds a single entry keyed by the class name and valued with the failing operation,
            // e.g. LdlDongleConnectionViewModel → ConnectLdlDongle.
            return new Dictionary<string, string> { { nameof(LdlDongleConnectionViewModel), methodName } };
        }

        private bool ValidateSelectedPlatform()
        {
            return ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android;
        }
    }
}
