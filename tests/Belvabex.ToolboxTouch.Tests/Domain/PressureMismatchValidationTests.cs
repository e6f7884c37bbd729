using Belvabex.ToolboxTouch.Domain.MismatchValidations;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Xunit;

namespace Belvabex.ToolboxTouch.Tests.Domain
{
    public class PressureMismatchValidationTests
    {
        /// <summary>
        /// The policy screen starts from the unit's default and AddPolicyValidator checks it with
        /// InclusiveBetween(min, max): the default must lie in the range of its own unit, and the
        /// kPa limits are the bar limits in kPa (1 bar = 100 kPa).
        /// </summary>
        [Fact]
        public void MismatchDefaults_LieWithinTheirBounds_AndKpaBoundsAreTheBarBoundsInKpa()
        {
            IMismatchValidation bar = new BarPressureMismatchValidation();
            IMismatchValidation kpa = new KpaPressureMismatchValidation();
            IMismatchValidation psi = new PsiPressureMismatchValidation();

            foreach (var unit in new[] { bar, kpa, psi })
            {
                Assert.True(unit.GetMismatchMinimumValue() < unit.GetMismatchMaximumValue(), unit.GetType().Name);
                Assert.InRange(unit.GetMismatchDefaultValue(), unit.GetMismatchMinimumValue(), unit.GetMismatchMaximumValue());
            }

            Assert.Equal(bar.GetMismatchMinimumValue() * 100, kpa.GetMismatchMinimumValue(), 6);
            Assert.Equal(bar.GetMismatchMaximumValue() * 100, kpa.GetMismatchMaximumValue(), 6);
            Assert.Equal(bar.GetMismatchDefaultValue() * 100, kpa.GetMismatchDefaultValue(), 6);
        }
    }
}
