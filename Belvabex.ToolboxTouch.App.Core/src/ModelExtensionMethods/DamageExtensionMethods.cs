/*
 * Extensions on Damage: ToCondition wraps it in a DamageCondition for counting, and
 * IsMisalignedHandHolds is true only for Id 330, false for a null damage.
 */
using Belvabex.ToolboxTouch.App.Core.Models.Conditions;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods
{
    public static class DamageExtensionMethods
    {
        public static DamageCondition ToCondition(this Damage self)
        {
            return new DamageCondition(self);
        }

        public static bool IsMisalignedHandHolds(this Damage self)
        {
            return self?.Id == 330;
        }
    }
}
