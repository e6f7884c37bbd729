/*
 * Tracks whether a valve cap is present or replaced on a detail and counts one warning when
 * neither is true, never any critical. The toggles write straight to the detail: marking replaced
 * clears presence, and marking present while replaced drops the replacement.
 */
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.Models.Conditions
{
    public class ValveCapCondition : InspectionCondition
    {
        private IHasValveCap inspectionDetail;

        public ValveCapCondition(IHasValveCap inspectionDetail)
        {
            this.inspectionDetail = inspectionDetail;
        }

        public override double CriticalConditionCount => 0;

        public override double WarningConditionCount => (inspectionDetail.IsCapPresent == true || inspectionDetail.IsReplace == true) ? 0 : 1;
        /// <summary>
        /// Unlike the warning count, a replaced cap still returns true here, as does a null
        /// presence flag.
        /// </summary>
        public bool HasMissingOrReplacedValveCap() => inspectionDetail.IsCapPresent != true || inspectionDetail.IsReplace == true;

        public void ToggleValveCapReplaced()
        {
            inspectionDetail.IsCapPresent = false;
            inspectionDetail.IsReplace = !(inspectionDetail.IsReplace ?? false);
        }

        public void ToggleIsCapPresent()
        {
            if (inspectionDetail.IsReplace == true)
            {
                inspectionDetail.IsCapPresent = true;
                inspectionDetail.IsReplace = false;
            }
            else inspectionDetail.IsCapPresent = !(inspectionDetail.IsCapPresent ?? false);
        }
    }
}
