/*
 * Validatable bindable record whose SQLite columns limit Name to 50 characters and LanguageCode to
 * 20.
 */
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TransportType : ValidatableBindableBase
    {
        public int Id { get; set; }
        [MaxLength(50)]
        public string Name { get; set; }
        [MaxLength(20)]
        public string LanguageCode { get; set; }
    }
}
