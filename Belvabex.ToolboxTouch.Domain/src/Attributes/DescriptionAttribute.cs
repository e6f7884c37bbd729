using System;

namespace Belvabex.ToolboxTouch.Domain.Attributes
{
    /// <summary>
    /// Describes an enum value: ResourceCode is the key of its localized text, Code a short code
    /// sent or stored in its place, Abbreviation a short unit symbol.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class DescriptionAttribute : Attribute
    {
        public string ResourceCode { get; set; }

        public string Code { get; set; }

        public string Abbreviation { get; set; }
    }
}
