using System;

namespace Belvabex.ToolboxTouch.Domain.Attributes
{
    /// <summary>
    /// Resource key of the text shown for a fleet visit status.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class VisitStatusMetaAttribute : Attribute
    {
        public string ResourceCode { get; set; }
    }
}
