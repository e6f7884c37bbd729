using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// What an RFID tag read gives: the tyre serial number and its DOT week and year.
    /// </summary>
    public class RFIDResult
    {
        public string SerialNumber { get; set; }
        public string DotWeekYear { get; set; }
    }
}
