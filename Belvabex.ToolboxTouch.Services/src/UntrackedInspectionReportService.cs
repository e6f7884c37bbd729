/*
 * Builds the figures for the untracked-inspection report: inspection, depot and vehicle lookups,
 * tire counts and detail rows filtered by depot and vehicle, cap and external-valve percentages, a
 * star rating from axle inflation, and damage breakdowns. List queries pass straight to the SQLite
 * repository. Depot and vehicle selections are first turned into id strings, and a selection named
 * "ALL" stands for its whole set. The calculation methods work on detail rows already fetched, and
 * read star-rating settings and localized damage names from the same repository. Percentages are
 * rounded to whole numbers with Math.Round's default banker's rounding.
 */
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Threading.Tasks;
using System;
using System.Linq;

namespace Belvabex.ToolboxTouch.Services
{
    public class UntrackedInspectionReportService : IUntrackedInspectionReportService
    {
        private readonly IUntrackedInspectionServiceSqlLiteRepository sqlLiteRepository;

        public UntrackedInspectionReportService(IUntrackedInspectionServiceSqlLiteRepository untrackedInspectionServiceSqlLiteRepository)
        {
            this.sqlLiteRepository = untrackedInspectionServiceSqlLiteRepository;
        }

        public async Task<List<UntrackedInspection>> GetUntrackedInspectionAsync(int fleetId, DateTime fromDate, DateTime ToDate)
        {
            return await sqlLiteRepository.GetUntrackedInspectionAsync(fleetId, fromDate, ToDate);
        }

        public async Task<List<Depot>> GetAllDepotsByUntrackedInspectionAsync(IEnumerable<UntrackedInspection> untrackedInspection)
        {
            return await sqlLiteRepository.GetAllDepotsByUntrackedInspectionAsync(untrackedInspection);
        }

        public async Task<List<Vehicle>> GetAllVehicleByDepotAsync(IEnumerable<UntrackedInspection> untrackedInspection, int fleetId, List<int> depotIds)
        {
            return await sqlLiteRepository.GetAllVehicleByDepotAsync(untrackedInspection, fleetId, depotIds);
        }

        /// <summary>
        /// The name check ignores case, so "All" or "all" also selects AllDepotIds. Any other depot
        /// yields only its own Id, so a depot with Id 7 gives "7".
        /// </summary>
        private string GetSelectedDepotIds(Depot selectedDepot)
        {
            return selectedDepot.Name.ToUpperInvariant() == "ALL" ? selectedDepot.AllDepotIds : selectedDepot.Id.ToString();
        }

        private string GetSelectedVehicleIds(Vehicle selectedVehicle)
        {
            return selectedVehicle.Number.ToUpperInvariant() == "ALL" ? selectedVehicle.AllVehicleIds : selectedVehicle.Id.ToString();
        }

        /// <summary>
        /// Both report queries resolve the selections the same way, so the repository receives id
        /// strings rather than Depot or Vehicle objects.
        /// </summary>
        public IEnumerable<UntrackedInspectionDetailsReport> GetUntrackedInspectionTireCount(int fleetId, Depot selectedDepot, Vehicle selectedVehicle, DateTime fromDate, DateTime toDate, string languageCode)
        {
            string depotIds = GetSelectedDepotIds(selectedDepot);
            string vehicleIds = GetSelectedVehicleIds(selectedVehicle);
            return sqlLiteRepository.GetUntrackedInspectionTireCount(fleetId, fromDate, toDate, languageCode, depotIds, vehicleIds);
        }

        public IEnumerable<UntrackedInspectionDetailsReport> GetUntrackedInspectionsBasedOnSearchCertira(int fleetId, Depot selectedDepot, Vehicle selectedVehicle, DateTime fromDate, DateTime toDate, string languageCode)
        {
            string depotIds = GetSelectedDepotIds(selectedDepot);
            string vehicleIds = GetSelectedVehicleIds(selectedVehicle);
            return sqlLiteRepository.GetUntrackedInspectionsBasedOnSearchCertira(fleetId, fromDate, toDate, languageCode, depotIds, vehicleIds);
        }

        /// <summary>
        /// A zero count returns 0 without dividing, which also covers a zero total when no tire is
        /// damaged. For example, 1 of 8 gives 12.5, which rounds to 12 because midpoints go to the
        /// even neighbour.
        /// </summary>
        private decimal CalculatePresentage(int countByCatogery, int totalDamageTireCount)
        {
            decimal presentage = 0.0m;
            if (countByCatogery > 0)
            {
                presentage = Math.Round(Convert.ToDecimal(countByCatogery) / Convert.ToDecimal(totalDamageTireCount) * 100, 0);
            }
            return presentage;
        }

        /// <summary>
        /// Inner tires are the rows whose IsOuterTire is false, so 5 rows with 2 outer give 3.
        /// </summary>
        private double CalculateInnerTiresCount(IEnumerable<UntrackedInspectionDetailsReport> untrackedInspectionDetailsReports)
        {
            return untrackedInspectionDetailsReports.Count() - untrackedInspectionDetailsReports.Where(x => x.IsOuterTire).Count();
        }

