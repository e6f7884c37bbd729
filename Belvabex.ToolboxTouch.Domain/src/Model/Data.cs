/*
 * Validatable bindable X/Y pair of doubles; its plain setters raise no change notifications.
 */
using Belvabex.ToolboxTouch.Domain.Validation;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class Data : ValidatableBindableBase
    {
        public double X { get; set; }

        public double Y { get; set; }
    }
}
