
/*
 * Pairs an axle's name with its AxleType value.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class Axle
    {
        public string Name { get; set; }
        public AxleType AxleType { get; set; }
    }
}
