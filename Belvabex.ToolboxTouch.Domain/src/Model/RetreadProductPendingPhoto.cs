using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// The photo taken for a requested retread product.
    /// </summary>
    public class RetreadProductPendingPhoto
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
    }
}
