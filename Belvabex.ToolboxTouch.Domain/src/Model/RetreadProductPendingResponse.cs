/*
 * Pairs the shared ResponseResult outcome fields with one RetreadProductPending payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class RetreadProductPendingResponse : ResponseResult
    {
        public RetreadProductPending RetreadProductPending { get; set; }
    }
}
