using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Belvabex.ToolboxTouch.Domain.Helpers
{
    /// <summary>
    /// Small shared helpers: sync time stamps, audit fields of stored rows, checksums and
    /// parsing of "key=value" parameter strings.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Label of the tread depth unit in force, shown next to tread depths in reports.
        /// </summary>
        public static string TreadDepthUnit { get; set; }

        /// <summary>
        /// The current UTC time in Belvabex.ToolboxTouch.Domain.Data.Constants.DOWNLOAD_DATETIME_FORMAT, as stored for the last
        /// download of a table and sent back to the server.
        /// </summary>
        public static string GetUpdatedDateTime()
        {
            return DateTime.UtcNow.ToString(Belvabex.ToolboxTouch.Domain.Data.Constants.DOWNLOAD_DATETIME_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// For a new row: CreatedDateTime and LastUpdateDateTime become now (UTC) and IsUpdated
        /// true, on whichever of these properties the entity has.
        /// </summary>
        public static void UpdateCommonFieldsForAdd(object entity)
        {
            if (entity == null)
                return;

            var now = DateTime.UtcNow;
            SetIfPresent(entity, "CreatedDateTime", now);
            SetIfPresent(entity, "LastUpdateDateTime", now);
            SetIfPresent(entity, "IsUpdated", true);
        }

        /// <summary>
        /// For a changed row: LastUpdateDateTime becomes now (UTC) and IsUpdated true.
        /// </summary>
        public static void UpdateCommonFieldsForUpdate(object entity)
        {
            if (entity == null)
                return;

            SetIfPresent(entity, "LastUpdateDateTime", DateTime.UtcNow);
            SetIfPresent(entity, "IsUpdated", true);
        }

        /// <summary>
        /// Lower-case hex MD5 of the UTF-8 text; an empty string for null.
        /// </summary>
        public static string ComputeMD5(string input)
        {
            if (input == null)
                return string.Empty;

            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                var builder = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                    builder.Append(b.ToString("x2", CultureInfo.InvariantCulture));
                return builder.ToString();
            }
        }

        /// <summary>
        /// Splits "a=1,b=2" (with the given separator between pairs) into a dictionary. Parts
        /// without "=" are skipped; a later key overwrites an earlier one. Null for empty input.
        /// </summary>
        public static Dictionary<string, string> SplitStringParametersToDictionary(string parameters, char separator)
        {
            if (string.IsNullOrWhiteSpace(parameters))
                return null;

            var result = new Dictionary<string, string>();
            foreach (var part in parameters.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries))
            {
                var index = part.IndexOf('=');
                if (index <= 0)
                    continue;

                result[part.Substring(0, index).Trim()] = part.Substring(index + 1).Trim();
            }

            return result;
        }

        private static void SetIfPresent(object entity, string propertyName, object value)
        {
            var property = entity.GetType().GetRuntimeProperty(propertyName);
            if (property == null || !property.CanWrite)
                return;

            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (type == value.GetType())
                property.SetValue(entity, value);
        }
    }
}
