/*
 * Describes a vehicle maker, with flags for power-unit and trailer makers. IsDeleted is ignored by
 * SQLite, so it is never stored and is false after a load.
 */
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class Maker : ValidatableBindableBase, IHasId
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsPowerUnitMaker { get; set; }
        public bool IsTrailerMaker { get; set; }
        [Ignore]
        public bool IsDeleted { get; set; }
    }
}
