/*
 * Stores one link between a Tirematics solution and a device type as a SQLite row keyed by Id, and
 * inherits change notification and attribute validation from ValidatableBindableBase.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// A device type that belongs to a Tirematics solution.
    /// </summary>
    public class TirematicsSolutionDevice : ValidatableBindableBase, IHasId, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int TirematicsSolutionId { get; set; }
        public int DeviceTypeId { get; set; }
        public bool IsDeleted { get; set; }
    }
}
