/*
 * Bindable sensor record for one mounting position on a vehicle. Sensor fields raise MvvmCross
 * change notifications so views refresh as readings arrive, while identity and audit fields are
 * plain properties that notify nothing. ResetSensorProperties clears the live readings but keeps
 * the sensor id, its enabled flag and the pressure unit.
 */
using MvvmCross.ViewModels;
using System;
using System.ComponentModel.DataAnnotations;

namespace Belvabex.ToolboxTouch.App.Core.Models
{
    public class TirematicsSensorPositionOnVehicle : MvxNotifyPropertyChanged
    {
        private string _sensorId;
        private bool _isSensorEnabled;
        private double? _pressure;
        private string _strPressure;
        private int? _rssi;
        private string _pressureUnit;
        private string _mountingPositionColorCode;
        private DateTime? _lastInspectionDateTime;

        public TirematicsSensorPositionOnVehicle()
        {
        }

        /// <summary>
        /// Sets only Id; all other fields keep their defaults.
        /// </summary>
        public TirematicsSensorPositionOnVehicle(int id)
        {
            Id = id;
        }

        public int Id { get; set; }
        public int IndividualVehicleId { get; set; }
        public string MountingPositionCode { get; set; }
        public string DisplayMountingPosition { get; set; }
        public bool IsDeleted { get; set; }
        public string Axle { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        public string LastUpdateDateTimeString { get; set; }
        public bool IsUpdated { get; set; }
        /// <summary>
        /// SetProperty only stores and notifies when the new value differs from the old one.
        /// </summary>
        public string SensorId { get => _sensorId; set => SetProperty(ref _sensorId, value); }
        public bool IsSensorEnabled { get => _isSensorEnabled; set => SetProperty(ref _isSensorEnabled, value); }
        public double? Pressure { get => _pressure; set => SetProperty(ref _pressure, value); }
        /// <summary>
        /// This setter notifies on every assignment, even of an unchanged value.
        /// </summary>
        public string StrPressure { get => _strPressure; set { _strPressure = value; RaisePropertyChanged(nameof(StrPressure)); } }
        public int? Rssi { get => _rssi; set => SetProperty(ref _rssi, value); }
        public string PressureUnit { get => _pressureUnit; set => SetProperty(ref _pressureUnit, value); }
        public string MountingPositionColorCode { get => _mountingPositionColorCode; set => SetProperty(ref _mountingPositionColorCode, value); }
        public DateTime? LastInspectionDateTime { get => _lastInspectionDateTime; set { _lastInspectionDateTime = value; RaisePropertyChanged(nameof(LastInspectionDateTime)); } }

        /// <summary>
        /// Nulls each reading through its property setter so bound views are told the values were
        /// cleared.
        /// </summary>
        public void ResetSensorProperties()
        {
            Pressure = null;
            StrPressure = null;
            Rssi = null;
            MountingPositionColorCode = null;
            LastInspectionDateTime = null;
        }
    }
}
