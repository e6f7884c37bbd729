/*
 * Mutable latitude/longitude pair of doubles; the constructor sets both, and either can be changed
 * afterwards.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class Coordinate
    {
        public Coordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
