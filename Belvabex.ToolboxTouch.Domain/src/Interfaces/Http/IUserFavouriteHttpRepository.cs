/*
 * Declares fetching all UserFavourite records as a list and uploading them one at a time, with
 * each upload's outcome returned as a Result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Http
{
    public interface IUserFavouriteHttpRepository
    {
        Task<List<UserFavourite>> GetUserFavourites();
        Task<Result> UploadUserFavourite(UserFavourite userFavourite);
    }
}
