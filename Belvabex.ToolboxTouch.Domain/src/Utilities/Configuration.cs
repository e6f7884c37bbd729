/*
 * Instance form of the four settings that ApplicationContext holds statically; nothing here copies
 * values between them.
 */
namespace Belvabex.ToolboxTouch.Domain.Utilities
{
    public class Configuration
    {
        public string ApiUrl { get; set; }
        public string AppCenterSecret { get; set; }
        public string Environment { get; set; }
        public string WebUrl { get; set; }
    }
}
