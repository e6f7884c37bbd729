/*
 * Describes a size stored through sqlite-net: an id, a name, a category byte and active and
 * deleted flags. The members marked Ignore, which are the tire ids and the four audit columns, are
 * not part of the table.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class Size : BindableBase, IHasIdAndNameProperty
    {
        #region local Properties

        /// <summary>
        /// Id is the primary key. Range rejects zero and negative values, and both checks report
        /// the same required-field message.
        /// </summary>
        [PrimaryKey, Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        [Range(1, int.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        public int Id { get; set; }

        /// <summary>
        /// Qualified because System.ComponentModel.DataAnnotations, imported above, also defines a
        /// MaxLength attribute.
        /// </summary>
        [SQLite.MaxLength(20)]
        public string Name { get; set; }

        public byte Category { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        [Ignore]
        public string AllTireIds { get; set; }

        #region Base Columns

        [Ignore]
        public string CreatedBy { get; set; }

        [Ignore]
        public string LastUpdateBy { get; set; }

        [Ignore]
        public DateTime CreatedDateTime { get; set; }

        [Ignore]
        public DateTime LastUpdateDateTime { get; set; }

        #endregion

        #endregion
    }
}
