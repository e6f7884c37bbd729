/*
 * Holds one fleet account manager record as settable properties, and ToFleetAccountManager copies
 * all five of them unchanged into a new domain FleetAccountManager.
 */
using System;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.QueryModels
{
    public class FleetAccountManagerQueryModel
    {
        public int Id { get; set; }
        public int FleetId { get; set; }
        public Guid UserId { get; set; }
        public bool IsDeleted { get; set; }
        public string AccountManagerName { get; set; }

        /// <summary>
        /// A property added above has to be added to this initializer too, or it will not reach the
        /// domain object.
        /// </summary>
        public FleetAccountManager ToFleetAccountManager()
        {
            return new FleetAccountManager 
            {
                Id = Id,
                FleetId = FleetId,
                UserId = UserId,
                AccountManagerName = AccountManagerName,
                IsDeleted = IsDeleted
            };
        }
    }
}
