/*
 * Plain chart row pairing a pressure condition label with a double percentage and a tire count
 * kept as text. Each property only stores and returns its backing field.
 */
using Belvabex.ToolboxTouch.Domain.Helpers;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class PressureChartData
    {
        private string _pressureCondition;
        public string PressureCondition {
            get { return _pressureCondition; }
            set {
                _pressureCondition = value;
            } }

        private double _pressurePercentage;
        public double PressurePercentage
        {
            get { return _pressurePercentage; }
            set {
                _pressurePercentage = value;
            } }

        /// <summary>
        /// The field name differs from the property name, but they hold one and the same value.
        /// </summary>
        private string _NumberOfTireByGroup;
        public string NumberOfTireGroup {
            get { return _NumberOfTireByGroup; }
            set {
                _NumberOfTireByGroup = value;
            } }
    }
}
