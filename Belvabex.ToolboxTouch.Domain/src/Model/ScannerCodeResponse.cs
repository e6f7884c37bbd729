/*
 * Pairs the shared outcome fields with one ScannerCode, exposed as scannerCodeModel.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class ScannerCodeResponse : ResponseResult
    {
        public ScannerCode scannerCodeModel { get; set; }
    }
}
