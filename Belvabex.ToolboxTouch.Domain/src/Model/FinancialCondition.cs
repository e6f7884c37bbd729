/*
 * Id paired with a condition text; it carries no SQLite attributes.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FinancialCondition
    {
        public int Id { get; set; }

        public string Condition { get; set; }
    }
}
