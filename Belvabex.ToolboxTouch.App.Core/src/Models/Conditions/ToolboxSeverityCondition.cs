/*
 * Maps an integer severity on a position detail to counts: 2 gives one critical, 1 gives one
 * warning, and any other value, such as 0, counts nothing.
 */
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.Models.Conditions
{
    public class ToolboxSeverityCondition : InspectionCondition
    {
        private IHasToolboxSeverity positionDetail;

        public ToolboxSeverityCondition(IHasToolboxSeverity positionDetail)
        {
            this.positionDetail = positionDetail;
        }

        public override double CriticalConditionCount
        {
            get
            {
                return positionDetail.Severity == 2 ? 1 : 0;
            }
        }

        public override double WarningConditionCount
        {
            get
            {
                return positionDetail.Severity == 1 ? 1 : 0;
            }
        }
    }
}
