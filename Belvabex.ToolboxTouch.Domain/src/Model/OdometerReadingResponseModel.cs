/*
 * Pairs the shared outcome fields with one OdometerReading, exposed as odometerReadingModel.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class OdometerReadingResponseModel:ResponseResult
    {
        public OdometerReading odometerReadingModel { get; set; }
    }
}
