/*
 * Stores a named group of tire patterns with a soft-delete flag and audit fields. Id is a primary
 * key without AutoIncrement, so the caller must supply a unique value.
 */
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class NewTirePatternGroup : ValidatableBindableBase
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsDeleted { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
    }
}
