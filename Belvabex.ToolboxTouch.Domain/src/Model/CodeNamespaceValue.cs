/*
 * SQLite row for one value within a code namespace, linked by CodeNamespaceId, with an integer
 * Value, a resource key, a nullable sort Order and active and deleted flags.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class CodeNamespaceValue
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public int CodeNamespaceId { get; set; }
        public int Value { get; set; }
        public string ResourceKey { get; set; }
        public string Description { get; set; }
        public int? Order { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
    }
}
