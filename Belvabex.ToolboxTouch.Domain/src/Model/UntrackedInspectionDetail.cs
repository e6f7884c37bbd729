/*
 * Holds one tire position's reading in an untracked inspection, both as a row that SQLite stores
 * and as an object that the UI binds to. Most stored values raise PropertyChanged when set, and
 * the dispatcher that MvvmCross resolves queues each notification on the main thread. Some stored
 * properties and all properties marked [Ignore] are plain get/set pairs with no notification. The
 * properties marked [Ignore] carry display state such as colours, font weights and joined text,
 * and are never written to the table. InAccessibleValve is the only setter that changes other
 * properties. Copy gives a shallow duplicate that shares every reference-typed member.
 */
using SQLite;
using MaxLengthAttribute = SQLite.MaxLengthAttribute;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using Belvabex.ToolboxTouch.Domain.Validation;
using MvvmCross;
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class UntrackedInspectionDetail : IHasMountingPositionCode, INotifyPropertyChanged, IHasValveCap, IHasId
    {
        /// <summary>
        /// Backing fields for the properties below. The table columns come from the public
        /// properties, not from these fields, so a value written straight to a field skips the
        /// notifications that its property would raise.
        /// </summary>
        int _untrackedInspectionId;
        string _mountingPositionCode;
        int? _axleNumber;
        int? _fleetNewTireId;
        int? _fleetRetreadId;
        byte? _life;
        int? _damageId;
        double? _pressure;
        double? _rtd1;
        double? _rtd2;
        double? _rtd3;
        double? _rtd4;
        bool? _isCapPresent;
        bool? _isExtValvePresent;
        bool? _IsRegrooved;
        bool? _isRetread;
        string _comments;
        string _imagePath;
        string _createdBy;
        string _lastUpdatedBy;
        DateTime _createdDateTime;
        DateTime _lastUpdatedDateTime;
        string _damageName;
        string _combinedRTD;
        bool _isCommentAvailable;
        string _vehicleNumber;
        string _minRTD;
        string _damageCode;
        int _damageLevel;
        string _inspectionid;
        bool _hasPhoto;
        string _conditionBColor;
        string _conditionFColor;
        string _pressureBColor;
        string _pressureFColor;
        string _rtdBColor;
        string _rtdFColor;
        string _mismatchString;
        string _mountingPositionDescription;
        string _tireProductName;
        string _ipFontWeight;
        string _rtdFontWeight;
        string _conditionFontWeight;
        byte _mountingPositionOrder;
        List<UntrackedInspectionDetailSuggestedServices> _suggestedServices;
        IReadOnlyCollection<SuggestedService> _suggestedServicesM2;
        string _selectedSuggestedServices;
        bool? _inAccessibleValve;
        bool _isPressureEnabled;
        bool _pressureLock;
        bool _sensorLock;
        string _serialNumber;
        /// <summary>
        /// There is no AutoIncrement attribute, so the stored key is whatever the caller assigns.
        /// Two new rows left at the default 0 would collide on the primary key.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }       
        public string SurrogateId { get; set; }
		/// <summary>
		/// Marked [Ignore], so this list is kept only in memory and is neither saved nor loaded
		/// with the row.
		/// </summary>
		[Ignore]
        public List<PerformanceTrackingInspection> PerformanceTrackingInspection { get; set;}
        /// <summary>
        /// A plain setter with no notification, so a binding on this property will not refresh when
        /// it changes.
        /// </summary>
        public int UntrackedInspectionId
        {
            get { return _untrackedInspectionId; }
            set { _untrackedInspectionId = value; }
        }
        /// <summary>
        /// Sets the column length for the code stored by SQLite. The value itself is not trimmed or
        /// checked here.
        /// </summary>
        [MaxLength(20)]
        public virtual string MountingPositionCode
        {
            get { return _mountingPositionCode; }
            set
            {
                _mountingPositionCode = value;
                // The field is assigned before both notifications are queued, so handlers read the
                // new value. Because the dispatch is asynchronous, a handler may run after later
                // assignments and should read the current property rather than assume it saw each
                // step. Two names are raised, one prefixed with the class name and one bare, so
                // listeners keyed on either form hear the change. Every such setter needs an
                // IMvxMainThreadAsyncDispatcher to resolve from the MvvmCross IoC container.
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("UntrackedInspectionDetail.MountingPositionCode");
                });
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("MountingPositionCode");
                });
            }
        }
        [MaxLength(20)]
        public int? AxleNumber
        {
            get { return _axleNumber; }
            set
            {
                _axleNumber = value;
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("UntrackedInspectionDetail.AxleNumber");
                });
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("AxleNumber");
                });
            }
        }
        public int? FleetNewTireId
        {
            get { return _fleetNewTireId; }
            set
            {
                _fleetNewTireId = value;
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("UntrackedInspectionDetail.FleetNewTireId");
                });
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("FleetNewTireId");
                });
            }
        }
        public int? FleetRetreadId
        {
            get { return _fleetRetreadId; }
            set
            {
                _fleetRetreadId = value;
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("UntrackedInspectionDetail.FleetRetreadId");
                });
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("FleetRetreadId");
                });
            }
        }
        public byte? Life
        {
            get { return _life; }
            set
            {
                _life = value;
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("UntrackedInspectionDetail.Life");
                });
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("Life");
                });
            }
        }
        /// <summary>
        /// Gives each new instance a fresh GUID string as UniqueId. If a stored row is later loaded
        /// into the object, the UniqueId column can overwrite it. Copy does not run this
        /// constructor, so a clone keeps the source's UniqueId.
        /// </summary>
        public UntrackedInspectionDetail()
        {
            UniqueId = Guid.NewGuid().ToString();
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public so that other code can raise change events for this object. The delegate is
        /// copied to a local first, so a subscriber that detaches between the null check and the
        /// call cannot cause a null invocation.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        public virtual int? DamageId
        {
            get { return _damageId; }
            set
            {
                _damageId = value;
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("UntrackedInspectionDetail.DamageId");
                });
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("DamageId");
                });
            }
        }

        /// <summary>
        /// Besides its own setter, this is also assigned null by InAccessibleValve when the valve
        /// is marked inaccessible. That assignment goes through this setter and raises both
        /// Pressure notifications.
        /// </summary>
        public virtual double? Pressure
        {
            get { return _pressure; }
            set
            {
                _pressure = value;
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("UntrackedInspectionDetail.Pressure");
                });
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("Pressure");
                });
            }
        }

        /// <summary>
        /// RTD1 to RTD4 are four separate nullable readings with the same notify pattern.
        /// CombinedRTD and MinRTD are independent string fields and are not recomputed when any of
        /// these change.
        /// </summary>
        public virtual double? RTD1
        {
            get { return _rtd1; }
            set
            {
                _rtd1 = value;
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("UntrackedInspectionDetail.RTD1");
                });
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("RTD1");
                });
            }
        }

        public double? RTD2
        {
            get { return _rtd2; }
            set
            {
                _rtd2 = value;
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("UntrackedInspectionDetail.RTD2");
                });
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("RTD2");
                });
            }
        }
        public double? RTD3
        {
            get { return _rtd3; }
            set
            {
                _rtd3 = value;
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("UntrackedInspectionDetail.RTD3");
                });
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("RTD3");
                });
            }
        }

        public double? RTD4
        {
            get { return _rtd4; }
            set
            {
                _rtd4 = value;
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("UntrackedInspectionDetail.RTD4");
                });
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("RTD4");
                });
            }
        }

        /// <summary>
        /// A stored flag with no notification; nothing in this class filters or acts on it.
        /// </summary>
        public bool IsDeleted { get; set; }

        public virtual bool? IsCapPresent
        {
            get { return _isCapPresent; }
            set
            {
                _isCapPresent = value;
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("UntrackedInspectionDetail.IsCapPresent");
                });
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("IsCapPresent");
                });
            }
        }
        /// <summary>
        /// IsReplace and IsExtValveReplace are plain stored flags without change events, unlike
        /// IsCapPresent and IsExtValvePresent beside them.
        /// </summary>
        public bool? IsReplace { get; set; }
        public bool? IsExtValvePresent
        {
            get { return _isExtValvePresent; }
            set
            {
                _isExtValvePresent = value;
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("UntrackedInspectionDetail.IsExtValvePresent");
                });
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("IsExtValvePresent");
                });
            }
        }
        public bool? IsExtValveReplace { get; set; }


        public bool? IsRegrooved
        {
            get { return _IsRegrooved; }
            set
            {
                _IsRegrooved = value;
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("UntrackedInspectionDetail.IsRegrooved");
                });
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("IsRegrooved");
                });
            }
        }

        public bool? IsRetread
        {
            get { return _isRetread; }
            set
            {
                _isRetread = value;
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("UntrackedInspectionDetail.IsRetread");
                });
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("IsRetread");
                });
            }
        }

        /// <summary>
        /// The comment column is sized at 200 characters. Nothing in this setter checks or shortens
        /// longer text.
        /// </summary>
        [MaxLength(200)]
        public string Comments
        {
            get { return _comments; }
            set
            {
                _comments = value;
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("UntrackedInspectionDetail.Comments");
                });
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("Comments");
                });
            }
        }

        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                _imagePath = value;
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("UntrackedInspectionDetail.ImagePath");
                });
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("ImagePath");
                });
            }
        }

        /// <summary>
        /// The four audit properties carry DataAnnotations Required attributes, with the message
        /// taken from the RequiredErrorMessage resource in ErrorMessagesHelper. These attributes
        /// only take effect when validation code inspects them; SQLite does not enforce them. The
        /// two DateTime values are value types, so an unset one holds DateTime.MinValue rather than
        /// null. None of the four raises change events.
        /// </summary>
        [MaxLength(100)]
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper),ErrorMessageResourceName = "RequiredErrorMessage")]
        public string CreatedBy
        {
            get { return _createdBy; }
            set { _createdBy = value; }
        }

        [MaxLength(100)]
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public string LastUpdatedBy
        {
            get { return _lastUpdatedBy; }
            set { _lastUpdatedBy = value; }
        }

        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public DateTime CreatedDateTime
        {
            get { return _createdDateTime; }
            set { _createdDateTime = value; }
        }

        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public DateTime LastUpdatedDateTime
        {
            get { return _lastUpdatedDateTime; }
            set { _lastUpdatedDateTime = value; }
        }

        /// <summary>
        /// Not stored. Unlike the stored properties, it raises only the bare "DamageName"
        /// notification and not the prefixed form.
        /// </summary>
        [Ignore]
        public string DamageName
        {
            get { return _damageName; }
            set
            {
                _damageName = value;
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("DamageName");
                });
            }
        }

        /// <summary>
        /// From here on, most [Ignore] properties are plain holders with no notification. Code that
        /// changes them after a view has bound must refresh the view some other way.
        /// </summary>
        [Ignore]
        public string CombinedRTD
        {
            get { return _combinedRTD; }
            set { _combinedRTD = value; }
        }

        [Ignore]
        public bool IsCommentAvailable
        {
            get { return _isCommentAvailable; }
            set { _isCommentAvailable = value; }
        }

        [Ignore]
        public string VehicleNumber { get { return _vehicleNumber; } set { _vehicleNumber = value; } }

        [Ignore]
        public string MinRTD { get { return _minRTD; } set { _minRTD = value; } }
        [Ignore]
        public string DamageCode { get { return _damageCode; } set { _damageCode = value; } }
        [Ignore]
        public int DamageLevel { get { return _damageLevel; } set { _damageLevel = value; } }


        [Ignore]
        public string Inspectionid { get { return _inspectionid; } set { _inspectionid = value; } }

        [Ignore]
        public bool HasPhoto { get { return _hasPhoto; } set { _hasPhoto = value; } }

        /// <summary>
        /// Colour strings for the background (B) and foreground (F) of the condition, pressure and
        /// RTD cells. They are kept as raw strings and are not parsed or checked here.
        /// </summary>
        [Ignore]
        public string ConditionBColor { get { return _conditionBColor; } set { _conditionBColor = value; } }
        [Ignore]
        public string ConditionFColor { get { return _conditionFColor; } set { _conditionFColor = value; } }
        [Ignore]
        public string PressureBColor { get { return _pressureBColor; } set { _pressureBColor = value; } }
        [Ignore]
        public string PressureFColor { get { return _pressureFColor; } set { _pressureFColor = value; } }
        [Ignore]
        public string RtdBColor { get { return _rtdBColor; } set { _rtdBColor = value; } }
        [Ignore]
        public string RtdFColor { get { return _rtdFColor; } set { _rtdFColor = value; } }
        [Ignore]
        public string MismatchString { get { return _mismatchString; } set { _mismatchString = value; } }

        /// <summary>
        /// Unlike the display fields around it, this is stored, so the GUID set in the constructor
        /// is written with the row.
        /// </summary>
        public string UniqueId { get; set; }

        [Ignore]
        public string MountingPositionDescription { get { return _mountingPositionDescription; } set { _mountingPositionDescription = value; } }
        [Ignore]
        public string TireProductName { get { return _tireProductName; } set { _tireProductName = value; } }
        [Ignore]
        public string IPFontWeight { get { return _ipFontWeight; } set { _ipFontWeight = value; } }
        [Ignore]
        public string RTDFontWeight { get { return _rtdFontWeight; } set { _rtdFontWeight = value; } }
        [Ignore]
        public string ConditionFontWeight { get { return _conditionFontWeight; } set { _conditionFontWeight = value; } }

        /// <summary>
        /// A byte, so the order value is limited to 0 through 255.
        /// </summary>
        [Ignore]
        public byte MountingPositionOrder { get { return _mountingPositionOrder; } set { _mountingPositionOrder = value; } }


        /// <summary>
        /// The list reference is stored as given, with no copy, and the property is not persisted.
        /// Changes through another holder of the same list show up here.
        /// </summary>
        [Ignore]
        public List<UntrackedInspectionDetailSuggestedServices> SuggestedServices
        {
            get { return _suggestedServices; }
            set { _suggestedServices = value; }
        }

        [Ignore]
        public IReadOnlyCollection<SuggestedService> SuggestedServicesM2
        {
            get { return _suggestedServicesM2; }
            set { _suggestedServicesM2 = value; }
        }

        [Ignore]
        public string SelectedSuggestedServices
        {
            get { return _selectedSuggestedServices; }

            set { _selectedSuggestedServices = value; }
        }

        /// <summary>
        /// Setting true clears Pressure, through its notifying setter, and sets IsPressureEnabled
        /// to false. Setting false or null sets IsPressureEnabled back to true but leaves Pressure
        /// as it is. For example, Pressure 95 followed by true, then false, ends with Pressure null
        /// and IsPressureEnabled true. No notification is raised for this property or for
        /// IsPressureEnabled.
        /// </summary>
        public virtual bool? InAccessibleValve
        {
            get { return _inAccessibleValve; }
            set
            {
                _inAccessibleValve = value;
                if (_inAccessibleValve.HasValue && _inAccessibleValve.Value)
                {
                    Pressure = null;
                    IsPressureEnabled = false;
                }
                else
                {
                    IsPressureEnabled = true;
                }
            }
        }

        /// <summary>
        /// Defaults to false on a new instance and only becomes true once InAccessibleValve is
        /// assigned false or null, or once this property is set directly.
        /// </summary>
        [Ignore]
        public bool IsPressureEnabled
        {
            get { return _isPressureEnabled; }
            set { _isPressureEnabled = value; }
        }

        /// <summary>
        /// Stored, and raises only the bare "PressureLock" notification.
        /// </summary>
        public bool PressureLock
        {
            get { return _pressureLock; }
            set
            {
                _pressureLock = value;
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("PressureLock");
                });
            }
        }

        /// <summary>
        /// Stored, but set without a notification, unlike PressureLock.
        /// </summary>
        public bool SensorLock
        {
            get { return _sensorLock; }
            set { _sensorLock = value; }
        }

        /// <summary>
        /// Stored, and raises only the bare "SerialNumber" notification.
        /// </summary>
        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                _serialNumber = value;
                Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    NotifyPropertyChanged("SerialNumber");
                });
            }
        }

        /// <summary>
        /// MemberwiseClone copies fields without running the constructor. The clone keeps the same
        /// Id and UniqueId, and it shares the same list and collection instances for
        /// SuggestedServices, SuggestedServicesM2 and PerformanceTrackingInspection. The clone also
        /// copies the PropertyChanged delegate, so handlers attached to the original receive the
        /// clone's notifications, and the sender passed to them is the clone.
        /// </summary>
        public UntrackedInspectionDetail Copy()
        {
            return (UntrackedInspectionDetail)this.MemberwiseClone();
        }
    }
}
