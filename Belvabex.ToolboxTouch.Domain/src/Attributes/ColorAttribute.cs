using System;

namespace Belvabex.ToolboxTouch.Domain.Attributes
{
    /// <summary>
    /// Names the colour an enum value is shown in, e.g. "Green".
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ColorAttribute : Attribute
    {
        public ColorAttribute(string color)
        {
            Color = color;
        }

        public string Color { get; }
    }
}
