/*
 * Pairs the shared ResponseResult outcome fields with one UserFavourite payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class UserFavouriteResponseModel : ResponseResult
    {
        public UserFavourite UserFavourite { get; set; }
    }
}
