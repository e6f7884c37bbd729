using System;
using System.Collections.Generic;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// A damage recorded in a test tracked tyre inspection.
    /// </summary>
    public class TestTrackedTireInspectionDamage : IHasId, IIsUpdated, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int TestTrackedTireInspectionId { get; set; }
        public int DamageId { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsUpdated { get; set; }
    }
}
