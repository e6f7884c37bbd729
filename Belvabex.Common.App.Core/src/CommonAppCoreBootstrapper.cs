/*
 * Builds the list of assemblies searched for value converters by appending this library's assembly
 * to the caller's assemblies.
 */
using Belvabex.Common.App.Core.Utilities;
using MvvmCross.Exceptions;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Logging;

namespace Belvabex.Common.App.Core
{
    public static class CommonAppCoreBootstrapper
    {
        public static List<Assembly> FillValueConverters(IEnumerable<Assembly> registry)
        {
            // ToList builds a new list, so the caller's sequence is left untouched; a duplicate of
            // this assembly is not filtered out.
            var converters = registry.ToList();
            converters.Add(typeof(CommonAppCoreBootstrapper).Assembly);
            return converters;
        }
    }
}
