/*
 * Report-side queries over untracked inspections for one fleet and date range, plus the depots,
 * vehicles, damages and star rating settings used with them. GetUntrackedInspectionTireCount,
 * GetUntrackedInspectionsBasedOnSearchCertira and GetStarRatingSettings return synchronously. The
 * two report queries take depot and vehicle ids as strings, while GetAllVehicleByDepotAsync takes
 * depot ids as List<int>.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite
{
    public interface IUntrackedInspectionServiceSqlLiteRepository
    {
        Task<List<UntrackedInspection>> GetUntrackedInspectionAsync(int fleetId,DateTime fromDate,DateTime ToDate);

        Task<List<Depot>> GetAllDepotsByUntrackedInspectionAsync(IEnumerable<UntrackedInspection> untrackedInspection);

        Task<List<Vehicle>> GetAllVehicleByDepotAsync(IEnumerable<UntrackedInspection> untrackedInspection, int fleetId, List<int> depotIds);

        IEnumerable<UntrackedInspectionDetailsReport> GetUntrackedInspectionTireCount(int fleetId,DateTime fromDate, DateTime toDate, string languageCode, string depotIds, string vehicleIds);

        IEnumerable<UntrackedInspectionDetailsReport> GetUntrackedInspectionsBasedOnSearchCertira(int fleetId, DateTime fromDate, DateTime toDate, string languageCode, string depotIds, string vehicleIds);
        List<StarRatingSetting> GetStarRatingSettings();

        Task<List<Damage>> GetDamageByLanguageCode(string languageCode);
    }
}
