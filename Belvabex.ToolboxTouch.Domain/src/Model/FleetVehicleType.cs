/*
 * Stores a vehicle type configured for a fleet: its layout and type ids and its unit count, with
 * audit fields and a soft-delete flag. DataAnnotations attributes mark the ids that validation
 * must find positive, and every failure uses the same required message. Display names come from
 * elsewhere and are ignored by SQLite. VehicleLayoutName combines them, and
 * FleetVehicleTypeCategory reads it as its title.
 */
using System.Collections.Generic;
using System;

using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetVehicleType : ValidatableBindableBase, IHasId, IIsUpdated
    {
        [PrimaryKey]
        public int Id { get; set; }
        /// <summary>
        /// Range 1 to int.MaxValue rejects the default 0 and reports it with the required message,
        /// so an unset FleetId fails validation.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        [Range(1, int.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        public int FleetId { get; set; }

        /// <summary>
        /// Computed on every read, with no change notification of its own. Null parts become empty,
        /// and Trim clears only the ends: "Truck", null, "6x4", "Rigid" gives "Truck  6x4 Rigid",
        /// with a double space.
        /// </summary>
        [Ignore]
        public string VehicleLayoutName => $"{VehicleTypeName} {ChassisTypeName} {WheelCountName} {VehicleStructureName}".Trim();

        /// <summary>
        /// A plain auto-property, so unlike the three names below it, setting it does not go
        /// through SetProperty.
        /// </summary>
        [Ignore]
        public string VehicleTypeName { get; set; }
        /// <summary>
        /// Backing field; the setter routes changes through the base class's SetProperty.
        /// </summary>
        private string chassisTypeName;
        [Ignore]
        public string ChassisTypeName
        {
            get => chassisTypeName;
            set => SetProperty(ref chassisTypeName, value);
        }

        private string wheelCountName;
        [Ignore]
        public string WheelCountName
        {
            get => wheelCountName;
            set => SetProperty(ref wheelCountName, value);
        }

        private string vehicleStructureName;
        [Ignore]
        public string VehicleStructureName
        {
            get => vehicleStructureName;
            set
            {
                SetProperty(ref vehicleStructureName, value);
            }
        }


        /// <summary>
        /// Nullable, so Required rejects null and Range rejects 0 or a negative; both failures show
        /// the required message.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        [Range(1, int.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        public int? VehicleTypeId { get; set; }
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        [Range(1, int.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        public int? VehicleTypeNewId { get; set; }
        /// <summary>
        /// Like FleetId, the default 0 fails the Range check.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        [Range(1, int.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        public int VehicleLayoutId { get; set; }
        /// <summary>
        /// Carries no validation attributes, so null passes.
        /// </summary>
        public int? FleetVehicleLayoutId { get; set; }
        /// <summary>
        /// These attributes sit on the backing field rather than on NoOfUnit. Range here starts at
        /// 0, so zero units passes, unlike the ids.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        [Range(0, int.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        private int noOfUnit;

        public int NoOfUnit
        {
            get => noOfUnit;
            set => SetProperty(ref noOfUnit, value);
        }
        /// <summary>
        /// Not stored; it notifies bindings through SetProperty when set.
        /// </summary>
        private string imageSource;
        [Ignore]
        public string ImageSource
        {
            get => imageSource;
            set => SetProperty(ref imageSource, value);
        }
        /// <summary>
        /// Qualified because System.ComponentModel.DataAnnotations also defines MaxLengthAttribute
        /// and both namespaces are imported, so the bare name would be ambiguous.
        /// </summary>
        [SQLite.MaxLength(50)]
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        [SQLite.MaxLength(50)]
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        /// <summary>
        /// A separate stored column; nothing here keeps it in step with LastUpdateDateTime.
        /// </summary>
        public string LastUpdateDateString { get; set; }

        public bool IsUpdated { get; set; }

        public bool IsDeleted { get; set; }
        /// <summary>
        /// Both navigation properties are ignored, so they stay null after a load until assigned.
        /// </summary>
        [Ignore]
        public FleetVehicleLayout FleetVehicleLayout { get; set; }
        [Ignore]
        public List<FleetVehicleSizeGroup> FleetVehicleSizeGroups { get; set; }
    }
}
