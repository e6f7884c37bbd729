/*
 * Fixed bounds for a pressure mismatch setting in bar: a default of 0.5 inside a range of 0.25 to
 * 2, with each call returning the same constant.
 */
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.MismatchValidations
{
    public class BarPressureMismatchValidation : IMismatchValidation
    {
        public double GetMismatchDefaultValue()
        {
            return 0.5;
        }

        public double GetMismatchMaximumValue()
        {
            return 2;
        }

        public double GetMismatchMinimumValue()
        {
            return 0.25;
        }
    }
}
