using System;
using System.Reflection;
using Belvabex.ToolboxTouch.Domain.Attributes;
using System.Collections.Concurrent;
using System.Linq;

namespace Belvabex.ToolboxTouch.Domain.Helpers
{
    /// <summary>
    /// This class provides a way to increase app performance
    /// by caching resource code strings from the
    /// DescriptionAttribute. This is an alternative to
    /// decorating each enum type with an extension method
    /// that uses MvxStringToTypeParser.
    /// </summary>
    public class DescriptionCache
    {
        /// <summary>
        /// Keys combine the enum type's full name and the value name, e.g. "Ns.Colour.Red" for
        /// Colour.Red.
        /// </summary>
        static readonly ConcurrentDictionary<string, string> cache = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// The first request for any value of an enum type caches every named value of that type.
        /// </summary>
        public static string Get(System.Enum enumValue)
        {
            var key = GetDictionaryKey(enumValue);
            if (!cache.ContainsKey(key))
            {
                AddToCache(enumValue);
            }

            return GetValueFromCache(enumValue);
        }

        private static string GetDictionaryKey(System.Enum enumValue)
        {
            // For combined flags or unnamed numbers, ToString gives "A, B" or a number. Such keys
            // never enter the cache, so Get returns null and repeats the reflection on each call.
            return string.Format("{0}.{1}", enumValue.GetType(), enumValue);
        }

        private static void AddToCache(System.Enum enumValue)
        {
            // It's possible that multiple threads will call AddToCache for the same
            // enumValue. This isn't a problem, because it would only add it once
            // to the dictionary. The reason this method is run each time for a missing key
            // is because we want to add all enums for a type in the first request to that type
            // as an optimisation
            foreach (System.Enum item in System.Enum.GetValues(enumValue.GetType()))
            {
                var key = GetDictionaryKey(item);
                var val = GetValueFromReflection(item);
                cache.GetOrAdd(key, val);
            }
        }

        private static string GetValueFromCache(System.Enum enumValue)
        {
            var key = GetDictionaryKey(enumValue);
            string val; 
            // Leaves val null when the key is absent.
            cache.TryGetValue(key, out val);
            return val;
        }

        private static string GetValueFromReflection(System.Enum enumValue)
        {
            // Uses this library's DescriptionAttribute and takes only the first one found. Without
            // it the enum name itself is returned.
            object[] attributes = enumValue.GetType().GetTypeInfo().GetDeclaredField(enumValue.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (!attributes.Any())
                return enumValue.ToString();
            return ((DescriptionAttribute)attributes.First()).ResourceCode;
        }
    }
}
