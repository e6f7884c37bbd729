/*
 * Pairs the shared ResponseResult outcome fields with one TrackedTireFitmentHistory payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackedTireFitmentHistoryResponseModel : ResponseResult
    {
        public TrackedTireFitmentHistory TrackedTireFitmentHistoryModel { get; set; }
    }
}
