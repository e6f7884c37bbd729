/*
 * Defines the stored user profile, which is a SQLite row keyed by UserName, and the UserFavourite
 * row. Most settings are plain auto-properties; LanguageCode alone goes through the base class's
 * SetProperty. Properties marked Ignore stay out of the table. They are either filled by other
 * code or computed from stored columns, such as the name strings and the unit enums, which fall
 * back to defaults when the stored byte is null.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    using System;
    using SQLite;
    using Newtonsoft.Json;
    using Belvabex.ToolboxTouch.Domain.Validation;
    using Belvabex.ToolboxTouch.Domain.Helpers;
    
    # region User
    public class User : ValidatableBindableBase
    {
        #region Private Members
        /// <summary>
        /// Backing field for LanguageCode; write through the property so that SetProperty runs.
        /// </summary>
        private String _languageCode;
        #endregion
        #region Public Properties
        
        public Guid UserId { get; set; }
        
        /// <summary>
        /// UserName, not UserId, is the SQLite primary key, so two stored users cannot share a
        /// UserName; it is limited to 512 characters.
        /// </summary>
        [MaxLength(512), PrimaryKey]
        public String UserName { get; set; }

        public int CompanyId { get; set; }

        [MaxLength(100)]
        public String FirstName { get; set; }

        [MaxLength(100)]
        public String LastName { get; set; }

        [MaxLength(200)]
        public String Email { get; set; }
        
        [MaxLength(20)]
        public String LanguageCode
        {
            get
            {
                return this._languageCode;
            }

            set
            {
                this.SetProperty(ref this._languageCode, value, "LanguageCode");
            }
        }

        public decimal ReferencePullpoint { get; set; }

        public Byte PressureUnit { get; set; }

        public Byte DamageCategory { get; set; }

        /// <summary>
        /// Ignore keeps IsSalesManager and Role out of the SQLite table, while RoleId below is
        /// stored.
        /// </summary>
        [Ignore]
        public bool IsSalesManager { get; set; }

        [Ignore]
        public String Role { get; set; }

        public Guid? RoleId { get; set; }

        public string PhotoPath { get; set; }
        public string DeviceToken { get; set; }
        public string Checksum { get; set; }
        public string UserInfo { get; set; }

        [Ignore]
        public String FullName
        {
            get
            {
                // string.Format writes null parts as empty, so FirstName "Ana" with LastName null
                // gives "Ana ", and Trim returns "Ana"; if both are null the result is an empty
                // string.
                return string.Format("{0} {1}", this.FirstName, this.LastName).Trim();
            }
        }

        [Ignore]
        public String CompanyCode { get; set; }

        [Ignore]
        public String FullNameWithCompanyCode
        {
            get
            {
                // Trim touches only the ends, so with LastName null and CompanyCode "X" the result
                // is "Ana  X", with two spaces in the middle.
                return string.Format("{0} {1} {2}", this.FirstName, this.LastName, this.CompanyCode).Trim();
            }
        }

        public Byte StartingSide { get; set; }

        public Byte ReadDirection { get; set; }

        public Byte TyreDirection { get; set; }

        public bool ValveCap { get; set; }

        public bool ExtensionValve { get; set; }

        public string AppTheme { get; set; }

        public bool UseQRCode { get; set; }

        public int? DefaultFleet { get; set; }

        public int? ExclusiveLocation { get; set; }

        public bool TPMSModule { get; set; }

        public bool UseRFID { get; set; }

        public bool IsPressureRTDEnabled { get; set; }

        public bool IsAutoSync { get; set; }

        public bool? IsTrackByHours { get; set; }

        public byte? UOMTreadDepth { get; set; }

        public byte? UOMTemperature { get; set; }

        [Ignore]
        public bool IsPasswordRequiredToReset { get; set; }

        [Ignore]
        public PressureUnit PressureUnitEnum
        {
            get
            {
                // This is a plain cast, so a stored byte that matches no PressureUnit member still
                // converts without an error.
                return (PressureUnit)this.PressureUnit;
            }
        }

        [Ignore]
        public TreadDepthUnit TreadDepthEnum
        {
            get
            {
                // A null UOMTreadDepth falls back to Millimeters.
                return (TreadDepthUnit)this.UOMTreadDepth.GetValueOrDefault((byte)TreadDepthUnit.Millimeters);
            }
        }

        [Ignore]
        public TemperatureUnit TemperatureUnitEnum
        {
            get
            {
                // A null UOMTemperature falls back to Fahrenheit, while the tread depth default is
                // a metric unit.
                return (TemperatureUnit)this.UOMTemperature.GetValueOrDefault((byte)TemperatureUnit.Fahrenheit);
            }
        }
        #endregion
    }
    #endregion

    #region UserFavourites
    /// <summary>
    /// Stored favourite row keyed by Id and tied to a user through UserId; Value carries a SQLite
    /// index.
    /// </summary>
    public class UserFavourite
    {
           
        [PrimaryKey]
        public int Id { get; set; }
        public Guid UserId { get; set; }
        public string CodeNamespaceCode { get; set; }
        public string Component { get; set; }
        [Indexed]
        public int Value { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsUpdated { get; set; }
    }
    #endregion

}
