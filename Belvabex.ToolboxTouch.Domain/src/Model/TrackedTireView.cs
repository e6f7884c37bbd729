/*
 * Display shape of a tracked tire with its product, vehicle, damage and retread names joined in.
 * Several properties go through the base class's SetProperty with a backing field, while ids, tire
 * number and stock readings are plain auto-properties. The status is kept as a raw byte and read
 * back as an enum through a derived property.
 */
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackedTireView : ValidatableBindableBase
    {
        public int Id { get; set; }
        public int FleetNewTireId { get; set; }
        public int FleetDepotId { get; set; }
        public bool IsUnknownTire { get; set; }
        private string _newTireProductName;
        public string NewTireProductName
        {
            get { return _newTireProductName; }
            set
            {
                SetProperty(ref _newTireProductName, value);
            }
        }

        private string _vehicleNumber;
        public string VehicleNumber
        {
            get { return _vehicleNumber; }
            set
            {
                SetProperty(ref _vehicleNumber, value);
            }
        }
        public string TireNumber { get; set; }
        public DateTime? _stockDateTime;
        public DateTime? StockDateTime
        {
            get { return _stockDateTime; }
            set
            {
                SetProperty(ref _stockDateTime, value);
            }
        }
        public double? StockRtd1 { get; set; }
        public double? StockRtd2 { get; set; }
        public int? TrackedTireGroupId { get; set; }

        /// <summary>
        /// The status stays a byte so it maps to a plain column; its enum form is derived at the
        /// end of the class.
        /// </summary>
        private byte _trackedTireStatus;
        public byte TrackedTireStatus
        {
            get { return _trackedTireStatus; }
            set
            {
                SetProperty(ref _trackedTireStatus, value);
            }
        }

        private int _damageId;
        public int DamageId
        {
            get { return _damageId; }
            set
            {
                SetProperty(ref _damageId, value);
            }
        }

        private byte _life;
        public byte Life
        {
            get { return _life; }
            set
            {
                SetProperty(ref _life, value);
            }
        }

        private int _fleetRetreadId;
        public int FleetRetreadId
        {
            get { return _fleetRetreadId; }
            set
            {
                SetProperty(ref _fleetRetreadId, value);
            }
        }

        private string _retreadProductName;
        public string RetreadProductName
        {
            get { return _retreadProductName; }
            set
            {
                SetProperty(ref _retreadProductName, value);
            }
        }

        private string _damageName;
        public string DamageName
        {
            get { return _damageName; }
            set
            {
                SetProperty(ref _damageName, value);
            }
        }

        private DateTime _createdDateTime;
        public DateTime CreatedDateTime
        {
            get { return _createdDateTime; }
            set
            {
                SetProperty(ref _createdDateTime, value);
            }
        }

        /// <summary>
        /// Ignore keeps this computed property out of the SQLite mapping, and because it has no
        /// setter, changing the status means setting the byte.
        /// </summary>
        [Ignore]
        public TrackedTireStatus TrackedTireStatusEnum
        {
            get
            {
                // In this cast, the first TrackedTireStatus is the enum type and the second is the
                // byte property. The cast does not check the value, so any byte comes through as
                // an enum value, whether or not a member is defined for it.
                return (TrackedTireStatus)TrackedTireStatus;
            }
        }
    }
}
