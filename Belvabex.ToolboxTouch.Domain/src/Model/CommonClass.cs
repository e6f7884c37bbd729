/*
 * Minimal data holder with one settable Name string, which stays null until assigned.
 */
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class CommonClass
    {
        public string Name { get; set; }
    }
}
