/*
 * Holds one inspection record that SQLite stores as a table row and that the validation base class
 * checks through its Required and MaxLength attributes. Properties without [Ignore] become
 * columns; those marked [Ignore], such as the detail list and the tyre readings, live only in
 * memory. Most setters go through the base class's SetProperty, but the plain auto-properties do
 * not. IsLocked is false when UploadDateTime is null or falls on today, and true otherwise: an
 * upload stamped yesterday gives a day difference of 1, so the record is locked.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using MaxLengthAttribute = SQLite.MaxLengthAttribute;
using System.ComponentModel.DataAnnotations;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Untracked inspection poco.
    /// </summary>
    public class UntrackedInspection : ValidatableBindableBase, IHasId, IIsUpdated
    {
        #region Private Members
        private int _id;
        private int _individualVehicleId;
        private DateTime? _inspectionDateTime;
        private List<UntrackedInspectionDetail> _details;
        private string _createdBy;
        private string _lastUpdatedBy;
        private DateTime _createdDateTime;
        private DateTime _lastUpdatedDateTime;
        private int _noOfDays;
        private bool _isCheckNoOfDays;
        #endregion

        /// <summary>
        /// SQLite-net builds rows with a parameterless constructor, so this constructor must stay
        /// when the other is used.
        /// </summary>
        public UntrackedInspection()
        {
        }

        public UntrackedInspection(int newUntrackInspectionId)
        {
            // Assigns through the property rather than the field, so SetProperty runs for the new
            // identifier.
            Id = newUntrackInspectionId;
        }

        /// <summary>
        /// Individual Vehicle inspection identifier FROM Server
        /// </summary>
        [PrimaryKey, Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        public int Id
        {
            get => _id;
            // Id is the primary key, so two records with the same value collide in the table.
            set => SetProperty(ref _id, value);
        }

        /// <summary>
        /// Individual Vehicle identifier.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        public int IndividualVehicleId
        {
            get => _individualVehicleId;
            set => SetProperty(ref _individualVehicleId, value);
        }

        /// <summary>
        /// Required date inspection was created.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        public DateTime? InspectionDateTime
        {
            // Nullable so the Required check can fail when no date has been set; a null value
            // fails validation.
            get => _inspectionDateTime;
            set => SetProperty(ref _inspectionDateTime, value);
        }

        /// <summary>
        /// Associated Untracked Inspection Detail list.
        /// </summary>
        [Ignore]
        public List<UntrackedInspectionDetail> Details
        {
            // Not persisted, and nothing here creates a list, so this stays null until a caller
            // assigns one.
            get => _details;
            set => SetProperty(ref _details, value);
        }

        /// <summary>
        /// Required user login name of creator.
        /// </summary>
        [MaxLength(100), Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        public string CreatedBy
        {
            // MaxLength(100) sizes the column, and Required makes a null name fail validation.
            get => _createdBy;
            set => SetProperty(ref _createdBy, value);
        }

        /// <summary>
        /// Required user login name of person that last updated.
        /// </summary>
        [MaxLength(100), Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        public string LastUpdatedBy
        {
            get => _lastUpdatedBy;
            set => SetProperty(ref _lastUpdatedBy, value);
        }

        /// <summary>
        /// Required date that inspection was created.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        public DateTime CreatedDateTime
        {
            get => _createdDateTime;
            set => SetProperty(ref _createdDateTime, value);
        }

        /// <summary>
        /// Required date that inspection was last updated.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        public DateTime LastUpdatedDateTime
        {
            get => _lastUpdatedDateTime;
            set => SetProperty(ref _lastUpdatedDateTime, value);
        }

        /// <summary>
        /// The output is in month/day/year order, and the "/" takes the current culture's date
        /// separator. A null InspectionDateTime formats to an empty string.
        /// </summary>
        [Ignore]
        public string FormattedInspectionDateTime => $"{InspectionDateTime:MM/dd/yyyy}";

        /// <summary>
        /// Stays null until a value is set, and IsLocked reads this null as an upload made today.
        /// </summary>
        private DateTime? uploadDateTime;
        public DateTime? UploadDateTime
        {
            get => uploadDateTime;
            set => SetProperty(ref uploadDateTime, value);
        }

        /// <summary>
        /// Persisted as a column, but the setter skips SetProperty, so changing it raises nothing
        /// through the base class.
        /// </summary>
        public bool IsUpdated { get; set; }

        /// <summary>
        /// Soft delete of Inspection.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Kept only in memory and never saved, so it resets to zero when the record is reloaded.
        /// </summary>
        [Ignore]
        public int NoOfDays
        {
            get => _noOfDays;
            set => SetProperty(ref _noOfDays, value);
        }

        /// <summary>
        /// Kept in memory only, like NoOfDays, so it reads false after the record is reloaded.
        /// </summary>
        [Ignore]
        public bool IsCheckNoOfDays
        {
            get => _isCheckNoOfDays;
            set => SetProperty(ref _isCheckNoOfDays, value);
        }

        [Ignore]
        public string MountingPositionDescription { get; set; }

        [Ignore]
        public string MountingPositionCode { get; set; }

        [Ignore]
        public string TyreName { get; set; }

        /// <summary>
        /// Null means no value has been assigned; the field is in memory only.
        /// </summary>
        [Ignore]
        public double? PressureActual { get; set; }

        [Ignore]
        public double? PressureRef { get; set; }

        [Ignore]
        public double? MinRTD { get; set; }

        [Ignore]
        public string Condition { get; set; }

        [Ignore]
        public string SuggestedServices { get; set; }

        /// <summary>
        /// Unlike the neighbouring tyre fields, this flag is saved as a column.
        /// </summary>
        public bool Temperature { get; set; }

        /// <summary>
        /// Saved as a column and assigned directly, with no length limit or validation attribute.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Last inspection of Individual Vehicle which has same Sensor Id.
        /// </summary>
        public int? UntrackedVehicleInspectionGroupId { get; set; }

        /// <summary>
        /// Fleet Vehicle Default Id.
        /// </summary>
        public int? FleetVehicleDefaultId { get; set; }

        /// <summary>
        /// UntrackedInspection Surrogate Id.
        /// </summary>
        public string SurrogateId { get; set; }

        /// <summary>
        /// Check if this inspection is uploaded to server before.
        /// </summary>
        [Ignore]
        public bool IsLocked => (DateTime.Today - (UploadDateTime ?? DateTime.Now).Date).TotalDays != 0;
    }
}
