/*
 * Wraps a Damage for selection lists through a public readonly field; AdditionalText is a get-only
 * auto-property never assigned here, so it stays null.
 */
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableDamage : Selectable
    {
        public readonly Damage Damage;

        public SelectableDamage(Damage damage)
        {
            Damage = damage;
        }

        public override string DisplayText => Damage.DisplayName;

        public override string AdditionalText { get; }

        public override int? Id => Damage.Id;
    }
}
