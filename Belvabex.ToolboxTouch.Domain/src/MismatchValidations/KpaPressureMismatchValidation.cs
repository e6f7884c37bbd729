/*
 * Fixed kPa bounds for the mismatch setting: a default of 50 within 25 to 200. These are the bar
 * values times 100, since 1 bar is 100 kPa.
 */
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.MismatchValidations
{
    public class KpaPressureMismatchValidation : IMismatchValidation
    {
        public double GetMismatchMinimumValue()
        {
            return 25;
        }

        public double GetMismatchMaximumValue()
        {
            return 200;
        }

        public double GetMismatchDefaultValue()
        {
            return 50;
        }
    }
}
