/*
 * Pairs the shared ResponseResult outcome fields with one NewTireProductpending payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class NewTireProductPendingResponse : ResponseResult
    {
        public NewTireProductpending NewTireProductPending { get; set; }
    }
}
