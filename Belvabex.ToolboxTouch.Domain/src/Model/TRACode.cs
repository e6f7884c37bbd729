/*
 * Plain SQLite record with an explicitly assigned primary key, a name, and active and deleted
 * flags.
 */
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TRACode : IHasId
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string TraName { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
    }
}
