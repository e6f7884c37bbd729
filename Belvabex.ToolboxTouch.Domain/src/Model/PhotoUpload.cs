/*
 * Groups a photo's stream with its stream name, its file name and a single string key-value
 * parameter.
 */
using System.Collections.Generic;
using System.IO;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class PhotoUpload
    {
        public Stream Stream { get; set; }
        public string StreamName { get; set; }
        public KeyValuePair<string, string> Parameter { get; set; }
        public string PhotoFileName { get; set; }
    }
}
