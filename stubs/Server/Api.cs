// Stands in for the company web API: answers every /api/<Controller>/<Action> call from the DataStore, by the
// table in Routes.cs or a handler in Handlers.cs. Wire rules as the app expects them: JSON replies carry
// Content-Type application/json, string endpoints answer plain text, POSTs answer 200, empty path segments
// are ignored (the app posts to "Sync//Initialize"), and every call but Account/LoginUser needs the token that
// login handed out, as "Authorization: Bearer <token>" (401 otherwise).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Server
{
    internal sealed class Route
    {
        public string Kind, Collection;
        public string[] Filters;
    }

    /// <summary>One request: its store, user, parameters and body.</summary>
    internal sealed class Call
    {
        public HttpContext Http;
        public DataStore Store;
        public JsonObject User;
        public string Controller, Action;
        private IFormCollection form;

        /// <summary>A query value, else a header value (unescaped), else a form field.</summary>
        public string Q(string name)
        {
            var request = Http.Request;
            if (request.Query.TryGetValue(name, out var q) && !string.IsNullOrEmpty(q)) return q.ToString();
            if (request.Headers.TryGetValue(name, out var h) && !string.IsNullOrEmpty(h)) return Uri.UnescapeDataString(h.ToString());
            if (form != null && form.TryGetValue(name, out var f)) return f.ToString();
            return null;
        }

        public async Task<IFormCollection> Form()
        {
            if (form == null && Http.Request.HasFormContentType) form = await Http.Request.ReadFormAsync();
            return form;
        }

        public async Task<JsonNode> Body()
        {
            using var reader = new StreamReader(Http.Request.Body);
            var text = await reader.ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
        }

        /// <summary>lastDownload from the query or the LastDownload header; null (everything) when absent or unreadable.</summary>
        public DateTime? Since
        {
            get
            {
                var text = Q("lastDownload");
                return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var d) ? d : null;
            }
        }

        public string UserValue(string property) => DataStore.Text(User?[property]);
    }

    internal static partial class Api
    {
        private static readonly Dictionary<string, Route> routes = BuildRoutes();

        private static Dictionary<string, Route> BuildRoutes()
        {
            var result = new Dictionary<string, Route>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in Routes.Table)
            {
                var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                foreach (var action in parts[1].Split(','))
                    result[parts[0] + "/" + action] = new Route { Kind = parts[2], Collection = parts[3], Filters = parts.Skip(4).ToArray() };
            }
            return result;
        }

        public static async Task Handle(HttpContext http, DataStore store)
        {
            var segments = (http.Request.Path.Value ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length != 3 || !segments[0].Equals("api", StringComparison.OrdinalIgnoreCase))
            {
                http.Response.StatusCode = 404;
                return;
            }
            var call = new Call { Http = http, Store = store, Controller = segments[1], Action = segments[2] };
            var key = call.Controller + "/" + call.Action;

            if (!key.Equals("Account/LoginUser", StringComparison.OrdinalIgnoreCase))
            {
                var auth = http.Request.Headers.Authorization.ToString();
                var token = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth.Substring(7).Trim() : null;
                call.User = store.Find("User", "UserName", store.UserNameForToken(token));
                if (call.User == null)
                {
                    http.Response.StatusCode = 401;
                    return;
                }
            }

            IResult result;
            if (handlers.TryGetValue(key, out var handler)) result = await handler(call);
            else if (routes.TryGetValue(key, out var route)) result = await Generic(call, route);
            else result = Results.NotFound();
            await result.ExecuteAsync(http);
        }

        // ---- replies ----

        public static IResult Json(JsonNode node) => Results.Text(DataStore.Public(node)?.ToJsonString() ?? "null", "application/json");

        public static IResult Text(string text) => Results.Text(text ?? "", "text/plain");

        /// <summary>A Result (and the fields of its subclasses that the app reads: OriginalId, DetailResults).</summary>
        public static JsonObject Result(JsonNode id, int localId = 0, JsonArray details = null)
            => new JsonObject { ["Id"] = id?.DeepClone() ?? 0, ["HasError"] = false, ["ErrorCode"] = 0, ["OriginalId"] = localId, ["DetailResults"] = details ?? new JsonArray() };

        // ---- generic routes ----

        private static async Task<IResult> Generic(Call call, Route route)
        {
            var store = call.Store;
            switch (route.Kind)
            {
                case "L": return Json(new JsonArray(Select(call, route).ToArray<JsonNode>()));
                case "I": return Json(Select(call, route).FirstOrDefault());
                case "S": return Text(store.Setting(route.Collection));
                case "B":
                    var bytes = store.GetPhoto(route.Collection + ":" + call.Q(route.Filters[0]), "file:" + call.Q(route.Filters[0]));
                    return bytes == null ? Results.NotFound() : Results.Bytes(bytes, "image/jpeg");
                case "M":
                    await call.Form();
                    return await SavePhoto(call, route.Collection + ":" + call.Q(route.Filters[0]));
                case "D":
                    var doomed = Select(call, route).Select(o => DataStore.Text(o["Id"])).ToList();
                    store.Remove(route.Collection, o => doomed.Contains(DataStore.Text(o["Id"])));
                    return Json(Result(doomed.Count > 0 ? JsonValue.Create(int.Parse(doomed[0])) : null));
            }

            var body = await call.Body();
            var items = body is JsonArray array ? array.OfType<JsonObject>().ToList() : body is JsonObject one ? new List<JsonObject> { one } : new List<JsonObject>();
            var results = new JsonArray();
            JsonObject last = null;
            foreach (var item in items)
            {
                last = store.Upsert(route.Collection, item, out var localId);
                results.Add(Result(last["Id"] ?? last["IdTemp"], localId));
            }
            switch (route.Kind)
            {
                case "PL": return Json(results);
                case "E": return Json(last);
                case "T": return Json(new JsonObject { ["Item1"] = "Success", ["Item2"] = last });
                case "K": return Json(JsonValue.Create(true));
                default: return Json(results.Count > 0 ? results[results.Count - 1].DeepClone() : Result(null));
            }
        }

        /// <summary>Reads the file part of a multipart photo upload and keeps it under the key and its file name.</summary>
        public static async Task<IResult> SavePhoto(Call call, string key)
        {
            var form = await call.Form();
            var file = form?.Files.FirstOrDefault();
            if (file != null)
            {
                using var buffer = new MemoryStream();
                await file.CopyToAsync(buffer);
                call.Store.PutPhoto(key, buffer.ToArray());
                call.Store.PutPhoto("file:" + file.FileName.Trim('"'), buffer.ToArray());
            }
            return Json(JsonValue.Create(true));
        }

        /// <summary>The records of a route's collection that pass all its filters and the lastDownload date.</summary>
        public static IEnumerable<JsonObject> Select(Call call, Route route)
        {
            var tests = route.Filters.Select(f => Filter(call, route.Collection, f)).Where(t => t != null).ToList();
            return call.Store.Items(route.Collection, call.Since).Where(o => tests.All(t => t(o)));
        }

        private static Func<JsonObject, bool> Filter(Call call, string collection, string spec)
        {
            var store = call.Store;
            var eq = spec.IndexOf('=');
            var name = eq < 0 ? spec : spec.Substring(0, eq);
            var param = eq < 0 ? null : spec.Substring(eq + 1);
            switch (name)
            {
                case "fleet":
                case "depot":
                    var wanted = call.Q(param);
                    if (string.IsNullOrEmpty(wanted)) return null;
                    var prop = name == "fleet" ? "FleetId" : "DepotId";
                    return o => string.Equals(Resolve(store, collection, o, prop), wanted, StringComparison.OrdinalIgnoreCase);
                case "fav":
                    var fleets = FavouriteFleets(call);
                    return o => fleets.Contains(Resolve(store, collection, o, "FleetId"));
                case "tifleet":
                    var testId = call.Q(param);
                    var tiFleets = store.Items("TestInstructionFitment").Where(f => DataStore.Same(f["TestInstructionId"], testId))
                        .Select(f => DataStore.Text(f["FleetId"])).ToHashSet();
                    return o => tiFleets.Contains(Resolve(store, collection, o, "FleetId"));
                case "company":
                    var company = param == null ? call.UserValue("CompanyId") : call.Q(param);
                    if (string.IsNullOrEmpty(company)) return null;
                    return o => Resolve(store, collection, o, "CompanyId") is string c ? c == company : true;
            }
            var colon = spec.IndexOf(':');
            string value;
            if (colon > 0 && eq < 0) { name = spec.Substring(0, colon); value = spec.Substring(colon + 1); }
            else value = param.StartsWith("@") ? call.UserValue(param.Substring(1)) : call.Q(param);
            if (string.IsNullOrEmpty(value)) return null;
            var props = name.Split('|');
            return o => !props.Any(o.ContainsKey) || props.Any(p => DataStore.Same(o[p], value));
        }

        // Links from a record to its parent, used to find the fleet, depot or company a record belongs to.
        private static readonly (string Property, string Collection)[] Links =
        {
            ("DepotId", "Depot"), ("FleetDepotId", "Depot"), ("FleetLocationId", "Depot"), ("FleetId", "Fleet"),
            ("IndividualVehicleId", "Vehicle"), ("VehicleId", "Vehicle"), ("UntrackedInspectionId", "UntrackedInspection"),
            ("UntrackedInspectionDetailId", "UntrackedInspectionDetail"), ("FleetVehicleDefaultId", "FleetVehicleDefault"),
            ("FleetVehicleLayoutId", "FleetVehicleLayout"), ("FleetVehicleTypeId", "FleetVehicleType"), ("TrackedTireId", "TrackedTire"),
            ("TrackedTireInspectionId", "TrackedTireInspection"), ("FleetVehicleSizeGroupId", "FleetVehicleSizeGroup"),
        };

        /// <summary>The value of <paramref name="property"/> (FleetId, DepotId, CompanyId) for a record, on it or up its parents.</summary>
        public static string Resolve(DataStore store, string collection, JsonObject o, string property, int depth = 0)
        {
            if (o == null || depth > 6) return null;
            if ((property == "FleetId" && collection == "Fleet") || (property == "DepotId" && collection == "Depot")) return DataStore.Text(o["Id"]);
            if (o[property] != null) return DataStore.Text(o[property]);
            foreach (var link in Links)
            {
                if (o[link.Property] == null || link.Collection == collection) continue;
                var parent = store.Find(link.Collection, "Id", DataStore.Text(o[link.Property]));
                var found = Resolve(store, link.Collection, parent, property, depth + 1);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// The user's fleets: those the user manages (Fleet.AccountManager) and those of the user's favourites. A
        /// favourite's Component is looked up in CodeNamespaceValue (by Value) to tell a depot from a fleet; when
        /// it is not found there, Value is taken as a fleet id if such a fleet exists, else as a depot id.
        /// </summary>
        public static HashSet<string> FavouriteFleets(Call call)
        {
            var store = call.Store;
            var userName = call.UserValue("UserName");
            var result = store.Items("Fleet").Where(f => DataStore.Same(f["AccountManager"], userName)).Select(f => DataStore.Text(f["Id"])).ToHashSet();
            foreach (var fav in store.Items("UserFavourite").Where(f => DataStore.Same(f["UserId"], call.UserValue("UserId")) && !DataStore.Same(f["IsDeleted"], "true")))
            {
                var value = DataStore.Text(fav["Value"]);
                var code = store.Items("CodeNamespaceValue").FirstOrDefault(c => DataStore.Same(c["Value"], DataStore.Text(fav["Component"])));
                var label = code == null ? null : DataStore.Text(code["ResourceKey"]) + " " + DataStore.Text(code["Description"]);
                var isDepot = label != null ? label.Contains("Depot", StringComparison.OrdinalIgnoreCase) : store.Find("Fleet", "Id", value) == null;
                var fleet = isDepot ? DataStore.Text(store.Find("Depot", "Id", value)?["FleetId"]) : value;
                if (fleet != null) result.Add(fleet);
            }
            return result;
        }
    }
}
