/*
 * Builds a new two-entry dictionary keyed by true and false, so a bool can be looked up to one of
 * two values.
 */
using System.Collections.Generic;

namespace Belvabex.Common.App.Core
{
    public static class DictionaryConversionHelper
    {
        public static Dictionary<bool, T> ForBool<T>(T trueValue, T falseValue)
        {
            return new Dictionary<bool, T> { { true, trueValue }, { false, falseValue } };
        }
    }
}
