/*
 * Holds star-rating settings keyed by Id. They are a minimum sample size, a percentage and
 * coefficient pair for each of three under-inflation and three over-inflation bands, a maximum
 * score for each of one to five stars, and a report type.
 */
using SQLite;

using Belvabex.ToolboxTouch.Domain.Validation;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class StarRatingSetting : ValidatableBindableBase
    {
        public StarRatingSetting() { }

        #region local Properties

        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// Stored as a byte, so the value ranges from 0 to 255.
        /// </summary>
        public byte MinimumSampleSize { get; set; }

        /// <summary>
        /// Each band pairs a short percentage with a decimal coefficient, with the severe, medium
        /// and low levels listed in turn.
        /// </summary>
        public short UnderInflationSeverePercentage { get; set; }

        public decimal UnderInflationSevereCoefficient { get; set; }

        public short UnderInflationMediumPercentage { get; set; }

        public decimal UnderInflationMediumCoefficient { get; set; }

        public short UnderInflationLowPercentage { get; set; }

        public decimal UnderInflationLowCoefficient { get; set; }

        public short OverInflationLowPercentage { get; set; }

        public decimal OverInflationLowCoefficient { get; set; }

        public short OverInflationMediumPercentage { get; set; }

        public decimal OverInflationMediumCoefficient { get; set; }

        public short OverInflationSeverePercentage { get; set; }

        public decimal OverInflationSevereCoefficient { get; set; }

        /// <summary>
        /// There is one decimal maximum score for each star level, from MaxScore1Star through
        /// MaxScore5Star.
        /// </summary>
        public decimal MaxScore1Star { get; set; }

        public decimal MaxScore2Star { get; set; }

        public decimal MaxScore3Star { get; set; }

        public decimal MaxScore4Star { get; set; }

        public decimal MaxScore5Star { get; set; }

        public string ReportType { get; set; } 
        #endregion
    }
}
