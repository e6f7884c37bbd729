/*
 * Counts one critical or one warning for a damage according to its DamageLevel, and zero for any
 * other level; Damage must not be null when counts are read.
 */
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.Models.Conditions
{
    public class DamageCondition : InspectionCondition
    {
        public DamageCondition(Damage damage)
        {
            Damage = damage;
        }

        public Damage Damage { get; }

        public override double CriticalConditionCount => Damage.DamageLevel == DamageLevel.Critical ? 1 : 0;

        public override double WarningConditionCount => Damage.DamageLevel == DamageLevel.Warning ? 1 : 0;
    }
}
