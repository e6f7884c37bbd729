/*
 * Selectable scrapped inspection condition; a Damage converts implicitly into one, copying Id and
 * DisplayName and starting unselected, and the damage must not be null.
 */
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.Models.ScrappedInspection
{
    public class Condition
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
        public bool IsSelected { get; set; }

        public static implicit operator Condition(Damage damage)
        {
            return new Condition
            {
                Id = damage.Id,
                DisplayName = damage.DisplayName,
                IsSelected = false
            };
        }
    }
}
