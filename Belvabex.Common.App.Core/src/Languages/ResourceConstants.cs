/*
 * Holds the localisation keys as string constants, so callers pass a named constant to the
 * resource loader instead of a literal; each value must match the resource name exactly, spelling
 * included, or the lookup misses.
 */
namespace Belvabex.Common.App.Core.Languages
{
    /// <summary>
    /// Keys of the localised strings, for IResourceLoader.GetString. Each key is the resource
    /// name itself.
    /// </summary>
    public static class ResourceConstants
    {
        public const string AxlePressureMismatch = "AxlePressureMismatch";
        public const string Cancel = "Cancel";
        public const string CriticalLimit = "CriticalLimit";
        public const string DualPressureMismatch = "DualPressureMismatch";
        /// <summary>
        /// The value keeps the spelling of the resource name, so the constant and the resource must
        /// change together.
        /// </summary>
        public const string InternetConnetionRequired = "InternetConnetionRequired";
        public const string Loading = "Loading";
        public const string MaintenanceStandardsAndTolerances = "MaintenanceStandardsAndTolerances";
        public const string Name = "Name";
        public const string PolicyDetails = "PolicyDetails";
        public const string Save = "Save";
        public const string TireSizes = "TireSizes";
        public const string VehicleLayout = "VehicleLayout";
        public const string VehicleNotSeen = "VehicleNotSeen";
        public const string WarningLimit = "WarningLimit";
    }
}
