/*
 * A stored lookup row for a solution. Each name and type is kept both as text of up to 100
 * characters and as a byte id. IsDeleted marks the row as removed without deleting it.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// A Tirematics solution (name and type) a depot can use.
    /// </summary>
    public class TirematicsSolution : ValidatableBindableBase, IHasId, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        [MaxLength(100)]
        public string SolutionName { get; set; }
        /// <summary>
        /// The byte id beside the name text; both are stored, so the code that writes the row keeps
        /// them matching.
        /// </summary>
        public byte SolutionNameId { get; set; }
        [MaxLength(100)]
        public string SolutionType { get; set; }
        public byte SolutionTypeId { get; set; }
        public bool IsDeleted { get; set; }
    }
}
