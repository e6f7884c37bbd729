/*
 * Stores one SQLite row saying whether a fleet may use a feature, identified by a string key, with
 * a soft-delete flag.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    using SQLite;

    public class FleetPermissionSetting
    {
        /// <summary>
        /// Id is the SQLite table key, so each row needs a distinct Id.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        public string FeatureKey { get; set; }

        public int FleetId { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Allow the feature or not
        /// </summary>
        public bool IsAllow { get; set; }

        /// <summary>
        /// Nullable, so unset can be told apart from false.
        /// </summary>
        public bool? ExceptAccountManager { get; set; }
    }
}
