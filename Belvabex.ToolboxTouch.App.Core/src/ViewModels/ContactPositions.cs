/*
 * Holds an integer id paired with a position text; the constructor sets both, and both stay
 * publicly settable.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class ContactPositions
    {
        public int Id { get; set; }
        public string Position { get; set; }
        public ContactPositions(int id, string position)
        {
            Id = id;
            Position = position;
        }
    }
}
