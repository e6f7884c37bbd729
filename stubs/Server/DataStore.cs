// Stands in for the company web API (its database): an in-memory store of JSON records, one collection per
// entity name (the Domain model class name), seeded from one data file. Property names are those of the models.
// Properties whose name starts with "_" are server-only (e.g. "_Password") and are never sent to the app.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server
{
    public sealed class DataStore
    {
        private sealed class Row { public JsonObject Obj; public DateTime Stamp; }

        private readonly Dictionary<string, List<Row>> collections = new Dictionary<string, List<Row>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, byte[]> photos = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private static readonly DateTime SeedStamp = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private readonly object gate = new object();

        /// <summary>Free-form values from the seed's "Settings" object (VersionNumber, ForceUpdateInfo, URLs).</summary>
        public JsonObject Settings { get; private set; } = new JsonObject();

        /// <summary>Loads a seed file: { "Settings": {...}, "&lt;Collection&gt;": [ {...}, ... ], ... }.</summary>
        public static DataStore Load(string seedFile)
        {
            var store = new DataStore();
            var root = JsonNode.Parse(File.ReadAllText(seedFile), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }).AsObject();
            foreach (var pair in root)
            {
                if (pair.Key == "Settings") { store.Settings = (JsonObject)pair.Value.DeepClone(); continue; }
                var rows = store.Rows(pair.Key);
                foreach (var item in pair.Value.AsArray())
                    rows.Add(new Row { Obj = (JsonObject)item.DeepClone(), Stamp = SeedStamp });
            }
            return store;
        }

        public string Setting(string name) => Text(Settings[name]);

        private List<Row> Rows(string name)
        {
            if (!collections.TryGetValue(name, out var rows)) collections[name] = rows = new List<Row>();
            return rows;
        }

        /// <summary>Copies of the records of a collection; with <paramref name="since"/>, only those written after it.</summary>
        public List<JsonObject> Items(string collection, DateTime? since = null)
        {
            lock (gate)
                return Rows(collection).Where(r => since == null || r.Stamp > since.Value).Select(r => (JsonObject)r.Obj.DeepClone()).ToList();
        }

        public JsonObject Find(string collection, string property, string value)
            => value == null ? null : Items(collection).FirstOrDefault(o => Same(o[property], value));

        /// <summary>
        /// Inserts or updates a record and returns the stored copy. The key is <paramref name="keyProperty"/>, else
        /// "Id", else "IdTemp". A numeric Id of 0 or below (a record made on the device) gets the next free Id and
        /// <paramref name="localId"/> keeps the device's value; an empty string key gets a new Guid. An existing record
        /// is merged: the incoming properties overwrite, the others (server-only ones too) stay.
        /// </summary>
        public JsonObject Upsert(string collection, JsonObject item, out int localId, string keyProperty = null)
        {
            item = (JsonObject)item.DeepClone();
            localId = 0;
            lock (gate)
            {
                var rows = Rows(collection);
                var key = keyProperty ?? (item.ContainsKey("Id") ? "Id" : item.ContainsKey("IdTemp") ? "IdTemp" : null);
                Row existing = null;
                if (key != null)
                {
                    var value = item[key];
                    if (value is JsonValue v && v.GetValueKind() == JsonValueKind.Number)
                    {
                        localId = (int)Num(v);
                        if (localId <= 0)
                        {
                            item[key] = rows.Select(r => (int)Num(r.Obj[key])).DefaultIfEmpty(0).Max() + 1;
                        }
                    }
                    else if (string.IsNullOrEmpty(Text(value)) || Text(value) == Guid.Empty.ToString())
                    {
                        item[key] = Guid.NewGuid().ToString();
                    }
                    existing = rows.FirstOrDefault(r => Same(r.Obj[key], Text(item[key])));
                }
                if (existing == null)
                {
                    rows.Add(existing = new Row { Obj = item });
                }
                else
                {
                    foreach (var pair in item.ToList())
                        existing.Obj[pair.Key] = pair.Value?.DeepClone();
                }
                existing.Stamp = DateTime.UtcNow;
                return (JsonObject)existing.Obj.DeepClone();
            }
        }

        public JsonObject Upsert(string collection, JsonObject item) => Upsert(collection, item, out _);

        /// <summary>Removes the records matching <paramref name="match"/> and returns how many went.</summary>
        public int Remove(string collection, Func<JsonObject, bool> match)
        {
            lock (gate) return Rows(collection).RemoveAll(r => match(r.Obj));
        }

        public void PutPhoto(string key, byte[] bytes) { lock (gate) photos[key] = bytes; }

        public byte[] GetPhoto(params string[] keys)
        {
            lock (gate)
                foreach (var key in keys)
                    if (key != null && photos.TryGetValue(key, out var bytes)) return bytes;
            return null;
        }

        public IReadOnlyCollection<string> PhotoKeys { get { lock (gate) return photos.Keys.ToList(); } }

        public string IssueToken(string userName)
        {
            var token = Guid.NewGuid().ToString("N");
            lock (gate) tokens[token] = userName;
            return token;
        }

        public string UserNameForToken(string token)
        {
            lock (gate) return token != null && tokens.TryGetValue(token, out var name) ? name : null;
        }

        // ---- JSON helpers ----

        public static string Text(JsonNode node)
        {
            if (node == null) return null;
            if (node is JsonValue v && v.GetValueKind() == JsonValueKind.String) return v.GetValue<string>();
            return node.ToJsonString();
        }

        public static decimal Num(JsonNode node)
        {
            var text = Text(node);
            return decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out var d) ? d : 0;
        }

        public static bool Same(JsonNode node, string value)
            => node != null && value != null && string.Equals(Text(node), value, StringComparison.OrdinalIgnoreCase);

        /// <summary>Drops the server-only ("_") properties before a record goes out.</summary>
        public static JsonNode Public(JsonNode node)
        {
            if (node is JsonObject o)
            {
                foreach (var key in o.Select(p => p.Key).Where(k => k.StartsWith("_")).ToList()) o.Remove(key);
                foreach (var pair in o) Public(pair.Value);
            }
            if (node is JsonArray a)
                foreach (var item in a) Public(item);
            return node;
        }
    }
}
