/*
 * Fixed psi bounds for the mismatch setting: a default of 5 within a range of 3 to 30, with each
 * call returning the same constant.
 */
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.MismatchValidations
{
    public class PsiPressureMismatchValidation : IMismatchValidation
    {
        public double GetMismatchDefaultValue()
        {
            return 5;
        }

        public double GetMismatchMaximumValue()
        {
            return 30;
        }

        public double GetMismatchMinimumValue()
        {
            return 3;
        }
    }
}
