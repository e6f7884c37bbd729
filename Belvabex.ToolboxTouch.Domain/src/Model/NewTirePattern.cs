/*
 * Stores a tire pattern under a brand through NewTireBrandId, with one usage flag per consumer and
 * a soft-delete flag. ConcatenatedPatternName is its own stored column, and nothing here builds it
 * from the other fields. LastDownload exists only in memory.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class NewTirePattern : ValidatableBindableBase, IHasIdAndNameProperty
    {
        /// <summary>
        /// Callers supply this key, since it has no AutoIncrement. Range rejects 0, and unlike
        /// NewTireBrand.Id it is a plain auto-property with no SetProperty.
        /// </summary>
        [PrimaryKey]
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        [Range(1, int.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        public int Id { get; set; }

        public int NewTireBrandId { get; set; }

        [SQLite.MaxLength(50)]
        public string Name { get; set; }

        public bool IsUsedByToolbox { get; set; }
        public bool IsUsedByPS { get; set; }
        public bool IsUsedByTB { get; set; }
        public bool IsDeleted { get; set; }
        public string ConcatenatedPatternName { get; set; }

        /// <summary>
        /// Ignored, so after a load it holds default(DateTime) until code sets it.
        /// </summary>
        [Ignore]
        public DateTime LastDownload { get; set; }
    }
}
