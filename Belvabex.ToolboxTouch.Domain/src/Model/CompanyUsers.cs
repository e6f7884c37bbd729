/*
 * SQLite row for a company user, keyed by the user's Guid, carrying name, company and role text
 * plus a nullable status flag.
 */
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class CompanyUsers
    {
        [PrimaryKey]
        public System.Guid UserId { get; set; }

        [MaxLength(256)]
        public string UserName { get; set; }

        [MaxLength(50)]
        public string FirstName { get; set; }

        [MaxLength(50)]
        public string LastName { get; set; }

        public string FullName { get; set; }

        public string FullNameWithCompany
        {
            get
            {
                // Puts the last name before the first name, e.g. LastName "Smith", FirstName
                // "Ann", CompanyCode "C1" gives "Smith Ann(C1)"; no space precedes the
                // parenthesis.
                return LastName + " " + FirstName + "(" + CompanyCode + ")";
            }
        }

        public int? CompanyId { get; set; }

        public string CompanyName { get; set; }

        public string CompanyCode { get; set; }

        public string RoleName { get; set; }

        public bool? Status { get; set; }
    }
}
