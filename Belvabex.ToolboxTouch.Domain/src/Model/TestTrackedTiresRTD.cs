using System;
using System.Collections.Generic;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Original tread depths of a tracked tyre in a test. IdTemp keys rows not yet stored on the server.
    /// </summary>
    public class TestTrackedTiresRTD : IHasId, IIsUpdated, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int TrackedTireId { get; set; }
        [MaxLength(50)]
        public string IdTemp { get; set; }
        public decimal? Rtd { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsUpdated { get; set; }
    }
}
