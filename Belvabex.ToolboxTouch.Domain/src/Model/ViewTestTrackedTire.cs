using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// A tracked tyre taking part in a test instruction (read from the server's view of the same name). Status holds a TrackedTireStatus value.
    /// </summary>
    public class ViewTestTrackedTire : ValidatableBindableBase, IHasId
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int TestInstructionId { get; set; }
        public int FleetId { get; set; }
        [MaxLength(50)]
        public string TireNumber { get; set; }
        [MaxLength(200)]
        public string ProductName { get; set; }
        public byte Status { get; set; }
        [MaxLength(20)]
        public string Color { get; set; }
        [Ignore]
        public string ValidationColor { get; set; }
    }
}
