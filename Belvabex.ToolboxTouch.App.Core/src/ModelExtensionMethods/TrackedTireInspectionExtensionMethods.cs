/*
 * Builds valve cap and inaccessible valve conditions from a TrackedTireInspection by copying the
 * needed flags into small private wrappers that implement the condition interfaces. Each method
 * prefers the last inspection's values and falls back to the fitment values when no last
 * inspection is recorded. The conditions read and write only the wrapper, so toggles made on them
 * do not reach the TrackedTireInspection.
 */
using Belvabex.ToolboxTouch.App.Core.Models.Conditions;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods
{
    public static class TrackedTireInspectionExtensionMethods
    {
        public static ValveCapCondition ToValveCapCondition(this TrackedTireInspection self)
        {
            var wrapper = new TrackedTireInspectionToValveCapConditionWrapper();

            // A set first RTD reading marks a last inspection; a null cap flag from it counts as
            // present.
            if (self.LastInspectionRtd1 != null)
            {
                wrapper.IsCapPresent = self.LastInspectionIsCapPresent ?? true;
                wrapper.IsReplace = self.LastInspectionIsReplace;
            }
            else
            {
                wrapper.IsCapPresent = self.FitmentIsCapPresent;
                wrapper.IsReplace = self.FitmentIsReplace;
            }

            return new ValveCapCondition(wrapper);
        }

        public static InaccessibleValveCondition ToInaccessibleValveCondition(this TrackedTireInspection self)
        {
            var wrapper = new TrackedTireInaccessibleValveCondtionWrapper();

            // Here a last inspection is detected by its odometer reading id instead.
            if (self.LastInspectionOdometerReadingId != null)
            {
                wrapper.InaccessibleValve = self.LastInspectionInaccessibleValve;
            }
            else
            {
                wrapper.InaccessibleValve = self.FitmentInaccessibleValve;
            }

            return new InaccessibleValveCondition(wrapper);
        }

        class TrackedTireInspectionToValveCapConditionWrapper : IHasValveCap
        {
            public bool? IsCapPresent { get; set; }
            public bool? IsReplace { get; set; }
        }

        class TrackedTireInaccessibleValveCondtionWrapper : IHasInaccessibleValveCondition
        {
            public bool? InaccessibleValve { get; set; }
        }
    }
}
