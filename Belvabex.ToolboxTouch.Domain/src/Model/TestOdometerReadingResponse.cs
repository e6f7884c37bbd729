/*
 * Pairs the shared ResponseResult outcome fields with one TestOdometerReading payload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TestOdometerReadingResponse : ResponseResult
    {
        public TestOdometerReading TestOdometerReading { get; set; }
    }
}
