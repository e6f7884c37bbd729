/*
 * Plain copy of a subset of Depot fields, with no SQLite attributes or change notification.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class DepotModel
    {
        public DepotModel()
        {

        }
        public DepotModel(Depot depot)
        {
            // A null depot leaves every property at its default, so Id is 0 and the strings are
            // null.
            if(depot != null)
            {
                // Only these fields are copied; AddressLine2, the flags, CountryId and
                // RegionNameShort are not carried over.
                Id = depot.Id;
                FleetId = depot.FleetId;
                Name = depot.Name;            
                AliasName = depot.AliasName;
                SAPAccount = depot.SAPAccount;
                AddressLine1 = depot.AddressLine1;
                PlaceName = depot.PlaceName;
                RegionName = depot.RegionName;
                PostalCode = depot.PostalCode;
                Latitude = depot.Latitude;
                Longitude = depot.Longitude;
            }
        }

        public int Id { get; set; }

        public int FleetId { get; set; }

        public int? SAPAccount { get; set; }

        public string Name { get; set; }

        public string AliasName { get; set; }

        public string AddressLine1 { get; set; }

        public string PlaceName { get; set; }

        public string RegionName { get; set; }

        public string PostalCode { get; set; }

        public double? Longitude { get; set; }

        public double? Latitude { get; set; }
    }
}
