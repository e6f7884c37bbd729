/*
 * Builds display text for a fleet vehicle's permitted tire sizes. When every permitted size has
 * the same name, the result is one "all axles" line; otherwise it is one entry per size, joined
 * with commas. The detail level decides whether each entry names the axle type in full through a
 * resource, by a short code, or not at all. Each entry's axle type comes from matching its
 * AxleCode against the layout's axle numbers.
 */
using System.Collections.Generic;
using System.Linq;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.Common.App.Core.ModelExtensionMethods
{
    /// <summary>
    /// For axle code "1", Full gives "1-&lt;localized type&gt;: size", Abbreviated gives "1 - S :
    /// size", and None gives "1-size".
    /// </summary>
    public enum AxleDetailLevel
    {
        Full,
        Abbreviated,
        None
    }
    public static class IHasFleetVehiclePermittedSizesExtensionMethods
    {
        public static string GetTireSizesText(this IHasFleetVehicleLayoutWithPermittedTireSizes self, IResourceLoader resourceLoader, AxleDetailLevel axleDetailLevel = AxleDetailLevel.Full)
        {
            // Only a null owner is handled here, and it yields an empty string.
            if (self == null) return string.Empty;

            // An empty size list also counts as matching, which gives the "all" text with an empty
            // size name.
            if (AllTireSizesMatch(self))
            {
                return GetTireSizesTextForMatchingTireSizes(self, resourceLoader, axleDetailLevel);
            }

            return GetTireSizesTextForMultipleTireSizes(self, resourceLoader, axleDetailLevel);
        }

        /// <summary>
        /// Same as GetTireSizesText at the Abbreviated level, for example "1 - S : A , 2 - D : B".
        /// </summary>
        public static string FormatPermittedTireSizeForPolicyName(this IHasFleetVehicleLayoutWithPermittedTireSizes self, IResourceLoader resourceLoader)
        {
            return self.GetTireSizesText(resourceLoader, AxleDetailLevel.Abbreviated);
        }

        /// <summary>
        /// Compares each name with the first size's name: names A, A, A match, while A, A, B do
        /// not.
        /// </summary>
        static bool AllTireSizesMatch(this IHasFleetVehicleLayoutWithPermittedTireSizes self)
        {
            return self.FleetVehiclePermittedSizes
                                             .All(f => f.Size.Name == (self.FleetVehiclePermittedSizes.FirstOrDefault()?.Size.Name ?? string.Empty));
        }

        static string GetTireSizesTextForMatchingTireSizes(this IHasFleetVehicleLayoutWithPermittedTireSizes self, IResourceLoader resourceLoader, AxleDetailLevel axleDetailLevel)
        {
            // FirstOrDefault gives null when there are no sizes, so an empty list that passed the
            // match check gives an empty size name here.
            var tireSize = self.FleetVehiclePermittedSizes.FirstOrDefault()?.Size.Name ?? string.Empty;
            // Abbreviated uses the "All" resource with a space before the colon; Full and None
            // both use "AllAxle".
            if (axleDetailLevel == AxleDetailLevel.Abbreviated)
            {
                return resourceLoader.GetString("All") + " : " + tireSize;
            }

            return resourceLoader.GetString("AllAxle") + ": " + tireSize;
        }

        static string GetTireSizesTextForMultipleTireSizes(this IHasFleetVehicleLayoutWithPermittedTireSizes self, IResourceLoader resourceLoader, AxleDetailLevel axleDetailLevel)
        {
            var sizesText = self.FleetVehiclePermittedSizes.Select(fleetVehicleSize => GetTextForSize(self, resourceLoader, fleetVehicleSize, axleDetailLevel));
            if (axleDetailLevel == AxleDetailLevel.Abbreviated)
            {
                // Abbreviated joins with " , " to suit its spaced entries; the trims strip any
                // trailing spaces and commas from the end of the joined text.
                return string.Join(" , ", sizesText).TrimEnd(' ').TrimEnd(',').TrimEnd(' ');
            }
            return string.Join(", ", sizesText).TrimEnd(' ').TrimEnd(',');
        }


        /// <summary>
        /// Keys must equal AxleType names with spaces removed, as GetAxleTypeBySize produces them.
        /// An axle type missing here makes the Abbreviated lookup throw KeyNotFoundException.
        /// </summary>
        static Dictionary<string, string> axleAbbreviations = new Dictionary<string, string>
        {
            { "Steer", "S" },
            { "Drive", "D" },
            { "FreeRolling", "FR" },
            { "SteerDrive", "SD" },
            { "Lift", "L" },
            { "Tag", "T" },
            { "TrailerLift", "TL" },
            { "TrailerSteer", "TS" }
        };

        static string GetTextForSize(this IHasFleetVehicleLayoutWithPermittedTireSizes self, IResourceLoader resourceLoader, FleetVehiclePermittedSize size, AxleDetailLevel axleLevelDetail)
        {
            switch (axleLevelDetail)
            {
                case AxleDetailLevel.Full:
                    return size.AxleCode + "-" + GetAxleTypeBySize(resourceLoader, size, self) + ": " + size.Size.Name;
                case AxleDetailLevel.Abbreviated:
                    // The abbreviation uses the raw enum name rather than the localized one, so it
                    // is the same in every language.
                    return size.AxleCode + " - " + axleAbbreviations[GetAxleTypeBySize(size, self)] + " : " + size.Size.Name;
                default:
                    return size.AxleCode + "-" + size.Size.Name;
            }

        }

        static string GetAxleTypeBySize(IResourceLoader resourceLoader, FleetVehiclePermittedSize size, IHasFleetVehicleLayoutWithPermittedTireSizes group)
        {
            return resourceLoader.GetString(GetAxleTypeBySize(size, group));
        }

        static string GetAxleTypeBySize(FleetVehiclePermittedSize size, IHasFleetVehicleLayoutWithPermittedTireSizes group)
        {
            // AxleCode must be integer text such as "2", or int.Parse throws FormatException. The
            // first axle detail with that AxleNumber supplies the type id.
            var axleType = (AxleType)group.FleetVehicleLayout.VehicleLayout.AxleDetails.FirstOrDefault(axle => axle.AxleNumber == int.Parse(size.AxleCode)).AxleTypeId;
            return axleType.ToString().Replace(" ", "");
        }
    }
}
