/*
 * Model holding the database version number as text, capped at 50 characters.
 */
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class DatabaseMetadata : ValidatableBindableBase
    {
        [MaxLength(50)]
        public string VersionNumber { get; set; }
    }
}
