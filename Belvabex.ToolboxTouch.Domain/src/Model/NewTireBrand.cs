/*
 * Stores a new-tire brand with a short code, a name and a soft-delete flag. Id is routed through
 * SetProperty, and it must be at least 1 to pass validation. LastDownload exists only in memory.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class NewTireBrand : ValidatableBindableBase, IHasIdAndNameProperty
    {
        private int _id;

        /// <summary>
        /// The primary key has no AutoIncrement, so callers supply Id, and inserting a duplicate
        /// breaks the key. Range rejects the default 0.
        /// </summary>
        [PrimaryKey]
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        [Range(1, int.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        public int Id { get => _id;
            set => SetProperty(ref _id, value) ; }

        [SQLite.MaxLength(5)]
        public string Code { get; set; }

        [SQLite.MaxLength(50)]
        public string Name { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Ignored, so after a load it holds default(DateTime) until code sets it.
        /// </summary>
        [Ignore]

        public DateTime LastDownload { get; set; }
    }
}
