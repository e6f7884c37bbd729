/*
 * A stored vehicle type name in one language, keyed by Id, with the language code and a tractor
 * flag. IsDeleted hides the row without removing it.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// A vehicle type in one language.
    /// </summary>
    public class VehicleTypeNew : ValidatableBindableBase, IHasId, IHasIdAndNameProperty, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        [MaxLength(100)]
        public string Name { get; set; }
        /// <summary>
        /// Up to 20 characters; the same type has one row per language.
        /// </summary>
        [MaxLength(20)]
        public string LanguageCode { get; set; }
        public bool IsTractor { get; set; }
        public bool IsDeleted { get; set; }
    }
}
