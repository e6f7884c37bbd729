/*
 * Maps one category entry of a retread pattern to a SQLite table; several rows may share a
 * RetreadPatternId, so one pattern can have several categories.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// A product category a retread pattern belongs to.
    /// </summary>
    public class RetreadPatternCategory : ValidatableBindableBase, IHasId, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int RetreadPatternId { get; set; }
        /// <summary>
        /// A plain integer, with no range check in this class.
        /// </summary>
        public int Category { get; set; }
        public bool IsDeleted { get; set; }
    }
}
