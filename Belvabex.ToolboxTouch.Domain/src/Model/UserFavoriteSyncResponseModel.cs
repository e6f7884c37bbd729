/*
 * Holds the favourite results from a sync; the list is null until assigned.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    using System.Collections.Generic;

    public class UserFavoriteSyncResponseModel
    {
        public List<UserFavouriteResponseModel> UserFavouriteResponses { get; set; }
    }
}
