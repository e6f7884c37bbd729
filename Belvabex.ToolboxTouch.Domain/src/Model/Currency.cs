/*
 * Currency row keyed by a supplied Id, holding a name, a symbol and a code, each capped by
 * MaxLength, on the validatable bindable base.
 */
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class Currency: ValidatableBindableBase
    {
        [PrimaryKey]
        public int Id { get; set; }

        [MaxLength(100)]
        public string Name { get; set; }

        [MaxLength(20)]
        public string Symbol { get; set; }
        [MaxLength(20)]
        public string Code { get; set; }
    }
}
