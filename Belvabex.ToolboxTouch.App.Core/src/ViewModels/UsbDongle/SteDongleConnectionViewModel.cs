/*
 * Mirrors an STE USB dongle service's connection and attach state into bindable properties and
 * forwards its sensor readings to the app messenger. On Android, the constructor resolves the
 * service from the IoC container and seeds the backing fields. On other platforms the service
 * stays null, and the connect, disconnect and subscription methods return at their platform check.
 * After SubscribeToAllSteServiceEvents, service status events flow into the two property setters,
 * which raise both a property change and the matching delegate, while each data event becomes one
 * published BluetoothLEMessageReceived.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.UsbDongle;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UsbDongle
{
    /// <summary>
    /// Wraps the STE dongle service. Sensor data arrives through the service's events rather than
    /// by polling.
    /// </summary>
    public class SteDongleConnectionViewModel : MvxNotifyPropertyChanged
    {
        private readonly ISteDongleService steDongleService;
        private readonly IAnalyticsService analyticsService;
        private readonly IMvxMessenger messenger;
        private bool isConnected;
        private bool isSteDongleAttached;

        /// <summary>
        /// Public delegate fields rather than events, so any holder can replace or invoke them; the
        /// property setters below fire them.
        /// </summary>
        public EventHandler<bool> ConnectionStatusChanged;
        public EventHandler<bool> DongleAttachedStatusChanged;

        public bool IsSteDongleAttached
        {
            get => isSteDongleAttached;
            set
            {
                SetProperty(ref isSteDongleAttached, value);
                // Raised on every assignment, even when SetProperty left the value unchanged, so
                // listeners can receive the same value repeatedly.
                DongleAttachedStatusChanged?.Invoke(this, isSteDongleAttached);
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

        /// <summary>
        /// Reads the connected state before refreshing the attach status; the other service does
        /// these in the reverse order.
        /// </summary>
        public SteDongleConnectionViewModel(IAnalyticsService analyticsService, IMvxMessenger messenger)
        {
            this.analyticsService = analyticsService;
            this.messenger = messenger;
            if (ValidateSelectedPlatform())
            {
                steDongleService = Mvx.IoCProvider.Resolve<ISteDongleService>();
                isConnected = steDongleService.IsDongleConnected;
                steDongleService.UpdateDongleAttachStatus();
                isSteDongleAttached = steDongleService.IsDongleAttached;
            }
        }

        public async Task ConnectToSteDongleAsync()
        {
            if (!ValidateSelectedPlatform()) return;
            try
            {
                // An existing connection is only mirrored, so the setter and
                // ConnectionStatusChanged still fire without a new connection attempt.
                if (steDongleService.IsDongleConnected)
                {
                    IsConnected = true;
                    return;
                }

                var isConnected = await steDongleService?.ConnectToDongleAsync();
                // A false result from the service is stored as well, which raises
                // ConnectionStatusChanged with false.
                IsConnected = isConnected;
            }
            catch (Exception e)
            {
                analyticsService.TrackError(e, GetTrackErroProperty(nameof(ConnectToSteDongleAsync)));
            }
        }

        public void DisconnectFromSteDongle()
        {
            if (!ValidateSelectedPlatform()) return;
            try
            {
                // IsConnected is not touched here; the disconnected state reaches this view model
                // only through the service's connection event, and only while subscribed.
                steDongleService?.DisconnectDongle();
            }
            catch (Exception e)
            {
                analyticsService.TrackError(e, GetTrackErroProperty(nameof(DisconnectFromSteDongle)));
            }
        }

        public void SubscribeToAllSteServiceEvents()
        {
            if (!ValidateSelectedPlatform()) return;
            // Removes the handlers first so that resubscribing never duplicates them, including
            // the one for data.
            UnsubscribeToAllSteServiceEvents();
            steDongleService.DongleConnectionStatusChanged += SteDongleConnectionStatusChanged;
            steDongleService.DongleAttachedStatusChanged += SteDongleAttachedStatusChanged;
            steDongleService.DataReceived += SteDongleServiceDataReceived;
        }

        public void UnsubscribeToAllSteServiceEvents()
        {
            if (!ValidateSelectedPlatform()) return;
            // Removing a handler that was never added leaves the delegate list unchanged, which
            // lets Subscribe call this unconditionally first.
            steDongleService.DongleConnectionStatusChanged -= SteDongleConnectionStatusChanged;
            steDongleService.DongleAttachedStatusChanged -= SteDongleAttachedStatusChanged;
            steDongleService.DataReceived -= SteDongleServiceDataReceived;
        }

        private void SteDongleAttachedStatusChanged(object sender, bool isAttached)
        {
            IsSteDongleAttached = isAttached;
        }

        /// <summary>
        /// Forwards each decoded reading on the same message type that the LDL path uses.
        /// </summary>
        private void SteDongleServiceDataReceived(object sender, Domain.Data.SensorData sensorData)
        {
            var message = new BluetoothLEMessageReceived(this) {sensorData = sensorData};
            // Each reading becomes its own message, with this view model as the sender.
            messenger.Publish(message);
        }

        private void SteDongleConnectionStatusChanged(object sender, bool isConnected)
        {
            // Mirrors the service's state directly; no scanning needs stopping here because this
            // path has no timer.
            IsConnected = isConnected;
        }

        private Dictionary<string, string> GetTrackErroProperty(string methodName)
        {
            // For example, a connect failure is tracked with the single entry
            // "SteDongleConnectionViewModel" mapped to "ConnectToSteDongleAsync", since nameof
            // yields the bare method name.
            return new Dictionary<string, string> { { nameof(SteDongleConnectionViewModel), methodName } };
        }

        private bool ValidateSelectedPlatform()
        {
            // Only the Android platform value passes; any other selected platform makes the
            // guarded methods no-ops.
            return ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android;
        }
    }
}
