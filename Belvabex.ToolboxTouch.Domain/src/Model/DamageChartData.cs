/*
 * Plain chart row for one damage grouping. Each property only stores and returns its backing
 * field, with no change notification, validation or SQLite attributes. Values therefore come back
 * exactly as set, and nothing is derived here.
 */
using Belvabex.ToolboxTouch.Domain.Helpers;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class DamageChartData
    {
        private string _damageName;
        public string DamageName {
            get { return _damageName; }
            set { _damageName = value;
            } }
        private double _damagePercentage;
        public double DamagePercentage {
            get { return _damagePercentage; }
            set { _damagePercentage = value;
            } }
        /// <summary>
        /// The tire count is held as a string, so it is shown as given and any numeric formatting
        /// is left to the code that fills it.
        /// </summary>
        private string _NumberOfTireByDamageGroup;
        public string NumberOfTireDamageGroup {
            get { return _NumberOfTireByDamageGroup; }
            set {
                _NumberOfTireByDamageGroup = value;
            } }

        private int _Category;
        public int Category
        {
            get { return _Category; }
            set
            {
                _Category = value;
            }
        }

        private string _Code;
        public string Code
        {
            get { return _Code; }
            set
            {
                _Code = value;
            }
        }

        private int _Level;
        public int Level
        {
            get { return _Level; }
            set
            {
                _Level = value;
            }
        }
    }
}
