/*
 * Holds one depot record as a flat set of settable properties and turns it into a domain Depot
 * through ToDepot, which copies every value across unchanged. A second, smaller class carries only
 * an inspection id paired with an individual vehicle id and has no mapping method.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.QueryModels
{
    public class DepotQueryModel
    {
        public int Id { get; set; }
        public int FleetId { get; set; }
        public string Name { get; set; }
        public string AliasName { get; set; }
        public bool IsDeleted { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string PostalCode { get; set; }
        /// <summary>
        /// Nullable, so a record with no account keeps null here and passes it on to Depot as null
        /// rather than zero.
        /// </summary>
        public int? SAPAccount { get; set; }
        public string RegionName { get; set; }
        public string PlaceName { get; set; }
        public string CountryName { get; set; }
        /// <summary>
        /// Longitude and Latitude are nullable as well, so a depot without coordinates reaches
        /// Depot with both left null.
        /// </summary>
        public double? Longitude { get; set; }
        public double? Latitude { get; set; }
        public bool FleetIsUsingTPMS { get; set; }
        public bool IsActive { get; set; }
        public bool AddUnknownTireDuringRegistration { get; set; }
        public bool RequireDOT { get; set; }
        public bool IsManagedLocation { get; set; }

        /// <summary>
        /// Builds a new Depot on each call. Any property added to this class must also be added to
        /// this initializer, or its value will be dropped when converting.
        /// </summary>
        public Depot ToDepot()
        {
            return new Depot
            {
                Id = Id,
                FleetId = FleetId,
                Name = Name,
                AliasName = AliasName,
                IsDeleted = IsDeleted,
                IsManagedLocation = IsManagedLocation,
                AddressLine1 = AddressLine1,
                AddressLine2 = AddressLine2,
                PostalCode = PostalCode,
                SAPAccount = SAPAccount,
                RegionName = RegionName,
                PlaceName = PlaceName,
                CountryName = CountryName,
                Longitude = Longitude,
                Latitude = Latitude,
                FleetIsUsingTPMS = FleetIsUsingTPMS,
                IsActive = IsActive,
                AddUnknownTireDuringRegistration = AddUnknownTireDuringRegistration,
                RequireDOT = RequireDOT
            };
        }
    }

    /// <summary>
    /// Only holds the two ids; nothing in this class fills or converts them.
    /// </summary>
    public class DepotVehicleLatestInspectionModel
    {
        public int InspectionId { get; set; }
        public int IndividualVehicleId { get; set; }
    }
}
