// Stands in for the company web API: applies an uploaded UpSyncModel to the store and builds the
// UpSyncResponseModel the app reads back (one ResponseResult per record, with the server's copy of it).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    internal static class Sync
    {
        // "<UpSyncModel section>.<list> <collection> <UpSyncResponseModel path to the reply list> <record property of a reply>"
        private static readonly string[] Sections =
        {
            "FleetProfileSyncModel.Fleets Fleet FleetProfileSyncResponseModel.ResponseFleets Fleet",
            "FleetProfileSyncModel.Depots Depot FleetProfileSyncResponseModel.ResponseDepots Depot",
            "FleetProfileSyncModel.FleetNewTires FleetNewTire FleetProfileSyncResponseModel.ResponseFleetNewTires FleetNewTire",
            "FleetProfileSyncModel.FleetRetreads FleetRetread FleetProfileSyncResponseModel.ResponseFleetRetreads FleeRetread",
            "FleetProfileSyncModel.FleetVehicles FleetVehicleType FleetProfileSyncResponseModel.ResponseFleetVehicles FleetVehicle",
            "FleetProfileSyncModel.FleetVisits FleetVisit FleetProfileSyncResponseModel.ResponseFleetVisits FleetVisit",
            "FleetProfileSyncModel.NewTireProductPendings NewTireProductpending FleetProfileSyncResponseModel.ResponseProductPendings NewTireProductPending",
            "FleetProfileSyncModel.RetreadProductPendings RetreadProductPending FleetProfileSyncResponseModel.ResponseRetreadPendings RetreadProductPending",
            "VehicleSyncModel.VehicleUploads * VehicleSyncResponseModel.VehicleUploadResponses vehicleUpload",
            "INSTASyncModel.UntrackedVehicleInspectionGroups UntrackedVehicleInspectionGroup INSTASyncResponseModel.UntrackedVehicleInspectionGroupResponses untrackedInspectionGroup",
            // Tyres first: an inspection detail's PerformanceTrackingInspection points at one by its id.
            "INSTASyncModel.PerformanceTrackingTires PerformanceTrackingTire INSTASyncResponseModel.PerformanceTrackingTires -",
            "INSTASyncModel.UntrackedInspectionUploads * INSTASyncResponseModel.UntrackedInspectionUploadResponses untrackedInspectionUpload",
            "OOSTASyncModel.ScannerCodes ScannerCode OOSTASyncResponseModel.ScrappedInspectionsResponse.ScannerCodeModels scannerCodeModel",
            "OOSTASyncModel.ScrappedInspectionGroups ScrappedInspectionGroup OOSTASyncResponseModel.ScrappedInspectionsResponse.ScrappedInspectionGroupModels scrappedInspectionGroupModel",
            "OOSTASyncModel.ScrappedInspections ScrappedInspection OOSTASyncResponseModel.ScrappedInspectionsResponse.ScrappedInspectionModels scrappedInspectionModel",
            "OOSTASyncModel.ScrappedInspectionPhotos ScrappedInspectionPhoto OOSTASyncResponseModel.ScrappedInspectionsResponse.ScrappedInspectionPhotoModels scrappedInspectionPhotoModel",
            "TMSensorSyncModel.TirematicsSensors TirematicsSensor TMSensorSyncResponseModel.TirematicsSensorResponses TirematicsSensorModel",
            "TMSensorSyncModel.TirematicsSensorPositionMappings TirematicsSensorPositionMapping TMSensorSyncResponseModel.TirematicsSensorPositionMappingResponses TirematicsSensorPositionMappingModel",
            "TrackerSyncModel.TrackedTires TrackedTire TrackerSyncResponseModel.TrackedTireResponseModels TrackedTireModel",
            "TrackerSyncModel.OdometerReadings OdometerReading TrackerSyncResponseModel.OdometerReadingResponseModels odometerReadingModel",
            "TrackerSyncModel.TrackedTireInspections TrackedTireInspection TrackerSyncResponseModel.TrackedTireInspectionResponseModels TrackerInspectionResultModel",
            "TrackerSyncModel.TrackedTireFitmentHistories TrackedTireFitmentHistory TrackerSyncResponseModel.TrackedTireFitmentHistoryResponseModels TrackedTireFitmentHistoryModel",
            "TrackerSyncModel.TrackedTireRetreadHistories TrackedTireRetreadHistory TrackerSyncResponseModel.TrackedTireRetreadHistoryResponseModels TrackedTireRetreadHistoryModel",
            "TrackerSyncModel.TrackedTireOtherCosts TrackedTireOtherCost TrackerSyncResponseModel.TrackedTireOtherCostResponseModels TrackedTireOtherCostModel",
            "TrackerSyncModel.TrackedTireMovementHistories TrackedTireMovementHistory TrackerSyncResponseModel.TrackedTireMovementHistoryResponseModels TrackedTireMovementHistory",
            "TrackerSyncModel.TrackedTireRimInspectionMappings TrackedTireRimInspectionMapping TrackerSyncResponseModel.TrackedTireRimInspectionMappingResponseModels TrackedTireRimInspectionMapping",
            "TrackerSyncModel.TrackedTireInspectionPhotos TrackedTireInspectionPhoto - -",
            "TrackerSyncModel.TrackedTireInspectionSuggestedServices TrackedTireInspectionSuggestedService - -",
            "UserFavoriteSyncModel.UserFavourites UserFavourite UserFavoriteSyncResponseModel.UserFavouriteResponses UserFavourite",
            "TOdometerReadingSyncModel.TestOdometerReadings TestOdometerReading TOdometerReadingSyncResponseModel.TestOdometerReadingResponses TestOdometerReading",
            "TTrackedTireInspectionSyncModel.TestTrackedTireInspections TestTrackedTireInspection TTrackedTireInspectionSyncResponseModel.TestTrackedTireInspectionResponses TestTrackedTireInspection",
            "TTrackedTireInspectionSyncModel.TestTrackedTireInspectionPhotos TestTrackedTireInspectionPhoto TTrackedTireInspectionSyncResponseModel.TestTrackedTireInspectionPhotoResponses TestTrackedTireInspectionPhoto",
            "PhotoUploadSyncModel.PhotoUploadLogs PhotoUploadLog PhotoUploadSyncModelResponseModel.PhotoUploadLogs -",
        };

        // Properties that point at another record; a device-made (negative) id is replaced by the id the server
        // gave that record earlier in the same upload.
        private static readonly (string Property, string Collection)[] References =
        {
            ("FleetId", "Fleet"), ("DepotId", "Depot"), ("FleetDepotId", "Depot"), ("IndividualVehicleId", "Vehicle"), ("VehicleId", "Vehicle"),
            ("UntrackedVehicleInspectionGroupId", "UntrackedVehicleInspectionGroup"), ("TrackedTireId", "TrackedTire"),
            ("FleetVehicleTypeId", "FleetVehicleType"), ("ScrappedInspectionGroupId", "ScrappedInspectionGroup"),
            ("ScrappedInspectionId", "ScrappedInspection"), ("TrackedTireInspectionId", "TrackedTireInspection"),
            ("TirematicsSensorId", "TirematicsSensor"), ("LastInspectionOdometerReadingId", "OdometerReading"),
            ("FitmentOdometerReadingId", "OdometerReading"), ("TrackedTireFitmentHistoryId", "TrackedTireFitmentHistory"),
            ("PerformanceTrackingTireId", "PerformanceTrackingTire"), ("ScannerCodeId", "ScannerCode"),
        };

        public static JsonObject Process(DataStore store, JsonObject model)
        {
            var response = new JsonObject();
            var ids = new Dictionary<string, int>();
            foreach (var line in Sections)
            {
                var p = line.Split(' ');
                var path = p[0].Split('.');
                if (!(model[path[0]]?[path[1]] is JsonArray items)) continue;
                var replies = p[2] == "-" ? null : ListAt(response, p[2]);
                foreach (var item in items.OfType<JsonObject>().ToList())
                {
                    Settle(item);
                    JsonObject reply = new JsonObject { ["IsSuccess"] = true, ["IsDuplicate"] = false, ["Message"] = null };
                    JsonNode saved;
                    int local;
                    var sentTyreId = (int)DataStore.Num(item["TrackedTireId"]); // as the device sent it, before Remap re-keys it
                    if (path[1] == "VehicleUploads") saved = SaveVehicleUpload(store, item, ids, out local);
                    else if (path[1] == "UntrackedInspectionUploads")
                    {
                        var outcome = SaveInspectionUpload(store, item, ids, out local, out var duplicate);
                        saved = outcome["Upload"];
                        reply["IsDuplicate"] = duplicate;
                        reply["untrackedInspectionResult"] = outcome["Result"].DeepClone();
                    }
                    else if (path[1] == "PhotoUploadLogs")
                    {
                        item["Status"] = "Initialize";
                        saved = store.Upsert(p[1], item, out local, "Id");
                    }
                    else
                    {
                        var existing = Duplicate(store, p[1], item);
                        reply["IsDuplicate"] = existing != null;
                        saved = existing ?? store.Upsert(p[1], Remap(item, ids), out local);
                        local = (int)DataStore.Num(item["Id"]);
                        Remember(ids, p[1], local, saved);
                    }
                    if (replies == null) continue;
                    if (p[3] == "-") { replies.Add(saved.DeepClone()); continue; }
                    reply["LocalRecordId"] = local;
                    reply[p[3]] = p[3] == "TrackerInspectionResultModel" ? TrackerResult(saved, local, sentTyreId) : saved.DeepClone();
                    replies.Add(reply);
                }
            }
            return response;
        }

        /// <summary>"IsUpdated" marks a record as pending on the device: the server's copy of it is not.</summary>
        private static void Settle(JsonNode node)
        {
            if (node is JsonObject o)
            {
                if (o.ContainsKey("IsUpdated")) o["IsUpdated"] = false;
                foreach (var pair in o.ToList()) Settle(pair.Value);
            }
            else if (node is JsonArray a)
                foreach (var item in a) Settle(item);
        }

        /// <summary>
        /// An inspection's reply is keyed by its tyre (Id: the tyre's server id; OriginalId: the tyre's id as the device
        /// sent it, by which the device looks the tyre up) and lists the inspection's own result (server and local id).
        /// </summary>
        private static JsonObject TrackerResult(JsonNode saved, int local, int sentTyreId)
        {
            var result = Api.Result(saved["TrackedTireId"], sentTyreId);
            result["IsRollback"] = false;
            result["TrackedTireInspectionResult"] = new JsonArray(Api.Result(saved["Id"], local));
            result["TrackedTireFitmentHistoryResult"] = new JsonArray();
            return result;
        }

        private static JsonArray ListAt(JsonObject root, string path)
        {
            JsonObject node = root;
            var parts = path.Split('.');
            foreach (var part in parts.Take(parts.Length - 1))
                node = node[part] as JsonObject ?? (JsonObject)(node[part] = new JsonObject());
            return node[parts.Last()] as JsonArray ?? (JsonArray)(node[parts.Last()] = new JsonArray());
        }

        /// <summary>A record already uploaded once (same non-empty SurrogateId) is not stored again.</summary>
        private static JsonObject Duplicate(DataStore store, string collection, JsonObject item)
        {
            var surrogate = DataStore.Text(item["SurrogateId"]);
            return string.IsNullOrEmpty(surrogate) ? null : store.Find(collection, "SurrogateId", surrogate);
        }

        private static JsonObject Remap(JsonObject item, Dictionary<string, int> ids)
        {
            if (ids == null) return item;
            foreach (var (property, collection) in References)
                if (item[property] != null && DataStore.Num(item[property]) < 0 && ids.TryGetValue(collection + ":" + DataStore.Text(item[property]), out var id))
                    item[property] = id;
            return item;
        }

        private static void Remember(Dictionary<string, int> ids, string collection, int local, JsonNode saved)
        {
            if (ids != null && local < 0 && saved?["Id"] != null) ids[collection + ":" + local] = (int)DataStore.Num(saved["Id"]);
        }

        /// <summary>
        /// VehicleUpload {Vehicle, VehicleStandards, VehicleAxleDetails, VehicleLastInspectionDate}: stores the vehicle
        /// and replaces its standards and axle details. Returns the upload as stored (the vehicle with its server id).
        /// </summary>
        public static JsonObject SaveVehicleUpload(DataStore store, JsonObject upload, Dictionary<string, int> ids, out int local)
        {
            var incoming = Remap((JsonObject)upload["Vehicle"].DeepClone(), ids);
            var same = DataStore.Num(incoming["Id"]) > 0 ? null : store.Items("Vehicle").FirstOrDefault(v =>
                DataStore.Same(v["Number"], DataStore.Text(incoming["Number"])) && DataStore.Same(v["DepotId"], DataStore.Text(incoming["DepotId"])));
            if (same != null) incoming["Id"] = same["Id"].DeepClone(); // a vehicle number is one vehicle within a depot
            var vehicle = store.Upsert("Vehicle", incoming, out local);
            if (same != null) local = (int)DataStore.Num(upload["Vehicle"]["Id"]);
            Remember(ids, "Vehicle", local, vehicle);
            var id = DataStore.Text(vehicle["Id"]);
            var localId = local.ToString();
            var result = new JsonObject { ["Vehicle"] = vehicle, ["VehicleLastInspectionDate"] = upload["VehicleLastInspectionDate"]?.DeepClone() };
            foreach (var (list, collection) in new[] { ("VehicleStandards", "VehicleStandard"), ("VehicleAxleDetails", "VehicleAxleDetail") })
            {
                var rows = upload[list] as JsonArray;
                var stored = new JsonArray();
                if (rows != null)
                {
                    store.Remove(collection, o => DataStore.Same(o["IndividualVehicleId"], id) || (localId.StartsWith("-") && DataStore.Same(o["IndividualVehicleId"], localId)));
                    foreach (var row in rows.OfType<JsonObject>())
                    {
                        row["IndividualVehicleId"] = vehicle["Id"].DeepClone();
                        stored.Add(store.Upsert(collection, row));
                    }
                }
                result[list] = stored;
            }
            return result;
        }

        /// <summary>
        /// UntrackedInspectionUpload {FleetId, DeviceId, UntrackedInspection (with Details), UntrackedInspectionDate}:
        /// stores the inspection (keeping its Details), each detail and its suggested services, the tyre info per
        /// position (UntrackedInspectionInfo) and the vehicle's last inspection date. Returns {Upload, Result}: the
        /// upload as stored and an UntrackedInspectionResult. An inspection already uploaded (same SurrogateId) is
        /// answered with the stored copy.
        /// </summary>
        public static JsonObject SaveInspectionUpload(DataStore store, JsonObject upload, Dictionary<string, int> ids, out int local, out bool duplicate)
        {
            upload = (JsonObject)upload.DeepClone();
            var inspection = Remap((JsonObject)upload["UntrackedInspection"], ids);
            local = (int)DataStore.Num(inspection["Id"]);
            var existing = Duplicate(store, "UntrackedInspection", inspection);
            duplicate = existing != null;
            var details = new JsonArray();
            var detailResults = new JsonArray();
            if (existing == null)
            {
                var incoming = inspection["Details"] as JsonArray ?? new JsonArray();
                inspection.Remove("Details");
                if (inspection["InspectionDateTime"] == null && upload["UntrackedInspectionDate"] != null)
                    inspection["InspectionDateTime"] = upload["UntrackedInspectionDate"].DeepClone();
                inspection["UploadDateTime"] = DateTime.UtcNow;
                existing = store.Upsert("UntrackedInspection", inspection, out _);
                Remember(ids, "UntrackedInspection", local, existing);
                foreach (var detail in incoming.OfType<JsonObject>())
                {
                    detail["UntrackedInspectionId"] = existing["Id"].DeepClone();
                    var services = detail["SuggestedServices"] as JsonArray;
                    foreach (var tracking in (detail["PerformanceTrackingInspection"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                        Remap(tracking, ids);
                    var savedDetail = store.Upsert("UntrackedInspectionDetail", detail, out var localDetail);
                    detailResults.Add(Api.Result(savedDetail["Id"], localDetail));
                    foreach (var service in (services ?? new JsonArray()).OfType<JsonObject>())
                    {
                        service["UntrackedInspectionDetailId"] = savedDetail["Id"].DeepClone();
                        store.Upsert("UntrackedInspectionDetailSuggestedServices", service);
                    }
                    details.Add(savedDetail);
                    SaveTyreInfo(store, upload["FleetId"], existing["IndividualVehicleId"], savedDetail);
                }
                existing["Details"] = details.DeepClone();
                existing = store.Upsert("UntrackedInspection", existing, out _);
                var vehicle = store.Find("Vehicle", "Id", DataStore.Text(existing["IndividualVehicleId"]));
                if (vehicle != null)
                    store.Upsert("Vehicle", new JsonObject { ["Id"] = vehicle["Id"].DeepClone(), ["LastInspectionDateTime"] = existing["InspectionDateTime"]?.DeepClone() });
            }
            else
            {
                foreach (var detail in (existing["Details"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    detailResults.Add(Api.Result(detail["Id"]));
            }
            upload["UntrackedInspection"] = existing;
            return new JsonObject { ["Upload"] = upload, ["Result"] = Api.Result(existing["Id"], local, detailResults) };
        }

        /// <summary>Which tyre is on which position of a vehicle, as the last inspection found it.</summary>
        private static void SaveTyreInfo(DataStore store, JsonNode fleetId, JsonNode vehicleId, JsonObject detail)
        {
            var position = DataStore.Text(detail["MountingPositionCode"]);
            var info = store.Items("UntrackedInspectionInfo").FirstOrDefault(i => DataStore.Same(i["VehicleId"], DataStore.Text(vehicleId))
                && DataStore.Same(i["MountingPositionCode"], position)) ?? new JsonObject { ["Id"] = Guid.NewGuid().ToString() };
            info["FleetId"] = fleetId?.DeepClone();
            info["VehicleId"] = vehicleId?.DeepClone();
            info["MountingPositionCode"] = position;
            foreach (var name in new[] { "FleetNewTireId", "FleetRetreadId", "IsRetread", "Life" })
                info[name] = detail[name]?.DeepClone();
            store.Upsert("UntrackedInspectionInfo", info, out _, "Id");
        }
    }
}
