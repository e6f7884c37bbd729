/*
 * Declares telemetry calls: void, fire-and-forget methods for errors and events with optional
 * string property maps, typed methods for specific events, and setters for the last selected
 * fleet, depot and vehicle. Only ClearCachedSelectedData returns a Task that can be awaited.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IAnalyticsService
    {
        void TrackError(Exception e, IDictionary<string, string> properties = null);
        void TrackEvent(string eventString, IDictionary<string, string> properties = null);

        void TrackBluetoothProbeEvent(string bluetoothMessage);
        void TrackFleetDownSyncErrorEvent(string error);
        void TrackDownSyncTimerEvent(string eventName, string action, double timeTaken);
        void TrackUnknownTireEvent(string query);

        void SetLastSelectedFleet(Fleet fleet);
        /// <summary>
        /// This overload takes the abridged fleet model, so either fleet shape can be recorded.
        /// </summary>
        void SetLastSelectedFleet(FleetAbridgedModel fleet);
        void SetLastSelectedDepot(Depot depot);
        void SetLastSelectedVehicle(Vehicle vehicle);
        Task ClearCachedSelectedData();
        Dictionary<string, string> GetDefaultProperties();  
    }
}
