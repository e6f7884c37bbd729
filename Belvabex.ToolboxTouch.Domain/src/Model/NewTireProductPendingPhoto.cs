using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// The photo taken for a requested new tyre product.
    /// </summary>
    public class NewTireProductPendingPhoto
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
    }
}
