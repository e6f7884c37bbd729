/*
 * One suggested-service link for an inspection detail, stored in SQLite and validated through
 * ValidatableBindableBase. The detail id, audit names and audit times are set through the base
 * class's SetProperty. Id, SuggestedService, IsDeleted and UniqueId are plain auto-properties.
 * Every Required attribute takes its message from the RequiredErrorMessage resource of
 * ErrorMessagesHelper.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class UntrackedInspectionDetailSuggestedServices:ValidatableBindableBase
    {
        #region Constructors

        /// <summary>
        /// Only this constructor fills UniqueId, with a fresh GUID string; the int overload leaves
        /// UniqueId null.
        /// </summary>
        public UntrackedInspectionDetailSuggestedServices()
        {
            UniqueId = Guid.NewGuid().ToString();
        }

        public UntrackedInspectionDetailSuggestedServices(int sugservice)
        {
            // In an unchecked context the cast keeps only the low byte, so 300 is stored as 44 and
            // -1 as 255. Values from 0 to 255 pass unchanged, and a checked context throws
            // instead.
            SuggestedService = (byte)sugservice;
        }
        #endregion
        /// <summary>
        /// There is no AutoIncrement, so the caller must assign a unique Id before inserting.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        private int _untrackedVehicleInspectionDetailId;

        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int UntrackedVehicleInspectionDetailId
        {
            get { return _untrackedVehicleInspectionDetailId; }
            set { SetProperty(ref _untrackedVehicleInspectionDetailId, value); }
        }

        public byte SuggestedService { get; set; }

        public bool IsDeleted { get; set; }

        private string _createdBy;
        /// <summary>
        /// SQLite-net declares this column with a maximum length of 100 characters.
        /// </summary>
        [SQLite.MaxLength(100), Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public string CreatedBy
        {
            get { return _createdBy; }
            set { SetProperty(ref _createdBy, value); }
        }

        public string UniqueId { get; set; }

        private string _lastUpdatedBy;
        [SQLite.MaxLength(100), Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]

        public string LastUpdatedBy
        {
            get { return _lastUpdatedBy; }
            set { SetProperty(ref _lastUpdatedBy, value); }
        }


        private DateTime _createdDateTime;
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public DateTime CreatedDateTime
        {
            get { return _createdDateTime; }
            set { SetProperty(ref _createdDateTime, value); }
        }


        private DateTime _lastUpdatedDateTime;

        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public DateTime LastUpdatedDateTime
        {
            get { return _lastUpdatedDateTime; }
            set { SetProperty(ref _lastUpdatedDateTime, value); }
        }

    }
}