        public double CalculateCabPercentage(IEnumerable<UntrackedInspectionDetailsReport> untrackedInspectionDetailsReports)
        {
            // A null IsCapPresent counts as no cap, but that row still counts in the denominator,
            // which is every row. For example, 2 caps in 3 rows gives 66.67, rounded to 67. With
            // no caps it returns 0 without dividing, so an empty list is handled.
            var capCount = untrackedInspectionDetailsReports.Where(x => x.IsCapPresent.HasValue && x.IsCapPresent.Value).Count();
            if (capCount > 0)
            {
                return (double)Math.Round(Convert.ToDecimal(capCount) / Convert.ToDecimal(untrackedInspectionDetailsReports.Count()) * 100, 0);
            }
            return 0;
        }

        public double CalculateExtValvePrecentage(IEnumerable<UntrackedInspectionDetailsReport> untrackedInspectionDetailReports)
        {
            var externalValveCount = untrackedInspectionDetailReports.Where(x => x.IsExtValvePresent.HasValue && x.IsExtValvePresent.Value).Count();
            // External valves are measured against inner tires only, not all rows. For example, 1
            // valve among 5 rows with 2 outer gives 1/3, so 33. With no inner tires it returns 0.
            double innerTireCount = CalculateInnerTiresCount(untrackedInspectionDetailReports);
            if (innerTireCount > 0)
            {
                return (double)Math.Round(Convert.ToDecimal(externalValveCount) / Convert.ToDecimal(innerTireCount) * 100, 0);
            }
            return 0;
        }

        public decimal CalculateStarRating(IEnumerable<UntrackedInspectionDetailsReport> untrackedInspectionDetailsReport)
        {
            decimal assetRating = 0;

            // Only the first settings row is used. With no settings at all the rating stays 0,
            // which differs from the -1 returned when the data is insufficient.
            var starRatingSettingss = sqlLiteRepository.GetStarRatingSettings();
            if (starRatingSettingss != null && starRatingSettingss.Count() > 0)
            {
                var minSampleSize = starRatingSettingss.FirstOrDefault().MinimumSampleSize;
                // Rows lacking AxlePercentage or AxlePressure are left out of both the tire count
                // and the score. The query is deferred, so Count and Sum below each run it and
                // recompute every coefficient.
                var untrackedInspectionDetailsReports = untrackedInspectionDetailsReport.Where(list => list.AxlePercentage != null && list.AxlePressure != null)
                                                                                        .Select(list => new
                                                                                        {
                                                                                            InspectionTime = list.InspectionDateTime,
                                                                                            AxleCoefficent = GetStarRatingCoefficient(Convert.ToDecimal(list.AxlePercentage), starRatingSettingss.FirstOrDefault())
                                                                                        });
                var numberOfTires = untrackedInspectionDetailsReports.Count();
                var totalAxelescore = untrackedInspectionDetailsReports.Sum(x => x.AxleCoefficent);

                // A rating of -1 means none can be given: there are fewer usable tires than the
                // minimum sample size, or the total score is negative.
                if (numberOfTires < minSampleSize)
                {
                    assetRating = -1;
                }
                else if (totalAxelescore < decimal.Zero)
                {
                    assetRating = -1;
                }
                else
                {
                    // The score is the mean coefficient per tire. For example, coefficients 1.0,
                    // 1.0 and 0.4 average to 0.8, which is then placed in a star band.
                    decimal axelescore = totalAxelescore / (decimal)numberOfTires;
                    assetRating = (decimal)GetStatRatingByScore(axelescore, starRatingSettingss.FirstOrDefault());
                }
            }
            return assetRating;
        }

        /// <summary>
        /// Bands are tested from 1 star to 5. Each band takes scores up to its own maximum and
        /// above the next band's maximum, so lower scores earn more stars. A score above
        /// MaxScore1Star matches no band and returns -1, and any score at or below MaxScore5Star
        /// returns 5.
        /// </summary>
        private int GetStatRatingByScore(decimal score, StarRatingSetting statRating)
        {
            int AssetRating = -1;
            if (score <= statRating.MaxScore1Star && score > statRating.MaxScore2Star)
            {
                AssetRating = 1;
            }
            else if (score <= statRating.MaxScore2Star && score > statRating.MaxScore3Star)
            {
                AssetRating = 2;
            }
            else if (score <= statRating.MaxScore3Star && score > statRating.MaxScore4Star)
            {
                AssetRating = 3;
            }
            else if (score <= statRating.MaxScore4Star && score > statRating.MaxScore5Star)
            {
                AssetRating = 4;
            }
            else if (score <= statRating.MaxScore5Star)
            {
                AssetRating = 5;
            }

            return AssetRating;
        }

