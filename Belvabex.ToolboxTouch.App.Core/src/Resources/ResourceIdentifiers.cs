/*
 * Gives the tracker inspection screen's resource keys names of their own, each an alias of a key
 * in Constants.LocalizationKeys. The screen's code passes these names to the resource loader, and
 * the key values stay defined in one place.
 */
using Belvabex.ToolboxTouch.Domain.Data;

namespace Belvabex.ToolboxTouch.App.Core.Resources
{
    /// <summary>
    /// Resource keys of the tracker inspection screen, named as the resources are; each is the
    /// matching key in Constants.LocalizationKeys.
    /// </summary>
    public static class ResourceIdentifiers
    {
        /// <summary>
        /// Being const, each value is copied into the referencing code when it is compiled, so a
        /// change to a LocalizationKeys value reaches callers only after they are rebuilt.
        /// </summary>
        public const string AtPosition = Constants.LocalizationKeys.AT_POSITION;
        public const string Cancel = Constants.LocalizationKeys.CANCEL;
        public const string Conditions = Constants.LocalizationKeys.CONDITIONS;
        public const string DepthOneRequired = Constants.LocalizationKeys.DEPTH_ONE_REQUIRED;
        public const string DiscardTire = Constants.LocalizationKeys.DISCARD_TIRE;
        public const string Dismiss = Constants.LocalizationKeys.DISMISS;
        public const string MoveToCurrentPosition = Constants.LocalizationKeys.MOVE_TO_CURRENT_POSITION;
        public const string MoveToCurrentVehicle = Constants.LocalizationKeys.MOVE_TO_CURRENT_VEHICLE;
        public const string MovingTirePositionWillSetPreviousToUnknown = Constants.LocalizationKeys.MOVING_TIRE_POSITION_WILL_SET_PREVIOUS_TO_UNKNOWN;
        public const string MovingTireVehicleWillSetPreviousToUnknown = Constants.LocalizationKeys.MOVING_TIRE_VEHICLE_WILL_SET_PREVIOUS_TO_UNKNOWN;
        public const string OnVehicle = Constants.LocalizationKeys.ON_VEHICLE;
        public const string RecordRTDOne = Constants.LocalizationKeys.RECORD_RTD_ONE;
        public const string ReplaceMounted = Constants.LocalizationKeys.REPLACE_MOUNTED;
        public const string Searchormanuallyenter = Constants.LocalizationKeys.SEARCH_OR_MANUALLY_ENTER;
        public const string SetMountedTireToPendingReplaceWithScannedTire = Constants.LocalizationKeys.SET_MOUNTED_TIRE_TO_PENDING_REPLACE_WITH_SCANNED_TIRE;
        public const string SetSensorForMP = Constants.LocalizationKeys.SET_SENSOR_FOR_MP;
        public const string SetUniqueId = Constants.LocalizationKeys.SET_UNIQUE_ID;
        /// <summary>
        /// Adding a key here needs the matching entry in Constants.LocalizationKeys, or this line
        /// does not compile.
        /// </summary>
        public const string TireDoesNotMatch = Constants.LocalizationKeys.TIRE_DOES_NOT_MATCH;
    }
}
