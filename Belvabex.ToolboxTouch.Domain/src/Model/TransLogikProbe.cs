/*
 * Builds a probe's identity and unit settings from the text lines it reports. UpdateDeviceInfo
 * takes one line at a time, picks a handler by its first letter and reports whether a handler ran.
 * The handlers overwrite the public properties, which hold placeholders until matching lines
 * arrive.
 */
using System.Linq;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TransLogikProbe : BluetoothDevice
    {
        private const string TLGX_PROBE_MODEL_TYPE_STARTING_WITH = "TL";

        public TransLogikProbe(string name)
        {
            Name = name;
            // DeviceNumber becomes "TransLogik " with a trailing space, model and version show
            // "--", and both units stay null until a U or H line sets them.
            SetDefaultValues();
        }

        public string DeviceNumber { get; private set; }
        public string ModelType { get; private set; }
        public string SoftwareVersion { get; private set; }
        public PressureUnit? PressureUnit { get; private set; }
        public TreadDepthUnit? TreadDepthUnit { get; private set; }

        public bool UpdateDeviceInfo(string value)
        {
            var isProbeInfoUpdated = false;
            
            // Newlines are removed first, so a line holding only newlines counts as empty and
            // First() is never called on an empty string. A null value makes Replace throw.
            value = value.Replace("\n", string.Empty);
            if (string.IsNullOrWhiteSpace(value))
                return isProbeInfoUpdated;

            var firstLetter = value.First();
            switch (firstLetter)
            {
                case 'D':
                    // A bare "D" is ignored. Otherwise the whole line, letter included, goes into
                    // DeviceNumber, so "D123" gives "TransLogik D123".
                    if (value.Length > 1)
                    {
                        UpdateDeviceNumber(value);
                        isProbeInfoUpdated = true;
                    }
                    break;
                case 'M':
                    UpdateModelType(value);
                    isProbeInfoUpdated = true;
                    break;
                case 'V':
                    UpdateVersionNumber(value);
                    isProbeInfoUpdated = true;
                    break;
                case 'U':
                    UpdateUnitMeasurement(value);
                    isProbeInfoUpdated = true;
                    break;
                // A T line counts only when it starts with "TL". UpdateModelType then falls to its
                // default case and keeps the text as the model type.
                case 'T':
                    if (!value.StartsWith(TLGX_PROBE_MODEL_TYPE_STARTING_WITH))
                        break;
                    UpdateModelType(value);
                    isProbeInfoUpdated = true;
                    break;
                case 'H':
                    isProbeInfoUpdated = UpdateHRegisterForThreadDepth(value);
                    break;
            }

            // True means a handler ran, not that a property changed: a U line with unknown codes
            // still returns true.
            return isProbeInfoUpdated;
        }

        private void UpdateUnitMeasurement(string value)
        {
            // A line longer than three characters carries a pressure code and a tread code
            // together, so "UPBUTM" sets Bar and then Millimeters. A line of three or fewer
            // characters is tried as a single code of either kind.
            if (value.Length > 3)
            {
                var pressureUnitValue = value.Substring(0, 3);
                // Takes up to three characters after the pressure code; a shorter tail is an unknown code.
                var treadDepthUnitValue = new string(value.Skip(3).Take(3).ToArray());
                UpdateUnitMeasure(pressureUnitValue);
                UpdateUnitMeasure(treadDepthUnitValue);
            }
            else
            {
                UpdateUnitMeasure(value);
            }
        }

        /// <summary>
        /// Unrecognised codes leave both units as they were, and the A codes reset a unit to null.
        /// </summary>
        private void UpdateUnitMeasure(string value)
        {
            switch (value)
            {
                case "UPB":
                    PressureUnit = Domain.Model.PressureUnit.Bar;
                    break;
                case "UPP":
                    PressureUnit = Domain.Model.PressureUnit.Psi;
                    break;
                case "UPA":
                    PressureUnit = null;
                    break;
                case "UTI":
                    TreadDepthUnit = Domain.Model.TreadDepthUnit.Inches;
                    break;
                case "UTM":
                    TreadDepthUnit = Domain.Model.TreadDepthUnit.Millimeters;
                    break;
                case "UTA":
                    TreadDepthUnit = null;
                    break;
            }
        }

        private bool UpdateHRegisterForThreadDepth(string value)
        {
            var isUpdated = false;
            var valueItems = value.Split(',');
            var commandValue = valueItems?.FirstOrDefault();
            // Only "H01,1" sets the thirty-seconds unit. Any other H line, extra fields or a
            // non-numeric value returns false and leaves the unit alone.
            if (commandValue == "H01" && valueItems.Length == 2 && int.TryParse(valueItems[1], out var result) && result == 1)
            {
                TreadDepthUnit = Domain.Model.TreadDepthUnit.ThirtySeconds;
                isUpdated = true;
            }

            return isUpdated;
        }

        private void UpdateModelType(string value)
        {
            // "MODEL=A" and "A" both map to PL1BT105a, "MODEL=" alone becomes "--", and unmapped
            // text is kept as given.
            value = value.Replace("MODEL=", string.Empty);
            switch (value)
            {
                case "D":
                    ModelType = "PL1BT105";
                    break;
                case "A":
                    ModelType = "PL1BT105a";
                    break;
                case "B":
                    ModelType = "PL1BT105b";
                    break;
                case "T":
                    ModelType = "PL1BT105T";
                    break;
                default:
                    ModelType = string.IsNullOrWhiteSpace(value) ? "--" : value;
                    break;
            }
        }

        private void UpdateVersionNumber(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return;
            // Stores the whole line, so "V1.2" keeps its leading V.
            SoftwareVersion = value;
        }

        private void UpdateDeviceNumber(string value)
        {
            DeviceNumber = $"TransLogik {value}";
        }

        private void SetDefaultValues()
        {
            UpdateDeviceNumber(string.Empty);
            ModelType = "--";
            SoftwareVersion = "--";
        }
    }
}
