/*
 * Joins account manager names into one comma-separated string with no spaces, so names A and B
 * give "A,B"; a null or empty sequence gives an empty string.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using System.Linq;

namespace Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods
{
    public static class FleetAccountManagerExtensionMethods
    {
        public static string GetAccountManagersName(this IEnumerable<FleetAccountManager> fleetAccountManagers)
        {
            if (fleetAccountManagers == null || !fleetAccountManagers.Any()) return string.Empty;
            var accountManagers = fleetAccountManagers.Select(a => a.AccountManagerName);
            return string.Join(",", accountManagers);
        }
    }
}
