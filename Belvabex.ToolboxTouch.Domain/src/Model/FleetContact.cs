/*
 * Holds a fleet contact that SQLite-net maps through the same attribute style as Fleet. Some
 * setters use SetProperty from ValidatableBindableBase, while Position, InfluenceLevelName and
 * FleetDepotName store the field directly and then ask the MvvmCross main-thread dispatcher,
 * resolved from the IoC container on every set, to raise NotifyPropertyChanged. The class declares
 * its own PropertyChanged event and forwards the base class notifications into it from the
 * constructor. The read-only name and detail properties build display text from the stored fields
 * and are [Ignore]d.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Validation;
using MvvmCross;
using MvvmCross.Base;
using SQLite;
using MaxLengthAttribute = SQLite.MaxLengthAttribute;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Listing INotifyPropertyChanged again maps the interface onto the PropertyChanged event
    /// declared below, so bindings that subscribe through the interface get this event and not the
    /// hidden base event.
    /// </summary>
    public class FleetContact : ValidatableBindableBase, INotifyPropertyChanged
    {
        #region Backing fields

        private string _firstName;

        private string _lastName;

        private string _position;

        private string _influenceLevelName;

        private string _photoPath;

        private string _fleetDepotName;

        private string _contactPicture;

        #endregion

        #region Properties

        [PrimaryKey]                
        public int Id { get; set; }

        /// <summary>
        /// This MaxLength is the SQLite alias, a column size, so names longer than 200 characters
        /// are not reported by validation.
        /// </summary>
        [MaxLength(200)]                
        public string FirstName
        {
            get { return _firstName; }
            set { SetProperty(ref _firstName, value); }
        }

        [MaxLength(200)]                
        public string LastName
        {
            get { return _lastName; }
            set { SetProperty(ref _lastName, value); }
        }

        /// <summary>
        /// Position is a mapped column, so SQLite-net calls this setter when it loads rows, and
        /// loading therefore needs an IMvxMainThreadDispatcher registered in the MvvmCross IoC
        /// container.
        /// </summary>
        [MaxLength(50)]
        public string Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
                // With maybeAsync set to true, the dispatcher may queue the notification, so it
                // can arrive after the setter has returned; the field is already updated by then.
                Mvx.IoCProvider.Resolve<IMvxMainThreadDispatcher>().RequestMainThreadAction(() =>
                {
                    this.NotifyPropertyChanged(nameof(Position));
                }, true);
                
            }
        }
        /// <summary>
        /// The three properties that call NotifyPropertyChanged raise this event, and notifications
        /// from the base class are passed on through it as well.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public FleetContact()
        {
            // Re-raises every base class notification on this class's own event, so subscribers
            // also see the changes made through SetProperty.
            base.PropertyChanged += (sender, e) => PropertyChanged?.Invoke(this, e);
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            //Raise PropertyChanged on wherever something added/adjusted
            if (PropertyChanged == null) return;
            // Raised directly on the calling thread; only the three dispatcher-backed setters
            // route their calls through the main thread first.
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public int? InfluenceLevelId { get; set; }

        [Ignore]
        public string InfluenceLevelName
        {
            get { return _influenceLevelName; }
            set
            {
                _influenceLevelName = value;
                Mvx.IoCProvider.Resolve<IMvxMainThreadDispatcher>().RequestMainThreadAction(() =>
                {
                    this.NotifyPropertyChanged(nameof(InfluenceLevelName));
                }, true);
            }
        }

        [MaxLength(20)]
        public string OfficePhone { get; set; }

        [MaxLength(20)]
        public string MobilePhone { get; set; }

        [MaxLength(50)]
        public string Email { get; set; }

        [MaxLength(500)]
        public string Notes { get; set; }

        [MaxLength(300)]                
        public string PhotoPath
        {
            get { return _photoPath; }
            set { SetProperty(ref _photoPath, value); }
        }

        /// <summary>
        /// [Required] on a non-nullable int always passes, including 0, so this rule never reports
        /// a missing fleet.
        /// </summary>
        [Required(ErrorMessageResourceName = "RequiredErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper))]                
        public int FleetId { get; set; }

        public int? FleetDepotId { get; set; }

        [Ignore]
        public string FleetDepotName
        {
            get { return _fleetDepotName; }
            set
            {
                _fleetDepotName = value;
                Mvx.IoCProvider.Resolve<IMvxMainThreadDispatcher>()
                    .RequestMainThreadAction(() => { this.NotifyPropertyChanged(nameof(FleetDepotName)); }, true);
            }
        }

        [MaxLength(50)]                
        public string CreatedBy { get; set; }

        public DateTime CreatedDateTime { get; set; }

        [MaxLength(50)]                
        public string LastUpdateBy { get; set; }

        public DateTime LastUpdateDateTime { get; set; }

        public string ContactPicture
        {
            get { return _contactPicture; }
            set { SetProperty(ref _contactPicture, value); }
        }

        [Ignore]
        public string ContactCompleteName => $"{this.FirstName} {this.LastName}".Trim();

        [Ignore]
        public string ContactFullName =>
            !string.IsNullOrEmpty(this.FirstName) && !string.IsNullOrEmpty(this.LastName)
                ? $"{this.FirstName} {this.LastName.ToUpper()}".Trim()
                : string.Empty;

        [Ignore]
        public string ContactEmailWithFullName
        {
            get
            {
                // Reading this property writes an empty string into a null Email, with no change
                // notification, and then leaves out the email suffix.
                if (string.IsNullOrEmpty(this.Email))
                {
                    this.Email = "";
                    return $"{this.FirstName} {this.LastName?.ToUpper()}".Trim();
                }
                return $"{this.FirstName} {this.LastName?.ToUpper()} (email: {this.Email})".Trim();
            }
        }

        [Ignore]
        public bool IsSelected { get; set; }

        public bool IsUpdated { get; set; }

        public bool IsDeleted { get; set; }

        public int? PositionId { get; set; }

        [Ignore]
        public bool IsPhotoDeleted { get; set; }
        #endregion

        [Ignore]
        public string ContactDetail { get { return Position + " - " + FleetDepotName; } }
    }
}
