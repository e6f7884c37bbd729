
/*
 * SQLite row for a code namespace, keyed by Id, with code and name.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class CodeNamespace
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
