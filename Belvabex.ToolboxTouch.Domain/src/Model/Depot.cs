/*
 * Fleet depot stored as a SQLite row and bound to the UI as a validatable object. Only Name
 * notifies listeners through SetProperty and carries a Required rule with a resource-based
 * message; the other columns are plain auto-properties. Ignored properties hold in-memory extras
 * and derived labels that are not persisted.
 */
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using System.ComponentModel.DataAnnotations;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class Depot : ValidatableBindableBase
    {
        public Depot()
        {

        }

        /// <summary>
        /// Sets only the Id; every other field keeps its default.
        /// </summary>
        public Depot(int fleetDepotId)
        {
            Id = fleetDepotId;
        }

        [PrimaryKey]
        public int Id { get; set; }

        public int FleetId { get; set; }      
    
        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string AliasName { get; set; }

        public bool FleetIsUsingTPMS { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsManagedLocation { get; set; }

        public double? Longitude { get; set; }

        public double? Latitude { get; set; }        

        public bool RequireDOT { get; set; }       

        private string _name;
        [SQLite.MaxLength(100), Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public string Name {get { return _name; }
            // The property name is passed as a string literal, so it must be changed along with
            // the property if Name is renamed.
            set {SetProperty(ref _name, value, "Name");}
        }    

        public string PostalCode { get; set; }

        public int? SAPAccount { get; set; }        

        public bool AddUnknownTireDuringRegistration { get; set; }

        public int? CountryId { get; set; }

        public string PlaceName { get; set; }

        public string RegionName { get; set; }

        public string RegionNameShort { get; set; }

        [Ignore]
        public string AllDepotIds { get; set; }

        [Ignore]
        public string CountryName { get; set; }

        [Ignore]
        public string DisplayName
        {
            get
            {
                // AliasName wins when it has non-whitespace text, e.g. alias "North" with name
                // "Depot 7" shows "North"; otherwise Name is returned, even if null.
                if (!string.IsNullOrWhiteSpace(AliasName))
                {
                    return AliasName;
                }
                else
                {
                    return Name;
                }
            }
        }
       
        [Ignore]
        public bool IsSelected { get; set; }

        [Ignore]
        public string PlaceNameAndRegionNameValue
        {
            get
            {
                // Needs PlaceName; RegionName is appended after a space even when null, e.g.
                // "Ghent" with no region gives "Ghent " with a trailing space.
                if (!string.IsNullOrWhiteSpace(PlaceName))
                {
                    return PlaceName + " " + RegionName;
                }
                return string.Empty;

            }
        }
    }
}
