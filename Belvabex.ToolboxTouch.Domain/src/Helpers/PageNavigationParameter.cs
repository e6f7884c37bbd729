using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model;
using Newtonsoft.Json;

namespace Belvabex.ToolboxTouch.Domain.Helpers
{
    /// <summary>
    /// Parameters passed from one page to the next. ToString gives its JSON text, and that text
    /// converts back into an equal parameter, so it can travel where only strings are passed.
    /// </summary>
    public class PageNavigationParameter
    {
        public PageNavigationParameter()
        {
            Parameters = new Dictionary<string, string>();
        }

        public NavigationPageName From { get; set; }

        public NavigationPageName To { get; set; }

        public Dictionary<string, string> Parameters { get; set; }

        public Fleet FleetObj { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Reads the JSON text made by ToString. Text that is not such JSON (e.g. a bare id)
        /// gives a parameter with no entries; null gives null.
        /// </summary>
        public static implicit operator PageNavigationParameter(string text)
        {
            if (text == null)
                return null;

            PageNavigationParameter parameter = null;
            try
            {
                if (text.TrimStart().StartsWith("{"))
                    parameter = JsonConvert.DeserializeObject<PageNavigationParameter>(text);
            }
            catch (JsonException)
            {
                parameter = null;
            }

            parameter = parameter ?? new PageNavigationParameter();
            if (parameter.Parameters == null)
                parameter.Parameters = new Dictionary<string, string>();
            return parameter;
        }
    }
}
