/*
 * FleetVisit is a fleet-visit record that is mapped to a SQLite table and also raises change
 * notifications for UI binding. Properties marked [Ignore] are display-only and are not stored as
 * columns. Deadline and DeadlineTimeOffset keep each other in step. Setting either one to a
 * non-null value copies it into the other. Each then posts its own change notification through the
 * main-thread dispatcher resolved from the MvvmCross IoC container, so that dispatcher must be
 * registered before either deadline is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;
using MvvmCross;
using MvvmCross.Base;
using SQLite;
using MaxLengthAttribute = SQLite.MaxLengthAttribute;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetVisit : ValidatableBindableBase, IHasId, IIsUpdated
    {
        /// <summary>
        /// Range(1, int.MaxValue) rejects 0, the default for an unset id, which Required alone
        /// would pass because an int is never null.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper),
            ErrorMessageResourceName = "RequiredErrorMessage")]
        [Range(1, int.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper),
            ErrorMessageResourceName = "RequiredErrorMessage")]
        public int FleetId { get; set; }

        private string _fleetName;

        [Ignore]
        public string FleetName
        {
            get => _fleetName;
            set => SetProperty(ref _fleetName, value);
        }

        public string Name { get; set; }

        [PrimaryKey]
        public int Id { get; set; }

        public DateTime VisitDateTime { get; set; }

        public string VisitDateTimeString { get; set; }

        [MaxLength(800)]
        public string OutCome { get; set; }

        [MaxLength(800)]
        public string NextTarget { get; set; }

        [MaxLength(50)]
        public string Objective { get; set; }

        private DateTimeOffset? _deadlineTimeOffset;

        /// <summary>
        /// Setting null leaves _deadline unchanged. A non-null value is converted to the device's
        /// local clock time: 10:00 +00:00 on a UTC+2 device gives 12:00. The backing field is
        /// written directly, not the Deadline property, so the two setters do not call each other
        /// endlessly.
        /// </summary>
        public DateTimeOffset? DeadlineTimeOffset
        {
            get => _deadlineTimeOffset;
            set
            {
                _deadlineTimeOffset = value;

                if (_deadlineTimeOffset.HasValue)
                {
                    _deadline = _deadlineTimeOffset.Value.LocalDateTime;
                }

                // The notification is sent through the dispatcher so that bound views handle it on
                // the UI thread, whichever thread set the value.
                Mvx.IoCProvider.Resolve<IMvxMainThreadDispatcher>().RequestMainThreadAction(() =>
                {
                    NotifyPropertyChanged(nameof(DeadlineTimeOffset));
                });
            }
        }

        private DateTime? _deadline;

        public DateTime? Deadline
        {
            get => _deadline;
            set
            {
                // SetProperty runs first, so its own change event fires before the offset is
                // updated.
                SetProperty(ref _deadline, value);

                if (_deadline.HasValue)
                {
                    // SpecifyKind marks the value as Local, so the cast applies the device's
                    // current UTC offset whatever Kind the caller supplied. A null Deadline leaves
                    // DeadlineTimeOffset as it was.
                    DeadlineTimeOffset = (DateTimeOffset) DateTime.SpecifyKind(Deadline.Value, DateTimeKind.Local);
                }

                Mvx.IoCProvider.Resolve<IMvxMainThreadDispatcher>().RequestMainThreadAction(() =>
                {
                    NotifyPropertyChanged(nameof(Deadline));
                });
            }
        }

        public string DeadlineDateTimeString { get; set; }

        [Ignore]
        public string DeadlineText { get; set; }


        private string _assignedTo;

        [MaxLength(50)]
        public string AssignedTo
        {
            get => _assignedTo;
            set => SetProperty(ref _assignedTo, value);
        }

        private string _assignedToFullName;

        public string AssignedToFullName
        {
            get => _assignedToFullName;
            set => SetProperty(ref _assignedToFullName, value);
        }

        private FleetVisitStatus? _fleetVisitStatusEnum;

        [Ignore]
        public FleetVisitStatus? FleetVisitStatusEnum
        {
            get => _fleetVisitStatusEnum;
            set => SetProperty(ref _fleetVisitStatusEnum, value);
        }

        private string _fleetVisitStatusString;

        [Ignore]
        public string FleetVisitStatusString
        {
            get => _fleetVisitStatusString;
            set => SetProperty(ref _fleetVisitStatusString, value);
        }

        /// <summary>
        /// This nullable byte is the stored status. FleetVisitStatusEnum and FleetVisitStatusString
        /// are unstored, and this class does not keep them in sync with it.
        /// </summary>
        public byte? FleetVisitStatus { get; set; }

        [MaxLength(50)]
        public string CreatedBy { get; set; }

        public DateTime CreatedDateTime { get; set; }

        [MaxLength(50)]
        public string LastUpdateBy { get; set; }

        public DateTime LastUpdateDateTime { get; set; }

        public string LastUpdateString { get; set; }

        /// <summary>
        /// This is the stored form of the recipients. The NotifyTos list is [Ignore] and is not
        /// derived from it here.
        /// </summary>
        public string NotifyToString { get; set; }

        private List<int> _notifyTos;

        [Ignore]
        public List<int> NotifyTos
        {
            get => _notifyTos;
            set => SetProperty(ref _notifyTos, value);
        }

        [Ignore]
        public int ItemPosition { get; set; }

        private string _deadlineColor;

        [Ignore]
        public string DeadlineColor
        {
            get => _deadlineColor;
            set => SetProperty(ref _deadlineColor, value);
        }

        private string _deadlineString;

        [Ignore]
        public string DeadlineString
        {
            get => _deadlineString;
            set => SetProperty(ref _deadlineString, value);
        }

        public bool IsUpdated { get; set; }
        public bool IsDeleted { get; set; }
        public string LastUpdateDate { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The method does nothing when there are no subscribers. The deadline setters call it with
        /// the property's name.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
