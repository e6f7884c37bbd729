/*
 * Counts one critical condition when the wrapped detail's InaccessibleValve is true; false or null
 * count zero, and it never adds warnings.
 */
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.Models.Conditions
{
    public class InaccessibleValveCondition : InspectionCondition
    {
        private IHasInaccessibleValveCondition inspectionDetail;

        public InaccessibleValveCondition(IHasInaccessibleValveCondition inspectionDetail)
        {
            this.inspectionDetail = inspectionDetail;
        }

        public override double CriticalConditionCount => (inspectionDetail.InaccessibleValve == true) ? 1 : 0;
        public override double WarningConditionCount => 0;
    }
}
