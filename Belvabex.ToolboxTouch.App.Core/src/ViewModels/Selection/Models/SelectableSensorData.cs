/*
 * Turns sensor records of several shapes into a selectable item. The display text is the sensor
 * ID, and the additional text says where the sensor is mounted when that is known. Each
 * constructor fills the same fields from its own source. RSSI is kept only from SensorData, and
 * IsInstalled is set only by the mapped-sensor constructor.
 */
using Belvabex.ToolboxTouch.Domain.Constants;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableSensorData : Selectable
    {
        private readonly string sensorId;

        private readonly string secondaryValue;

        private readonly int? rssi;

        public bool IsInstalled { get; private set; }

        public SelectableSensorData(SensorData sensorData)
        {
            sensorId = sensorData.SensorId;

            rssi = sensorData.RSSI;

            // Location text is built only when both the vehicle number and the mounting position
            // are non-empty. For example, "V1" and "P2" give "V1 - P2". Otherwise the location
            // text stays null.
            if (!string.IsNullOrEmpty(sensorData.VehicleNumber) && !string.IsNullOrEmpty(sensorData.MountingPosition))
            {
                secondaryValue = $"{sensorData.VehicleNumber} - {sensorData.MountingPosition}";
            }
        }

        public SelectableSensorData(TirematicsSensor sensorData)
        {
            sensorId = sensorData.SensorId;
            secondaryValue = string.Empty;
            rssi = null;
        }

        public SelectableSensorData(string sensorId)
        {
            this.sensorId = sensorId;
            secondaryValue = string.Empty;
            rssi = null;
        }

        public SelectableSensorData(VehicleMappedTirematicsSensorModel sensor, byte? preferredLocalization)
        {
            // Only the US value selects the US mounting-position description. Any other value,
            // including null, uses the default description.
            var useUsDescription = preferredLocalization == (byte)MountingPositionDesc.US;

            var position = useUsDescription ? sensor.MountingPositionCode_USDescription : sensor.MountingPositionCode_Description;

            IsInstalled = sensor.Status == SensorStatus.Installed;

            sensorId = sensor.SensorId;
            
            // Location text appears only for installed sensors that have both a vehicle number and
            // a position. It uses a colon instead of the dash used for SensorData.
            if (IsInstalled && !string.IsNullOrEmpty(sensor.VehicleNumber) && !string.IsNullOrEmpty(position))
                secondaryValue = $"{sensor.VehicleNumber}: {position}";
        }

        public override string DisplayText => sensorId;

        public override string AdditionalText => secondaryValue;

        public int? RSSI => rssi;
    }
}
