/*
 * Classifies a mounting position as left, centre or right by comparing its XAxis with a centre
 * derived from the largest XAxis in the layout. It also picks the position description that
 * matches the user's country preference. The centre is recomputed from the full position list on
 * every call, so the three checks agree for the same list.
 */
using System.Linq;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Enums;

namespace Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods
{
    public static class VehicleLayoutMountingPositionExtensionMethods
    {
        public static bool IsLeftAxle(this VehicleLayoutMountingPosition self, IEnumerable<VehicleLayoutMountingPosition> mountingPositions)
        {
            // A null XAxis makes this comparison false, and the right and centre checks too, so
            // such a position is in no group.
            int? posValue = self.XAxis;
            int centerAxle = GetCenterAxle(mountingPositions);
            return posValue < centerAxle;
        }

        public static bool IsRightAxle(this VehicleLayoutMountingPosition self, IEnumerable<VehicleLayoutMountingPosition> mountingPositions)
        {
            int? posValue = self.XAxis;
            int centerAxle = GetCenterAxle(mountingPositions);
            return posValue > centerAxle;
        }

        public static bool IsCenterAxle(this VehicleLayoutMountingPosition self, IEnumerable<VehicleLayoutMountingPosition> mountingPositions)
        {
            int? posValue = self.XAxis;
            int centerAxle = GetCenterAxle(mountingPositions);
            return posValue == centerAxle;
        }

        /// <summary>
        /// USDescription is returned only when the country's PreferredMountingPositionDesc equals
        /// the US enum value. A null country or any other value gets Description.
        /// </summary>
        public static async Task<string> GetPreferredDescription(this VehicleLayoutMountingPosition self, IAccountService accountService)
        {
            var userCountry = await accountService.GetUserCountryAsync();
            if (userCountry?.PreferredMountingPositionDesc == (byte)MountingPositionDesc.US)
                return self.USDescription;

            return self.Description;
        }

        /// <summary>
        /// Grouping by YAxis still yields the overall largest XAxis, which is halved by integer
        /// division and increased by one. A maximum of 4 or 5 both give 3, so with XAxis 1–5,
        /// positions 1–2 are left, 3 is centre and 4–5 are right. An empty list, or one where every
        /// XAxis is null, makes Max return null, and .Value then throws InvalidOperationException.
        /// </summary>
        static int GetCenterAxle(IEnumerable<VehicleLayoutMountingPosition> mountingPositions)
            => mountingPositions.GroupBy(position => position.YAxis).Max(group => group.Max(position => position.XAxis)).Value / 2 + 1;
    }
}
