/*
 * Marker attribute with no data that may be placed only on properties; the code that reads it
 * gives it meaning.
 */
using System;
namespace Belvabex.Common.App.Core
{
    [AttributeUsage(AttributeTargets.Property)]
    public class RestorableStateAttribute : Attribute
    {
        public RestorableStateAttribute()
        {
        }
    }
}
