using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Helpers
{
    /// <summary>
    /// Named text values passed to the next page.
    /// </summary>
    public class SimpleNavigationParameter
    {
        public SimpleNavigationParameter()
        {
            Parameters = new Dictionary<string, string>();
        }

        public Dictionary<string, string> Parameters { get; set; }
    }
}
