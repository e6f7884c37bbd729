/*
 * Pairs an optional id with a name for selection. The constructor sets both, and sqlite-net gives
 * Name a 20-character column length.
 */
using Belvabex.ToolboxTouch.Domain.Validation;

using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class SimpleSelectable : ValidatableBindableBase
    {
        public SimpleSelectable(int? id, string name)
        {
            Id = id;
            Name = name;
        }

        public int? Id { get; set; }

        [MaxLength(20)]
        public string Name { get; set; }
    }
}
