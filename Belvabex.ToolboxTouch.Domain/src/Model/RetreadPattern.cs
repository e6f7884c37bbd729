/*
 * Maps a retread tread pattern to a SQLite table whose RetreadBrandId refers to a RetreadBrand Id;
 * nothing here enforces that link.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// A retread tread pattern of a retread brand.
    /// </summary>
    public class RetreadPattern : ValidatableBindableBase, IHasId, IHasIdAndNameProperty, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        [MaxLength(100)]
        public string Name { get; set; }
        public int RetreadBrandId { get; set; }
        /// <summary>
        /// The IsUsedBy flags are independent, so any combination can be stored, including none.
        /// </summary>
        public bool IsUsedByPS { get; set; }

        public bool IsUsedByTB { get; set; }

        public bool IsUsedByToolbox { get; set; }
        public bool IsDeleted { get; set; }
    }
}
