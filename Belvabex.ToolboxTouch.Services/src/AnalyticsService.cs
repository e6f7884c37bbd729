using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Utilities;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Belvabex.ToolboxTouch.Services
{
    /// <summary>
    /// Sends errors to App Center Crashes and events to App Center Analytics. Every report carries
    /// the default properties: platform, environment and the fleet, depot and vehicle chosen last,
    /// with the caller's properties added on top (a caller's value wins over a default of the same
    /// name).
    /// </summary>
    public class AnalyticsService : IAnalyticsService
    {
        public const string PlatformProperty = "Platform";
        public const string EnvironmentProperty = "Environment";
        public const string FleetIdProperty = "FleetId";
        public const string FleetNameProperty = "FleetName";
        public const string DepotIdProperty = "DepotId";
        public const string DepotNameProperty = "DepotName";
        public const string VehicleIdProperty = "VehicleId";
        public const string VehicleNumberProperty = "VehicleNumber";

        private readonly object selectionLock = new object();
        private int? lastFleetId;
        private string lastFleetName;
        private int? lastDepotId;
        private string lastDepotName;
        private int? lastVehicleId;
        private string lastVehicleNumber;

        public void TrackError(Exception e, IDictionary<string, string> properties = null)
        {
            if (e == null)
            {
                return;
            }
            Crashes.TrackError(e, WithDefaultProperties(properties));
        }

        public void TrackEvent(string eventString, IDictionary<string, string> properties = null)
        {
            if (string.IsNullOrWhiteSpace(eventString))
            {
                return;
            }
            Analytics.TrackEvent(eventString, WithDefaultProperties(properties));
        }

        /// <summary>
        /// A probe message that could not be read as a value.
        /// </summary>
        public void TrackBluetoothProbeEvent(string bluetoothMessage)
        {
            TrackEvent("BluetoothProbeMessage", new Dictionary<string, string> { { "Message", bluetoothMessage ?? string.Empty } });
        }

        /// <summary>
        /// A down-sync step that failed; error holds the step's description.
        /// </summary>
        public void TrackFleetDownSyncErrorEvent(string error)
        {
            TrackEvent("FleetDownSyncError", new Dictionary<string, string> { { "Error", error ?? string.Empty } });
        }

        /// <summary>
        /// How long one download took: the event is the timer's name, action the download and
        /// timeTaken the seconds it took.
        /// </summary>
        public void TrackDownSyncTimerEvent(string eventName, string action, double timeTaken)
        {
            TrackEvent(eventName, new Dictionary<string, string>
            {
                { "Action", action ?? string.Empty },
                { "TimeTaken", timeTaken.ToString(CultureInfo.InvariantCulture) }
            });
        }

        /// <summary>
        /// The query that was run to find the unknown-casing tire.
        /// </summary>
        public void TrackUnknownTireEvent(string query)
        {
            TrackEvent("UnknownTire", new Dictionary<string, string> { { "Query", query ?? string.Empty } });
        }

        public void SetLastSelectedFleet(Fleet fleet)
        {
            lock (selectionLock)
            {
                lastFleetId = fleet?.Id;
                lastFleetName = fleet?.Name;
            }
        }

        public void SetLastSelectedFleet(FleetAbridgedModel fleet)
        {
            lock (selectionLock)
            {
                lastFleetId = fleet?.Id;
                lastFleetName = fleet?.Name;
            }
        }

        public void SetLastSelectedDepot(Depot depot)
        {
            lock (selectionLock)
            {
                lastDepotId = depot?.Id;
                lastDepotName = depot?.Name;
            }
        }

        public void SetLastSelectedVehicle(Vehicle vehicle)
        {
            lock (selectionLock)
            {
                lastVehicleId = vehicle?.Id;
                lastVehicleNumber = vehicle?.Number;
            }
        }

        /// <summary>
        /// Forgets the fleet, depot and vehicle chosen last, so later reports carry none.
        /// </summary>
        public Task ClearCachedSelectedData()
        {
            lock (selectionLock)
            {
                lastFleetId = null;
                lastFleetName = null;
                lastDepotId = null;
                lastDepotName = null;
                lastVehicleId = null;
                lastVehicleNumber = null;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Platform and environment always; the last fleet, depot and vehicle only when one is set.
        /// A new dictionary is returned on every call.
        /// </summary>
        public Dictionary<string, string> GetDefaultProperties()
        {
            var properties = new Dictionary<string, string>
            {
                { PlatformProperty, ApplicationHelper.SelectedPlatform.ToString() },
                { EnvironmentProperty, ApplicationContext.Environment ?? string.Empty }
            };

            lock (selectionLock)
            {
                if (lastFleetId.HasValue)
                {
                    properties[FleetIdProperty] = lastFleetId.Value.ToString(CultureInfo.InvariantCulture);
                    properties[FleetNameProperty] = lastFleetName ?? string.Empty;
                }
                if (lastDepotId.HasValue)
                {
                    properties[DepotIdProperty] = lastDepotId.Value.ToString(CultureInfo.InvariantCulture);
                    properties[DepotNameProperty] = lastDepotName ?? string.Empty;
                }
                if (lastVehicleId.HasValue)
                {
                    properties[VehicleIdProperty] = lastVehicleId.Value.ToString(CultureInfo.InvariantCulture);
                    properties[VehicleNumberProperty] = lastVehicleNumber ?? string.Empty;
                }
            }

            return properties;
        }

        private Dictionary<string, string> WithDefaultProperties(IDictionary<string, string> properties)
        {
            var merged = GetDefaultProperties();
            if (properties != null)
            {
                foreach (var property in properties)
                {
                    if (property.Key != null)
                    {
                        merged[property.Key] = property.Value;
                    }
                }
            }
            return merged;
        }
    }
}
