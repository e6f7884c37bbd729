/*
 * Pairs a language code with its display name; it has no binding or storage attributes.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class Languages
    {
     
        public string Code { get; set; }

        public string Name { get; set; }
    }
}
