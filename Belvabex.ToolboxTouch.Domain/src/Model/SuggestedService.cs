/*
 * A service option with an id and a name that are fixed at construction; only IsSelected can
 * change, and it starts false.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class SuggestedService
    {
        public SuggestedService(byte id, string name)
        {
            Id = id;
            Name = name;
            IsSelected = false;
        }

        public byte Id { get; }
        public string Name { get; }
        public bool IsSelected { get; set; }
    }
}
