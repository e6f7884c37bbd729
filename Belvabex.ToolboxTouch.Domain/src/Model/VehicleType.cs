/*
 * A stored lookup row of a vehicle type: an id, a name of up to 100 characters, and a soft-delete
 * flag.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// A vehicle type.
    /// </summary>
    public class VehicleType : ValidatableBindableBase, IHasId, IHasIdAndNameProperty, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        [MaxLength(100)]
        public string Name { get; set; }
        public bool IsDeleted { get; set; }
    }
}
