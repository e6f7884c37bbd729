// Stands in for the company web API: the endpoints that need more than a plain read or upsert (login and
// account, composed fleet/vehicle replies, inspection and vehicle uploads, the up-sync and photo sync).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Server
{
    internal static partial class Api
    {
        private static readonly Dictionary<string, Func<Call, Task<IResult>>> handlers = new Dictionary<string, Func<Call, Task<IResult>>>(StringComparer.OrdinalIgnoreCase)
        {
            ["Account/LoginUser"] = Login,
            ["Account/ChangePassword"] = ChangePassword,
            ["Account/UpdateUser"] = UpdateUser,
            ["Account/CheckUserMaigrated"] = c => Done(Json(JsonValue.Create(DataStore.Same(c.Store.Find("User", "UserName", c.Q("username"))?["_Migrated"], "true")))),
            ["Account/GetUserFullName"] = c => Done(Text(FullName(c.Store.Find("User", "UserName", c.Q("userName"))))),
            ["Fleet/GetAbridgedFleets"] = AbridgedFleets,
            ["Fleet/GetFleetProfileCompletionPercentage"] = c => Done(Json(JsonValue.Create((int)DataStore.Num(c.Store.Find("Fleet", "Id", c.Q("fleetId"))?["CompletionPercentage"])))),
            ["Fleet/GetIncompleteFleetListPercentage"] = IncompleteFleetPercentage,
            ["Fleet/GetFleetVehicleType"] = FleetVehicleTypeOfVehicle,
            ["Fleet/AddFleetVehicleDefault"] = AddFleetVehicleDefault,
            ["Fleet/GetNearbyDepots"] = NearbyDepots,
            ["IndividualVehicle/SaveVehicle"] = async c => { var saved = Sync.SaveVehicleUpload(c.Store, (JsonObject)await c.Body(), null, out var local); return Json(Result(saved["Vehicle"]["Id"], local)); },
            ["IndividualVehicle/IsDeletableIndividualVehicle"] = IsDeletableVehicle,
            ["TrackedTire/SaveTrackerInspection"] = SaveTrackerInspection,
            ["TrackedTire/GetOdometerbyIndividualVehicleId"] = c => Done(Json(c.Store.Items("OdometerReading").Where(o => DataStore.Same(o["IndividualVehicleId"], c.Q("IndividualVehicleId"))).LastOrDefault())),
            ["UntrackedInspection/UploadInspection"] = async c => Json(Sync.SaveInspectionUpload(c.Store, (JsonObject)await c.Body(), null, out _, out _)["Result"]),
            ["UntrackedInspection/GetInspectionDetailPhoto"] = InspectionDetailPhoto,
            ["ScrappedInspection/GetTireDetailsByRFID"] = c => Done(Json(c.Store.Items("TrackedTire").FirstOrDefault(t => t.Any(p => DataStore.Same(p.Value, c.Q("rfidHex")))))),
            ["Tirematics/GetTirematicVehicleList"] = TirematicVehicleList,
            ["UserFavourite/UploadUserFavourite"] = UploadUserFavourite,
            ["Sync/Initialize"] = SyncInitialize,
            ["Sync/Result"] = c => Done(Json(c.Store.Find("UpSyncLog", "Id", c.Q("requesId")))),
            ["Sync/UploadSyncJson"] = SyncUploadJson,
            ["PhotoSync/PhotoUploadSync"] = PhotoUploadSync,
        };

        private static Task<IResult> Done(IResult result) => Task.FromResult(result);

        private static string FormField(IFormCollection form, string name)
            => form != null && form.TryGetValue(name, out var value) && !string.IsNullOrEmpty(value) ? value.ToString() : null;

        private static string FullName(JsonObject user)
            => user == null ? null : (DataStore.Text(user["FirstName"]) + " " + DataStore.Text(user["LastName"])).Trim();

        // ---- Account ----

        /// <summary>Empty POST with userName/password headers: the User with a new DeviceToken, or null when refused.</summary>
        private static Task<IResult> Login(Call call)
        {
            var user = call.Store.Find("User", "UserName", call.Q("userName"));
            if (user == null || DataStore.Text(user["_Password"]) != call.Q("password")) return Done(Json(null));
            var token = call.Store.IssueToken(DataStore.Text(user["UserName"]));
            return Done(Json(call.Store.Upsert("User", new JsonObject { ["UserId"] = user["UserId"].DeepClone(), ["DeviceToken"] = token }, out _, "UserId")));
        }

        /// <summary>Headers userName and password (the new one), sent with the session token: sets the password.</summary>
        private static Task<IResult> ChangePassword(Call call)
        {
            var user = call.Store.Find("User", "UserName", call.Q("userName"));
            if (user == null || string.IsNullOrEmpty(call.Q("password"))) return Done(Json(null));
            var change = new JsonObject { ["UserId"] = user["UserId"].DeepClone(), ["_Password"] = call.Q("password"), ["_Migrated"] = false, ["IsPasswordRequiredToReset"] = false };
            return Done(Json(call.Store.Upsert("User", change, out _, "UserId")));
        }

        private static async Task<IResult> UpdateUser(Call call)
        {
            var user = (JsonObject)await call.Body();
            foreach (var key in user.Select(p => p.Key).Where(k => k.StartsWith("_")).ToList()) user.Remove(key);
            if (call.Store.Find("User", "UserId", DataStore.Text(user["UserId"])) == null) return Json(new JsonObject { ["Id"] = 0, ["HasError"] = true, ["ErrorCode"] = 404 });
            call.Store.Upsert("User", user, out _, "UserId");
            return Json(Result(null));
        }

        // ---- Fleet ----

        private static IEnumerable<JsonObject> CompanyFleets(Call call)
            => call.Store.Items("Fleet").Where(f => DataStore.Same(f["CompanyId"], call.UserValue("CompanyId")));

        private static Task<IResult> AbridgedFleets(Call call)
        {
            var fields = new[] { "Id", "Name", "AliasName", "AccountManager", "IsContractedFleet", "CompanyId", "SAPAccount" };
            var list = CompanyFleets(call).Select(f => (JsonNode)new JsonObject(fields.Select(n => KeyValuePair.Create(n, f[n]?.DeepClone()))));
            return Done(Json(new JsonArray(list.ToArray())));
        }

        private static Task<IResult> IncompleteFleetPercentage(Call call)
        {
            var fleets = CompanyFleets(call).ToList();
            var incomplete = fleets.Count(f => DataStore.Num(f["CompletionPercentage"]) < 100);
            return Done(Json(JsonValue.Create(fleets.Count == 0 ? 0 : incomplete * 100 / fleets.Count)));
        }

        private static Task<IResult> FleetVehicleTypeOfVehicle(Call call)
        {
            var vehicle = call.Store.Items("Vehicle").FirstOrDefault(v => DataStore.Same(v["Number"], call.Q("vehicleNumber"))
                && Resolve(call.Store, "Vehicle", v, "FleetId") == call.Q("fleetId"));
            return Done(Json(call.Store.Find("FleetVehicleType", "Id", DataStore.Text(vehicle?["FleetVehicleTypeId"]))));
        }

        /// <summary>
        /// Body (FleetVehicleDefault, fleetId) as {Item1, Item2}; reply (SaveStatus, FleetVehicleDefault). The policy's
        /// axles (FleetVehicleDefaultStandards) are stored as FleetVehicleDefaultStandard records of the saved policy.
        /// </summary>
        private static async Task<IResult> AddFleetVehicleDefault(Call call)
        {
            var policy = (JsonObject)(await call.Body())["Item1"];
            var axles = policy["FleetVehicleDefaultStandards"] as JsonArray ?? new JsonArray();
            policy.Remove("FleetVehicleDefaultStandards");
            policy.Remove("VehicleDefaultStandards");
            var saved = call.Store.Upsert("FleetVehicleDefault", policy);
            var stored = new JsonArray();
            foreach (var axle in axles.OfType<JsonObject>())
            {
                axle["FleetVehicleDefaultId"] = saved["Id"].DeepClone();
                stored.Add(call.Store.Upsert("FleetVehicleDefaultStandard", axle));
            }
            saved["FleetVehicleDefaultStandards"] = stored;
            return Json(new JsonObject { ["Item1"] = "Success", ["Item2"] = saved });
        }

        private static Task<IResult> NearbyDepots(Call call)
        {
            double.TryParse(call.Q("latitude"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var lat);
            double.TryParse(call.Q("longitude"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var lon);
            double.TryParse(call.Q("searchRadiusInMiles"), out var radius);
            var result = new JsonArray();
            foreach (var depot in call.Store.Items("Depot").Where(d => d["Latitude"] != null && d["Longitude"] != null))
            {
                double dLat = (double)DataStore.Num(depot["Latitude"]), dLon = (double)DataStore.Num(depot["Longitude"]);
                var rad = Math.PI / 180;
                var a = Math.Pow(Math.Sin((dLat - lat) * rad / 2), 2) + Math.Cos(lat * rad) * Math.Cos(dLat * rad) * Math.Pow(Math.Sin((dLon - lon) * rad / 2), 2);
                if (3958.8 * 2 * Math.Asin(Math.Sqrt(a)) > radius) continue;
                var fleet = call.Store.Find("Fleet", "Id", DataStore.Text(depot["FleetId"])) ?? new JsonObject();
                result.Add(new JsonObject
                {
                    ["Id"] = fleet["Id"]?.DeepClone(), ["Name"] = fleet["Name"]?.DeepClone(), ["FleetAliasName"] = fleet["AliasName"]?.DeepClone(),
                    ["IsContractedFleet"] = fleet["IsContractedFleet"]?.DeepClone(), ["CompanyId"] = fleet["CompanyId"]?.DeepClone(),
                    ["FleetSAPAccount"] = fleet["SAPAccount"]?.DeepClone(), ["FleetId"] = depot["FleetId"]?.DeepClone(), ["DepotId"] = depot["Id"]?.DeepClone(),
                    ["SAPAccount"] = depot["SAPAccount"]?.DeepClone(), ["DepotName"] = depot["Name"]?.DeepClone(), ["DepotAliasName"] = depot["AliasName"]?.DeepClone(),
                    ["AddressLine1"] = depot["AddressLine1"]?.DeepClone(), ["PlaceName"] = depot["PlaceName"]?.DeepClone(), ["RegionName"] = depot["RegionName"]?.DeepClone(),
                    ["PostalCode"] = depot["PostalCode"]?.DeepClone(), ["Latitude"] = depot["Latitude"]?.DeepClone(), ["Longitude"] = depot["Longitude"]?.DeepClone(),
                });
            }
            return Done(Json(result));
        }

        // ---- Vehicles, tyres, inspections ----

        private static Task<IResult> IsDeletableVehicle(Call call)
        {
            var id = call.Q("individualVehicleId");
            var used = call.Store.Items("UntrackedInspection").Any(i => DataStore.Same(i["IndividualVehicleId"], id))
                || call.Store.Items("TrackedTire").Any(t => DataStore.Same(t["IndividualVehicleId"], id));
            return Done(Json(JsonValue.Create(!used)));
        }

        /// <summary>TrackerInspectionModel: per DTO the tyre, its inspections and fitment histories; reply List&lt;TrackerInspectionResultModel&gt;.</summary>
        private static async Task<IResult> SaveTrackerInspection(Call call)
        {
            var model = (JsonObject)await call.Body();
            var replies = new JsonArray();
            foreach (var dto in (model["TrackedTireInspectionDTO"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                var tire = dto["TrackedTire"] is JsonObject t ? call.Store.Upsert("TrackedTire", t, out var localTire) : null;
                JsonArray SaveAll(string property, string collection)
                {
                    var results = new JsonArray();
                    foreach (var item in (dto[property] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    {
                        if (tire != null) item["TrackedTireId"] = tire["Id"].DeepClone();
                        var saved = call.Store.Upsert(collection, item, out var local);
                        results.Add(Result(saved["Id"], local));
                    }
                    return results;
                }
                var reply = Result(tire?["Id"]);
                reply["IsRollback"] = false;
                reply["TrackedTireInspectionResult"] = SaveAll("TrackedTireInspection", "TrackedTireInspection");
                reply["TrackedTireFitmentHistoryResult"] = SaveAll("TrackedTireFitmentHistory", "TrackedTireFitmentHistory");
                reply["TrackedTireInspectionPhotoResultModels"] = new JsonArray();
                reply["TrackedTireInspectionSuggestedServiceResultModels"] = new JsonArray();
                replies.Add(reply);
            }
            return Json(replies);
        }

        private static Task<IResult> InspectionDetailPhoto(Call call)
        {
            var detail = call.Store.Find("UntrackedInspectionDetail", "Id", call.Q("untrackedInspectionDetailId"));
            var bytes = detail == null ? null : call.Store.GetPhoto("UntrackedInspectionDetail:" + DataStore.Text(detail["UniqueId"]), "photo:" + DataStore.Text(detail["SurrogateId"]));
            return Done(bytes == null ? Results.NotFound() : Results.Bytes(bytes, "image/jpeg"));
        }

        private static async Task<IResult> TirematicVehicleList(Call call)
        {
            var search = await call.Body() as JsonObject ?? new JsonObject();
            var vehicles = call.Store.Items("Vehicle").Where(v => DataStore.Same(v["IsTirematicsEquipped"], "true")
                && new[] { "FleetId", "DepotId" }.All(p => search[p] == null || DataStore.Num(search[p]) == 0 || DataStore.Same(search[p], Resolve(call.Store, "Vehicle", v, p))));
            return Json(new JsonArray(vehicles.ToArray<JsonNode>()));
        }

        private static async Task<IResult> UploadUserFavourite(Call call)
        {
            var favourite = (JsonObject)await call.Body();
            if (string.IsNullOrEmpty(DataStore.Text(favourite["UserId"])) || DataStore.Same(favourite["UserId"], Guid.Empty.ToString()))
                favourite["UserId"] = call.UserValue("UserId");
            var saved = call.Store.Upsert("UserFavourite", favourite, out var local);
            return Json(Result(saved["Id"], local));
        }

        // ---- Sync ----

        /// <summary>
        /// Multipart: field UpSyncLog (JSON; also sent as a header) and the UpSyncModel file. The model is applied at
        /// once; the log is kept as Processed with the UpSyncResponseModel JSON in Response, for Sync/Result to hand
        /// back. The reply is the log with Status Accept (Failed when the file cannot be read).
        /// </summary>
        private static async Task<IResult> SyncInitialize(Call call)
        {
            var form = await call.Form();
            var log = JsonNode.Parse(FormField(form, "UpSyncLog") ?? call.Q("UpSyncLog") ?? "{}").AsObject();
            string status = "Accept", response;
            try
            {
                var file = form?.Files.FirstOrDefault();
                using var reader = new System.IO.StreamReader(file.OpenReadStream());
                response = Sync.Process(call.Store, JsonNode.Parse(await reader.ReadToEndAsync()).AsObject()).ToJsonString();
                log["Status"] = "Processed";
            }
            catch (Exception e)
            {
                status = "Failed";
                response = e.Message;
                log["Status"] = status;
            }
            log["Response"] = response;
            var saved = call.Store.Upsert("UpSyncLog", log, out _, "Id");
            saved["Status"] = status;
            saved.Remove("Response");
            return Json(saved);
        }

        private static async Task<IResult> SyncUploadJson(Call call)
        {
            var file = (await call.Form())?.Files.FirstOrDefault();
            if (file == null) return Results.BadRequest();
            using var reader = new System.IO.StreamReader(file.OpenReadStream());
            return Text(Sync.Process(call.Store, JsonNode.Parse(await reader.ReadToEndAsync()).AsObject()).ToJsonString());
        }

        /// <summary>Multipart: field PhotoUploadLog (JSON; also a header) and the photo. Reply: the log, Status Processing.</summary>
        private static async Task<IResult> PhotoUploadSync(Call call)
        {
            var form = await call.Form();
            var log = JsonNode.Parse(FormField(form, "PhotoUploadLog") ?? call.Q("PhotoUploadLog") ?? "{}").AsObject();
            var file = form?.Files.FirstOrDefault();
            if (file == null) return Results.BadRequest();
            using var buffer = new System.IO.MemoryStream();
            await file.CopyToAsync(buffer);
            call.Store.PutPhoto("PhotoUploadLog:" + DataStore.Text(log["Id"]), buffer.ToArray());
            call.Store.PutPhoto("photo:" + DataStore.Text(log["TransactionSurrogateId"]), buffer.ToArray());
            call.Store.PutPhoto("file:" + file.FileName.Trim('"'), buffer.ToArray());
            log["Status"] = "Processing";
            return Json(call.Store.Upsert("PhotoUploadLog", log, out _, "Id"));
        }
    }
}
