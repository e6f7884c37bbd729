using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class DamageCategory : IHasId

    {
        [PrimaryKey]
        public int Id { get; set; }

        public int DamageId { get; set; }

        public byte Category { get; set; }

        /// <summary>
        /// This is ignored by SQLite, so IsActive is never persisted and reads back false.
        /// </summary>
        [Ignore]
        public bool IsActive { get; set; }

        /// <summary>
        /// Where a damage lies, as held by Damage.Category: on the tread (worn) or on the rim
        /// side; the numbers are those of DamageScreenCategory.
        /// </summary>
        public enum DamageLocationType : byte
        {
            OnThread = 1,
            OnRim = 2
        }

    }

}
