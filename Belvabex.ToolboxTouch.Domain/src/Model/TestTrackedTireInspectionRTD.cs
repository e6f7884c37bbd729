using System;
using System.Collections.Generic;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// The tread depth measurements of one groove in a test tracked tyre inspection. IdTemp keys rows not yet stored on the server.
    /// </summary>
    public class TestTrackedTireInspectionRTD : IHasId, IIsUpdated, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int TestTrackedTireInspectionId { get; set; }
        [MaxLength(50)]
        public string IdTemp { get; set; }
        public byte? NoOfMeasurements { get; set; }
        public decimal? Rtd { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsUpdated { get; set; }
    }
}
