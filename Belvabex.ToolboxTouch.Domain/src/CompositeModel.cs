/*
 * Plain data holder with only auto-properties and no behaviour, flattening company, fleet, depot,
 * address, map position, user-favourite and code-value fields into one object. Nothing in it
 * checks or links these values, so which fields are filled depends on the code that builds an
 * instance.
 */
using System;

namespace Belvabex.ToolboxTouch.Domain
{
    public class CompositeModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string FleetAliasName { get; set; }
        public bool IsContractedFleet { get; set; }
        public string ParentCompanyName { get; set; }
        public string Image { get; set; }
        public int CompanyId { get; set; }
        /// <summary>
        /// The fleet, depot and account ids are nullable, so an absent link is null rather than 0,
        /// while CompanyId and Value default to 0.
        /// </summary>
        public int? FleetSAPAccount { get; set; }
        public int? DepotId { get; set; }
        public int? FleetId { get; set; }
        public int? SAPAccount { get; set; }
        public string DepotName { get; set; }
        public string DepotAliasName { get; set; }
        public string AddressLine1 { get; set; }
        public string PlaceName { get; set; }
        public string RegionName { get; set; }
        public string PostalCode { get; set; }
        public double? Longitude { get; set; }
        public double? Latitude { get; set; }
        public int? UserFavouriteId { get; set; }
        public Guid UserId { get; set; }
        public string CodeNamespaceCode { get; set; }
        public string Component { get; set; }
        public int Value { get; set; }
        public bool IsDeleted {get;set;}
        public bool IsUpdated { get; set; }

    }
}
