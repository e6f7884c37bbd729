using System;
using System.Collections.Generic;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model.Logging
{
    /// <summary>
    /// A logged error (or other note) kept locally: a key and its text.
    /// </summary>
    public class ErrorTracking : IHasId
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public DateTime CreatedDateTime { get; set; }
    }
}
