/*
 * Holds fleet fields copied from either a FleetAbridgedModel or a Fleet; the parameterless
 * constructor leaves every property at its default.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetModel
    {
        public FleetModel()
        {

        }

        /// <summary>
        /// Image and ParentCompanyName are not copied by this overload and stay null.
        /// </summary>
        public FleetModel(FleetAbridgedModel fleet)
        {
            // A null source leaves every property at its default instead of throwing.
            if (!ReferenceEquals(fleet, null))
            {
                Id = fleet.Id;
                Name = fleet.Name;
                AliasName = fleet.AliasName;
                IsContractedFleet = fleet.IsContractedFleet;
                CompanyId = fleet.CompanyId;
                SAPAccount = fleet.SAPAccount;
            }
        }

        /// <summary>
        /// Copies the same fields as the abridged overload, plus Image and ParentCompanyName.
        /// </summary>
        public FleetModel(Fleet fleet)
        {
            if (!ReferenceEquals(fleet, null))
            {
                Id = fleet.Id;
                Name = fleet.Name;
                AliasName = fleet.AliasName;
                IsContractedFleet = fleet.IsContractedFleet;
                Image = fleet.Image;
                CompanyId = fleet.CompanyId;
                ParentCompanyName = fleet.ParentCompanyName;
                SAPAccount = fleet.SAPAccount;
            }
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string AliasName { get; set; }
        public bool IsContractedFleet { get; set; }
        public string ParentCompanyName { get; set; }
        public string Image { get; set; }
        public int CompanyId { get; set; }
        /// <summary>
        /// Nullable, so a missing account stays null and is not confused with zero.
        /// </summary>
        public int? SAPAccount { get; set; }
    }
}