        /// <summary>
        /// Under-inflation bands are checked first by upper bound, then over-inflation bands by
        /// lower bound. Only a percentage strictly between UnderInflationLowPercentage and
        /// OverInflationLowPercentage gets the neutral 1.0. For example, with those set to 90 and
        /// 110, a reading of 100 gives 1.0, while 90 itself takes the low under-inflation
        /// coefficient. A value that no branch catches keeps 0.
        /// </summary>
        private decimal GetStarRatingCoefficient(decimal percentage, StarRatingSetting starRating)
        {
            decimal axleCoefficient = 0.0m;
            if (percentage <= Convert.ToDecimal(starRating.UnderInflationSeverePercentage))
            {
                axleCoefficient = Convert.ToDecimal(starRating.UnderInflationSevereCoefficient);
            }
            else if (percentage > Convert.ToDecimal(starRating.UnderInflationSeverePercentage) && percentage <= Convert.ToDecimal(starRating.UnderInflationMediumPercentage))
            {
                axleCoefficient = Convert.ToDecimal(starRating.UnderInflationMediumCoefficient);
            }
            else if (percentage > Convert.ToDecimal(starRating.UnderInflationMediumPercentage) && percentage <= Convert.ToDecimal(starRating.UnderInflationLowPercentage))
            {
                axleCoefficient = Convert.ToDecimal(starRating.UnderInflationLowCoefficient);
            }
            else if (percentage >= Convert.ToDecimal(starRating.OverInflationLowPercentage) && percentage < Convert.ToDecimal(starRating.OverInflationMediumPercentage))
            {
                axleCoefficient = Convert.ToDecimal(starRating.OverInflationLowCoefficient);
            }
            else if (percentage >= Convert.ToDecimal(starRating.OverInflationMediumPercentage) && percentage < Convert.ToDecimal(starRating.OverInflationSeverePercentage))
            {
                axleCoefficient = Convert.ToDecimal(starRating.OverInflationMediumCoefficient);
            }
            else if (percentage >= Convert.ToDecimal(starRating.OverInflationSeverePercentage))
            {
                axleCoefficient = Convert.ToDecimal(starRating.OverInflationSevereCoefficient);
            }
            else if (percentage > Convert.ToDecimal(starRating.UnderInflationLowPercentage) && percentage < Convert.ToDecimal(starRating.OverInflationLowPercentage))
            {
                axleCoefficient = 1.0m;
            }
            return axleCoefficient;
        }

        public async Task<Tuple<List<DamageChartData>, double, double>> CalculateDamagePrecentage(IEnumerable<UntrackedInspectionDetailsReport> untrackedInspectionDetailReport, string languageCode)
        {
            var damageList = await sqlLiteRepository.GetDamageByLanguageCode(languageCode);
            // The inner join drops rows with no matching damage record, and the language check
            // ignores case. So totalDamageTireCount counts only damaged tires whose damage is in
            // the requested language.
            var trackedTireInspectionList = untrackedInspectionDetailReport.Join(damageList, untrackedInspection => untrackedInspection.DamageId, damage => damage.Id, (untrackedInspection, damage) => new { untrackedInspection, damage })
                                                                     .Where(a => a.untrackedInspection.DamageId != null && a.damage.LanguageCode.ToLower() == languageCode.ToLower())
                                                                     .Select(a => new { a.damage.Name, a.damage.Code, a.damage.Category, a.damage.Level, RetreadId = a.untrackedInspection.FleetRetreadId, IsRegrooved = a.untrackedInspection.IsRegrooved });

            var totalDamageTireCount = trackedTireInspectionList.Count();
            // Each group is one damage type, and its share is its count over all damaged tires.
            // The chart percentages therefore sum to 100 before rounding.
            var damageLists = trackedTireInspectionList.GroupBy(damage => new { damage.Name, damage.Category, damage.Level, damage.Code })
                .Select(_newGroup => new DamageChartData
                {
                    DamageName = _newGroup.Key.Name,
                    Category = _newGroup.Key.Category,
                    Level = _newGroup.Key.Level,
                    Code = _newGroup.Key.Code,
                    DamagePercentage = Convert.ToDouble(CalculatePresentage(_newGroup.Count(), totalDamageTireCount)),
                    NumberOfTireDamageGroup = _newGroup.Count().ToString()
                }).ToList();

            // The retread share (RetreadId above 0) and the regrooved share are also taken over
            // damaged tires only, not every inspected tire. With no damaged tires, both are 0.
            var percentageOfRetread = Convert.ToDouble(CalculatePresentage(trackedTireInspectionList.Where(x => x.RetreadId > 0).Count(), totalDamageTireCount));
            var percentageOfRegrooved = Convert.ToDouble(CalculatePresentage(trackedTireInspectionList.Where(x => x.IsRegrooved).Count(), totalDamageTireCount));
            return new Tuple<List<DamageChartData>, double, double>(damageLists, percentageOfRetread, percentageOfRegrooved);
        }
    }
}
