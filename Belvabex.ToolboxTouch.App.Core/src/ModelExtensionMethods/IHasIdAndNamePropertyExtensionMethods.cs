/*
 * Filters out items whose Name equals excludedName by ordinal, case-sensitive comparison, and
 * copies the rest into a new list so callers get a fixed snapshot.
 */
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods
{
    public static class IHasIdAndNamePropertyExtensionMethods
    {
        public static IReadOnlyCollection<T> ExceptName<T>(this IEnumerable<T> self, string excludedName) where T : IHasIdAndNameProperty
        {
            return self.Where(t => t.Name != excludedName).ToList();
        }
    }
}
