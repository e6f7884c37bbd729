/*
 * Reads untracked tire inspections from a local SQLite database, along with the vehicles, depots,
 * report rows, star rating settings and damage entries tied to them. GetUntrackedInspectionAsync
 * gets a fleet's inspections, and the depot and vehicle lookups each take such a list of
 * inspections. The two report methods each run one large joined query. They pass the depot and
 * vehicle id strings through ToIdList before writing them into the SQL text, bind the language
 * code as a parameter, and block until the async calls finish. Each method that takes a date range
 * applies it in memory after the query, comparing only the date part and keeping both end days.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public class UntrackedInspectionServiceSqlLiteRepository : BaseSqlLiteRepository, IUntrackedInspectionServiceSqlLiteRepository
    {
        /// <summary>
        /// Works in two rounds of single-row queries: one per distinct vehicle id, keeping only
        /// active vehicles that are not deleted, then one per distinct depot id of the vehicles
        /// found. Take inspections on vehicles 5, 5 and 7, where 7 is inactive: vehicles 5 and 7
        /// are each queried once, the list holds vehicle 5 and a null, and only vehicle 5's depot
        /// is looked up. Depots come back in the order their vehicles were first seen.
        /// </summary>
        public async Task<List<Depot>> GetAllDepotsByUntrackedInspectionAsync(IEnumerable<UntrackedInspection> untrackedInspection)
        {
            var connection = await VerifyTablesAndGetConnection<Vehicle, Depot>();
            var depots = new List<Depot>();
            // Distinct means each vehicle costs one query, however many inspections it has.
            var individualVehicleIds = untrackedInspection.Select(x => x.IndividualVehicleId).Distinct();
            var vehicle = new List<Vehicle>();
            foreach (int vehicleId in individualVehicleIds)
            {
                // FirstOrDefaultAsync gives null when the vehicle is missing, inactive or deleted,
                // and that null stays in the list until the next step.
                vehicle.Add(await connection.Table<Vehicle>().Where(x => x.Id == vehicleId && x.IsActive == true && x.IsDeleted == false).FirstOrDefaultAsync());
            }

            // Skipping nulls here stops vehicles that failed the active check from adding a depot,
            // and Distinct gives one lookup for a depot shared by several vehicles.
            var depotId = vehicle.Where(x => x != null).Select(x => x.DepotId).Distinct();
            foreach (int? _depotId in depotId)
            {
                // The result is added without a check, so a depot id with no Depot row adds a null
                // entry.
                depots.Add(await connection.Table<Depot>().Where(x => x.Id == _depotId).FirstOrDefaultAsync());
            }
            return depots;
        }

        /// <summary>
        /// Returns the vehicles in the given depots that appear in at least one of the given
        /// inspections. A null or empty inspection list returns an empty list without running a
        /// query. The depot filter runs in SQL, and the match to inspections runs in memory.
        /// </summary>
        public async Task<List<Vehicle>> GetAllVehicleByDepotAsync(IEnumerable<UntrackedInspection> untrackedInspection, int fleetId, List<int> depotIds)
        {
            var connection = await VerifyTablesAndGetConnection<Vehicle, Depot>();
            var vehicles = new List<Vehicle>();
            if (untrackedInspection != null && untrackedInspection.Count() > 0)
            {
                // The ints are joined into the IN list, so depot ids 3 and 8 give IN (3,8).
                var listDepotIds = string.Join(",", depotIds);
                var queryText = $@"
                                            SELECT DISTINCT 
	                                            v.{nameof(Vehicle.Id)},
	                                            v.{nameof(Vehicle.DepotId)},
	                                            v.{nameof(Vehicle.Number)},
	                                            v.{nameof(Vehicle.FleetVehicleTypeId)},
	                                            v.{nameof(Vehicle.WarningLimit)},
	                                            v.{nameof(Vehicle.CriticalLimit)},
	                                            v.{nameof(Vehicle.MaxPressureMismatch)},
	                                            v.{nameof(Vehicle.IsUpdated)},
	                                            v.{nameof(Vehicle.CreatedBy)},
	                                            v.{nameof(Vehicle.CreatedDateTime)},
	                                            v.{nameof(Vehicle.LastUpdateBy)},
	                                            v.{nameof(Vehicle.LastUpdateDateTime)}
                                             FROM vehicle v  
                                             INNER JOIN depot d 
                                              ON d.Id=v.DepotId
                                             WHERE d.{nameof(Depot.Id)} IN ({listDepotIds})";

                // Only the listed columns are read, so other Vehicle properties such as IsActive
                // keep their default values on these objects. The query also applies no active or
                // deleted filter.
                var vehicleList = await connection.QueryAsync<Vehicle>(queryText);

                // The join yields a vehicle object once for each of its inspections, so a vehicle
                // with three inspections appears three times until Distinct removes the repeats of
                // that same object. Results follow the order of the inspections.
                vehicles = untrackedInspection.Join(vehicleList, list1 => list1.IndividualVehicleId, list2 => list2.Id,
                 (list1, list2) => list2).Distinct().ToList();
            }
            return vehicles;
        }

        /// <summary>
        /// Returns the inspections of vehicles whose depot belongs to the fleet, reached through
        /// vehicle and depot joins. It then keeps only those whose inspection day lies between the
        /// two dates.
        /// </summary>
        public async Task<List<UntrackedInspection>> GetUntrackedInspectionAsync(int fleetId, DateTime fromDate, DateTime ToDate)
        {
            var connection = await VerifyTablesAndGetConnection<UntrackedInspection, Vehicle, Depot, Fleet>();
            // fleetId is an int, so only a number is written into the SQL text.
            var queryText = $@"SELECT uti.* FROM UntrackedInspection uti
                                     INNER JOIN Vehicle v ON uti.IndividualVehicleId=v.Id 
                                     INNER JOIN Depot d ON v.DepotId=d.Id
                                     INNER JOIN Fleet f ON f.Id=d.FleetId
                                     WHERE f.Id={fleetId}";
            // Dropping the time of day means an inspection late on the last day still passes the
            // upper bound.
            var _fromDate = fromDate.Date;
            var _toDate = ToDate.Date;

            var untrackedInspectionList = await connection.QueryAsync<UntrackedInspection>(queryText);

            if (untrackedInspectionList.Any())
            {
                // Each row needs an InspectionDateTime here, because .Value throws
                // InvalidOperationException when it is null.
                untrackedInspectionList = untrackedInspectionList.Where(list => list.InspectionDateTime.Value.Date >= _fromDate && list.InspectionDateTime.Value.Date <= _toDate).ToList();

            }

            return untrackedInspectionList;
        }

        /// <summary>
        /// Builds one report row per tire reading for inspections in the fleet that have no
        /// UntrackedVehicleInspectionGroupId, limited to the given depots, vehicles and vehicle
        /// type language, then filters by inspection day in memory. Each reading is matched to its
        /// mounting position and axle in the vehicle's layout. It is also matched to the tire
        /// recorded at the paired CodeDual position, if there is one, and to the vehicle's standard
        /// for that axle number.
        /// </summary>
        public IEnumerable<UntrackedInspectionDetailsReport> GetUntrackedInspectionsBasedOnSearchCertira(int fleetId, DateTime fromDate, DateTime toDate, string languageCode, string depotIds, string vehicleIds)
        {
            // Pressure is copied into FrontPressure, RearPressure or TrailerPressure for
            // AxleTypeId 1, 2 or 3, and the other two stay NULL. PressureCondition is tested in
            // order: a missing reading gives 'Not Checked', a zero or missing standard gives
            // 'Incorrect Pressure Standard' before any division, and critical limits come before
            // warning limits so the stronger label wins. With real-valued pressures, standard 100
            // and reading 85 give IPDifference -0.15 and AxlePercentage -15. With CriticalLimit 20
            // and WarningLimit 10 that reading is 'Under Inflated'.
            var queryText = $@"
		            SELECT 
                    UVID.{nameof(UntrackedInspectionDetail.Id)} As Id,
                    UVI.{nameof(UntrackedInspection.IndividualVehicleId)},
                    UVI.{nameof(UntrackedInspection.InspectionDateTime)},
                    UVI.{nameof(UntrackedInspection.Id)} As UntrackedInspectionId,
                    VLMP.{nameof(VehicleLayoutMountingPosition.MountingPositionCode)},
                    UVID.{nameof(UntrackedInspectionDetail.FleetNewTireId)},
                    UVID.{nameof(UntrackedInspectionDetail.Life)},
                    UVID.{nameof(UntrackedInspectionDetail.FleetRetreadId)},
                    UVID.{nameof(UntrackedInspectionDetail.DamageId)},
                    UVID.{nameof(UntrackedInspectionDetail.Pressure)},  
                    (CASE VLA.{nameof(VehicleLayoutAxle.AxleTypeId)} WHEN 1 THEN UVID.{nameof(UntrackedInspectionDetail.Pressure)} ELSE NULL END) AS FrontPressure, 
                    (CASE VLA.{nameof(VehicleLayoutAxle.AxleTypeId)} WHEN 2 THEN UVID.{nameof(UntrackedInspectionDetail.Pressure)} ELSE NULL END) AS RearPressure, 
                    (CASE VLA.{nameof(VehicleLayoutAxle.AxleTypeId)} WHEN 3 THEN UVID.{nameof(UntrackedInspectionDetail.Pressure)} ELSE NULL END) AS TrailerPressure,
                    VLMP.{nameof(VehicleLayoutMountingPosition.AxleNumber)} AS AxleId,
                    VLMP.{nameof(VehicleLayoutMountingPosition.IsOuterTire)},
                    IV.{nameof(Vehicle.DepotId)}, 
                    IV.{nameof(Vehicle.Number)}, 
                    IV.{nameof(Vehicle.CriticalLimit)}, 
                    IV.{nameof(Vehicle.WarningLimit)}, 
                    UVID.{nameof(UntrackedInspectionDetail.IsCapPresent)}, 
                    UVID.{nameof(UntrackedInspectionDetail.IsExtValvePresent)},
                    UVID.{nameof(UntrackedInspectionDetail.IsRegrooved)},
                    UVID.{nameof(UntrackedInspectionDetail.ImagePath)} as ImagePath,
                    UVID.{nameof(UntrackedInspectionDetail.RTD1)} as {nameof(UntrackedInspectionDetail.RTD1)},
                    UVID.{nameof(UntrackedInspectionDetail.RTD2)} as {nameof(UntrackedInspectionDetail.RTD2)},
                    IVS.{nameof(VehicleStandard.AxleCode)}, 
                        (UVID.{nameof(UntrackedInspectionDetail.Pressure)} - IVS.{nameof(VehicleStandard.Pressure)})/(CASE IVS.{nameof(VehicleStandard.Pressure)} WHEN 0 THEN NULL ELSE IVS.{nameof(VehicleStandard.Pressure)} END) * 100 As AxlePercentage, 
                    UVID.{nameof(UntrackedInspectionDetail.Pressure)} as AxlePressure,
                    UVID2.{nameof(UntrackedInspectionDetail.Pressure)} as AxlePressure2,
                    UVID2.{nameof(UntrackedInspectionDetail.FleetNewTireId)} As FleetNewTireId2,
                    UVID2.{nameof(UntrackedInspectionDetail.FleetRetreadId)} As FleetRetreadID2,
                    IVS.{nameof(VehicleStandard.Pressure)} as RefIP,
                    IVS.{nameof(VehicleStandard.Pullpoint)} as RefRTD,
                        CASE
                            WHEN UVID.{nameof(UntrackedInspectionDetail.Pressure)} IS NULL THEN 'Not Checked'
                            WHEN IVS.{nameof(VehicleStandard.Pressure)} = 0 THEN 'Incorrect Pressure Standard'
                            WHEN IVS.Pressure is null THEN 'Incorrect Pressure Standard'
                            WHEN (UVID.{nameof(UntrackedInspectionDetail.Pressure)}-IVS.{ nameof(VehicleStandard.Pressure)})/IVS.{nameof(VehicleStandard.Pressure)} <= -Cast(IV.{ nameof(Vehicle.CriticalLimit)} as float)/100 then 'Highly Under Inflated'
                            WHEN (UVID.{nameof(UntrackedInspectionDetail.Pressure)}-IVS.{ nameof(VehicleStandard.Pressure)})/IVS.{nameof(VehicleStandard.Pressure)} <= -Cast(IV.{ nameof(Vehicle.WarningLimit)} as float)/100 then 'Under Inflated'
                            WHEN (UVID.{nameof(UntrackedInspectionDetail.Pressure)}-IVS.{ nameof(VehicleStandard.Pressure)})/IVS.{nameof(VehicleStandard.Pressure)} >= Cast(IV.{nameof(Vehicle.CriticalLimit)} as float )/100 then 'Highly Over Inflated'
                            WHEN (UVID.{nameof(UntrackedInspectionDetail.Pressure)}-IVS.{nameof(VehicleStandard.Pressure)})/IVS.{nameof(VehicleStandard.Pressure)} >= Cast(IV.{ nameof(Vehicle.WarningLimit)} as float)/100 then 'Over Inflated' else 'OK'
                        END AS PressureCondition, 
                        CASE 
                            WHEN IVS.{nameof(VehicleStandard.Pressure)} = 0 THEN NULL 
                            ELSE (UVID.{nameof(UntrackedInspectionDetail.Pressure)}-IVS.{nameof(VehicleStandard.Pressure)})/IVS.{nameof(VehicleStandard.Pressure)} 
                        END AS IPDifference
                    FROM    {nameof(UntrackedInspection)} AS UVI
                    INNER JOIN {nameof(UntrackedInspectionDetail)} AS UVID 
                        ON UVI.Id = UVID.{nameof(UntrackedInspectionDetail.UntrackedInspectionId)}  AND UVI.IsDeleted=0 AND UVID.IsDeleted=0
                    INNER JOIN {nameof(Vehicle)} AS IV 
                        ON IV.Id = UVI.IndividualVehicleId 
                    INNER JOIN {nameof(FleetVehicleType)} AS FV 
                        ON FV.Id = IV.{nameof(Vehicle.FleetVehicleTypeId)}
                    INNER JOIN Fleet f 
                        ON f.Id=FV.FleetId
                    INNER JOIN  VehicleTypeNew VT 
                        ON VT.Id=FV.VehicleTypeNewId
                    INNER JOIN VehicleLayoutMountingPosition VLMP 
                        ON VLMP.VehicleLayoutId = FV.VehicleLayoutId and VLMP.MountingPositionCode = UVID.MountingPositionCode
                    INNER JOIN VehicleLayoutAxle VLA 
                        ON VLA.VehicleLayoutId = FV.VehicleLayoutId AND VLA.AxleNumber = VLMP.AxleNumber
                    LEFT JOIN UntrackedInspectionDetail AS UVID2
                        ON UVI.Id=UVID2.UntrackedInspectionId AND trim(VLMP.CodeDual)=(UVID2.MountingPositionCode)
                    LEFT JOIN VehicleStandard IVS 
                        ON IVS.IndividualVehicleId = UVI.IndividualVehicleId
                        AND IVS.AxleCode = VLMP.AxleNumber
                    WHERE  f.ID={fleetId} AND IV.DepotId IN({ToIdList(depotIds)}) AND IV.ID IN({ToIdList(vehicleIds)}) AND  VT.LanguageCode=? AND UntrackedVehicleInspectionGroupId IS NULL";
            var connection = SqlConnection;
            // Between them, the two calls cover every table the query joins, so a new database
            // gives no rows rather than a missing table. Wait blocks the calling thread until each
            // call finishes.
            connection.CreateTablesAsync<UntrackedInspection, UntrackedInspectionDetail, Vehicle, FleetVehicleType, Fleet>().Wait();
            connection.CreateTablesAsync<VehicleTypeNew, VehicleLayoutMountingPosition, VehicleLayoutAxle, VehicleStandard>().Wait();
            // languageCode fills the single ? placeholder, and null is sent as an empty string.
            // The ids from ToIdList are already in the text, and an empty id string leaves an
            // empty IN list that matches no rows.
            var result = connection.QueryAsync<UntrackedInspectionDetailsReport>(queryText, languageCode ?? string.Empty).Result;

            if (result.Any())
            {
                // Uses the same inclusive day filter as GetUntrackedInspectionAsync, applied after
                // every matching row has been read.
                result = result.Where(list => list.InspectionDateTime.Date >= fromDate.Date && list.InspectionDateTime.Date <= toDate.Date).ToList();
            }

            return result;
        }

        /// <summary>
        /// Runs the same query as the method above but without the dual-position join, so it has no
        /// AxlePressure2, FleetNewTireId2 or FleetRetreadID2 columns; it adds RTD3 and RTD4. Table
        /// setup, parameter binding and date filtering are the same.
        /// </summary>
        public IEnumerable<UntrackedInspectionDetailsReport> GetUntrackedInspectionTireCount(int fleetId, DateTime fromDate, DateTime toDate, string languageCode, string depotIds, string vehicleIds)
        {
            // The standard is joined on vehicle and axle number, so every tire on one axle is
            // compared against the same standard pressure.
            var queryText = $@"
		            SELECT  
                    UVID.{nameof(UntrackedInspectionDetail.Id)} As Id,
                    UVI.{nameof(UntrackedInspection.IndividualVehicleId)},
                    UVI.{nameof(UntrackedInspection.InspectionDateTime)},
                    UVI.{nameof(UntrackedInspection.Id)} As UntrackedInspectionId,
                    VLMP.{nameof(VehicleLayoutMountingPosition.MountingPositionCode)},
                    UVID.{nameof(UntrackedInspectionDetail.FleetNewTireId)},
                    UVID.{nameof(UntrackedInspectionDetail.Life)},
                    UVID.{nameof(UntrackedInspectionDetail.FleetRetreadId)},
                    UVID.{nameof(UntrackedInspectionDetail.DamageId)},
                    UVID.{nameof(UntrackedInspectionDetail.Pressure)},  
                    (CASE VLA.{nameof(VehicleLayoutAxle.AxleTypeId)} WHEN 1 THEN UVID.{nameof(UntrackedInspectionDetail.Pressure)} ELSE NULL END) AS FrontPressure, 
                    (CASE VLA.{nameof(VehicleLayoutAxle.AxleTypeId)} WHEN 2 THEN UVID.{nameof(UntrackedInspectionDetail.Pressure)} ELSE NULL END) AS RearPressure, 
                    (CASE VLA.{nameof(VehicleLayoutAxle.AxleTypeId)} WHEN 3 THEN UVID.{nameof(UntrackedInspectionDetail.Pressure)} ELSE NULL END) AS TrailerPressure,
                    VLMP.{nameof(VehicleLayoutMountingPosition.AxleNumber)} AS AxleId,
                    VLMP.{nameof(VehicleLayoutMountingPosition.IsOuterTire)},
                    IV.{nameof(Vehicle.DepotId)}, 
                    IV.{nameof(Vehicle.Number)}, 
                    IV.{nameof(Vehicle.CriticalLimit)}, 
                    IV.{nameof(Vehicle.WarningLimit)}, 
                    UVID.{nameof(UntrackedInspectionDetail.IsCapPresent)}, 
                    UVID.{nameof(UntrackedInspectionDetail.IsExtValvePresent)},
                    UVID.{nameof(UntrackedInspectionDetail.IsRegrooved)},
                    UVID.{nameof(UntrackedInspectionDetail.ImagePath)} as ImagePath,
                    UVID.{nameof(UntrackedInspectionDetail.RTD1)} as {nameof(UntrackedInspectionDetail.RTD1)},
                    UVID.{nameof(UntrackedInspectionDetail.RTD2)} as {nameof(UntrackedInspectionDetail.RTD2)},
                    UVID.{nameof(UntrackedInspectionDetail.RTD3)} as {nameof(UntrackedInspectionDetail.RTD3)},
                    UVID.{nameof(UntrackedInspectionDetail.RTD4)} as {nameof(UntrackedInspectionDetail.RTD4)},
                    IVS.{nameof(VehicleStandard.AxleCode)}, 
                        (UVID.{nameof(UntrackedInspectionDetail.Pressure)} - IVS.{nameof(VehicleStandard.Pressure)})/(CASE IVS.{nameof(VehicleStandard.Pressure)} WHEN 0 THEN NULL ELSE IVS.{nameof(VehicleStandard.Pressure)} END) * 100 As AxlePercentage, 
                    UVID.{nameof(UntrackedInspectionDetail.Pressure)} as AxlePressure,
                    IVS.{nameof(VehicleStandard.Pressure)} as RefIP,
                    IVS.{nameof(VehicleStandard.Pullpoint)} as RefRTD,
                        CASE
                            WHEN UVID.{nameof(UntrackedInspectionDetail.Pressure)} IS NULL THEN 'Not Checked'
                            WHEN IVS.{nameof(VehicleStandard.Pressure)} = 0 THEN 'Incorrect Pressure Standard'
                            WHEN IVS.Pressure is null THEN 'Incorrect Pressure Standard'
                            WHEN (UVID.{nameof(UntrackedInspectionDetail.Pressure)}-IVS.{ nameof(VehicleStandard.Pressure)})/IVS.{nameof(VehicleStandard.Pressure)} <= -Cast(IV.{ nameof(Vehicle.CriticalLimit)} as float)/100 then 'Highly Under Inflated'
                            WHEN (UVID.{nameof(UntrackedInspectionDetail.Pressure)}-IVS.{ nameof(VehicleStandard.Pressure)})/IVS.{nameof(VehicleStandard.Pressure)} <= -Cast(IV.{ nameof(Vehicle.WarningLimit)} as float)/100 then 'Under Inflated'
                            WHEN (UVID.{nameof(UntrackedInspectionDetail.Pressure)}-IVS.{ nameof(VehicleStandard.Pressure)})/IVS.{nameof(VehicleStandard.Pressure)} >= Cast(IV.{nameof(Vehicle.CriticalLimit)} as float )/100 then 'Highly Over Inflated'
                            WHEN (UVID.{nameof(UntrackedInspectionDetail.Pressure)}-IVS.{nameof(VehicleStandard.Pressure)})/IVS.{nameof(VehicleStandard.Pressure)} >= Cast(IV.{ nameof(Vehicle.WarningLimit)} as float)/100 then 'Over Inflated' else 'OK'
                        END AS PressureCondition, 
                        CASE 
                            WHEN IVS.{nameof(VehicleStandard.Pressure)} = 0 THEN NULL 
                            ELSE (UVID.{nameof(UntrackedInspectionDetail.Pressure)}-IVS.{nameof(VehicleStandard.Pressure)})/IVS.{nameof(VehicleStandard.Pressure)} 
                        END AS IPDifference
                    FROM    {nameof(UntrackedInspection)} AS UVI
                    INNER JOIN {nameof(UntrackedInspectionDetail)} AS UVID 
                        ON UVI.Id = UVID.{nameof(UntrackedInspectionDetail.UntrackedInspectionId)}  AND UVI.IsDeleted=0 AND UVID.IsDeleted=0
                    INNER JOIN {nameof(Vehicle)} AS IV 
                        ON IV.Id = UVI.IndividualVehicleId 
                    INNER JOIN {nameof(FleetVehicleType)} AS FV 
                        ON FV.Id = IV.{nameof(Vehicle.FleetVehicleTypeId)}
                    INNER JOIN Fleet f 
                        ON f.Id=FV.FleetId
                    INNER JOIN  VehicleTypeNew VT 
                        ON VT.Id=FV.VehicleTypeNewId
                    INNER JOIN VehicleLayoutMountingPosition VLMP 
                        ON VLMP.VehicleLayoutId = FV.VehicleLayoutId and VLMP.MountingPositionCode = UVID.MountingPositionCode
                    INNER JOIN VehicleLayoutAxle VLA 
                        ON VLA.VehicleLayoutId = FV.VehicleLayoutId AND VLA.AxleNumber = VLMP.AxleNumber
                    LEFT JOIN VehicleStandard IVS 
                        ON IVS.IndividualVehicleId = UVI.IndividualVehicleId
                    AND IVS.AxleCode = VLMP.AxleNumber
                    WHERE  f.ID={fleetId} AND IV.DepotId IN({ToIdList(depotIds)}) AND IV.ID IN({ToIdList(vehicleIds)}) AND VT.LanguageCode=? AND UntrackedVehicleInspectionGroupId IS NULL";
            var connection = SqlConnection;
            connection.CreateTablesAsync<UntrackedInspection, UntrackedInspectionDetail, Vehicle, FleetVehicleType, Fleet>().Wait();
            connection.CreateTablesAsync<VehicleTypeNew, VehicleLayoutMountingPosition, VehicleLayoutAxle, VehicleStandard>().Wait();
            // Blocking on .Result means a failed query surfaces wrapped in an AggregateException.
            var result = connection.QueryAsync<UntrackedInspectionDetailsReport>(queryText, languageCode ?? string.Empty).Result;

            if (result.Any())
            {
                result = result.Where(list => list.InspectionDateTime.Date >= fromDate.Date && list.InspectionDateTime.Date <= toDate.Date).ToList();
            }

            return result;
        }

        /// <summary>
        /// Returns a list holding at most one setting row because of LIMIT 1. With no ORDER BY,
        /// which row comes first is not fixed.
        /// </summary>
        public List<StarRatingSetting> GetStarRatingSettings()
        {
            var connection = SqlConnection;
            // The table is created before querying, so on a new database the query below finds
            // no rows instead of a missing table.
            connection.CreateTableAsync<StarRatingSetting>().Wait();
            // SQLite matches table names without regard to case, so the upper-case name still
            // finds the table created above.
            var queryText = string.Format(@$"SELECT * FROM  {nameof(StarRatingSetting).ToUpper()} LIMIT 1");
            return connection.QueryAsync<StarRatingSetting>(queryText).Result;
        }

        /// <summary>
        /// After VerifyTableAndGetConnection, returns only the damages whose LanguageCode equals
        /// the argument exactly.
        /// </summary>
        public async Task<List<Damage>> GetDamageByLanguageCode(string languageCode)
        {
            var connection = await VerifyTableAndGetConnection<Damage>();
            return await connection.Table<Damage>().Where(x => x.LanguageCode == languageCode).ToListAsync();
        }

        /// <summary>
        /// Turns a comma-separated id string into a list for an SQL IN clause. Each part is parsed
        /// with the invariant culture, parts that are not integers are dropped, and the rest are
        /// joined again with commas. For example, " 3,x, 7" gives "3,7", because
        /// NumberStyles.Integer allows surrounding spaces.
        /// </summary>
        private static string ToIdList(string ids)
        {
            // Null or empty input returns an empty string, which leaves the caller's IN list
            // empty.
            if (string.IsNullOrEmpty(ids))
            {
                return string.Empty;
            }

            var values = new List<string>();
            foreach (var id in ids.Split(','))
            {
                if (int.TryParse(id, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
                {
                    // Formatting the parsed value again means only the bare number reaches the
                    // SQL, so "+7" is written as "7".
                    values.Add(value.ToString(CultureInfo.InvariantCulture));
                }
            }
            return string.Join(",", values);
        }
    }
}
