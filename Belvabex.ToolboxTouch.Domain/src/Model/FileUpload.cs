/*
 * Holds a stream to upload with its stream name, file name and one key/value parameter; nothing
 * here disposes the stream.
 */
using System.Collections.Generic;
using System.IO;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FileUpload
    {
        public Stream Stream { get; set; }

        public string StreamName { get; set; }

        public KeyValuePair<string, string> Parameter { get; set; }

        public string FileName { get; set; }
    }
}
