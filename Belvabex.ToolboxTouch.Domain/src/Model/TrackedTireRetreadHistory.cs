/*
 * Retread record for a tracked tire, stored in SQLite and checked by data-annotation attributes.
 * Most editable values sit in private backing fields and are written through the base class's
 * SetProperty, while the audit columns are plain auto-properties. The validation error texts come
 * from ErrorMessagesHelper resources.
 */
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using MaxLengthAttribute = SQLite.MaxLengthAttribute;
using System;
using System.ComponentModel.DataAnnotations;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackedTireRetreadHistory : ValidatableBindableBase
    {
        private int _trackedTireId;
        private int _fleetRetreadId;
        private byte? _life;
        private int? _dotyear;
        private int? _dotweek;
        private int? _costCurrencyId;
        public double? _cost;
        private string _retreader;
        private byte? _retreadType;
        private bool _isStockRetread;
        private DateTime _retreadDateTime;

        public TrackedTireRetreadHistory()
        {
            // A new record starts dated to today's local date at midnight.
            RetreadDateTime = DateTime.Today;
        }

        [PrimaryKey]
        public int Id { get; set; }

        [Required]
        public int TrackedTireId
        {
            get { return _trackedTireId; }
            set
            {
                SetProperty(ref _trackedTireId, value);
            }
        }

        /// <summary>
        /// The pattern only matches nonzero whole numbers with no leading zeros. An id of 0 fails
        /// and reports the required message, while 12 or -3 pass.
        /// </summary>
        [Required]
        [RegularExpression("^-?[1-9]\\d*$", ErrorMessageResourceType = typeof(ErrorMessagesHelper),
                ErrorMessageResourceName = "RequiredErrorMessage")]
        public int FleetRetreadId
        {
            get { return _fleetRetreadId; }
            set
            {
                SetProperty(ref _fleetRetreadId, value);
            }
        }

        /// <summary>
        /// A null Life passes, because Range skips null values; a value that is set must lie in 0
        /// through 99.
        /// </summary>
        [Range(0,99, ErrorMessageResourceType = typeof(ErrorMessagesHelper), 
            ErrorMessageResourceName = "LifeInvalidRangeErrorMessage")]
        public byte? Life
        {
            get { return _life; }
            set
            {
                SetProperty(ref _life, value);
            }
        }

        /// <summary>
        /// Ignore keeps OTD out of the SQLite table, so it exists only on the in-memory object.
        /// </summary>
        [Ignore]
        public double? OTD { get; set; }
        public double? RTD { get; set; }
        public string PCTWidth { get; set; }
        public int? DOTYear
        {
            get { return _dotyear; }
            set
            {
                SetProperty(ref _dotyear, value);
            }
        }

        public int? DOTWeek
        {
            get { return _dotweek; }
            set
            {
                SetProperty(ref _dotweek, value);
            }
        }

        /// <summary>
        /// A null id passes unchecked; an id that is set must be at least 1, so 0 is rejected.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper),
            ErrorMessageResourceName = "InvalidErrorMessage")]
        public int? CostCurrencyId
        {
            get { return _costCurrencyId; }
            set
            {
                SetProperty(ref _costCurrencyId, value);
            }
        }

        /// <summary>
        /// Negative costs are rejected; zero and null are accepted.
        /// </summary>
        [Range(0d, double.MaxValue,
            ErrorMessageResourceType = typeof(ErrorMessagesHelper),
            ErrorMessageResourceName = "InvalidErrorMessage")]
        public double? Cost
        {
            get { return _cost; }
            set
            {
                SetProperty(ref _cost, value);
            }
        }

        /// <summary>
        /// The stored retreader text is capped at 50 characters in the SQLite column.
        /// </summary>
        [MaxLength(50)]
        public string Retreader
        {
            get { return _retreader; }
            set
            {
                SetProperty(ref _retreader, value);
            }
        }

        public byte? RetreadType
        {
            get { return _retreadType; }
            set
            {
                SetProperty(ref _retreadType, value);
            }
        }
        /// <summary>
        /// Ignore keeps this flag out of the table, so it exists only on the in-memory object.
        /// </summary>
        [Ignore]
        public bool IsStockRetread
        {
            get { return _isStockRetread; }
            set
            {
                SetProperty(ref _isStockRetread, value);
            }
        }
        public bool IsUpdated { get; set; }
        public bool IsDeleted { get; set; }

        [MaxLength(50)]
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        [MaxLength(50)]
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }

        [Required]
        public DateTime RetreadDateTime
        {
            get { return _retreadDateTime; }
            set
            {
                SetProperty(ref _retreadDateTime, value);
            }
        }
    }
}
