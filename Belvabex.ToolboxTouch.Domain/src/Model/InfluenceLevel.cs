/*
 * Holds an influence level name for one language code. Name is declared as a 50-character column
 * and LanguageCode as a 20-character one.
 */
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class InfluenceLevel : ValidatableBindableBase
    {

        public int Id { get; set; }

        [MaxLength(50)]
        public string Name { get; set; }

        [MaxLength(20)]
        public string LanguageCode { get; set; }

    }
}
