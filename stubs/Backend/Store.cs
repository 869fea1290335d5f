// Stands in for the data kept by the app's servers (field-service-api and app-backend): the
// records they serve, held in memory as JSON objects, loaded at start from seed.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace SOLVATIA.Backend
{
    /// <summary>
    /// A file stored by /.storage/upload.
    /// </summary>
    public class StoredFile
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ContentType { get; set; }
        public byte[] Bytes { get; set; }
        public bool IsPrivate { get; set; }
    }

    /// <summary>
    /// Collections of records by name (e.g. "Contact", "PeriodicTask"), each record a JSON object
    /// whose property names are read case-insensitively. Lock <see cref="SyncRoot"/> while changing
    /// or enumerating a collection.
    /// </summary>
    public class Store
    {
        public static readonly JsonNodeOptions NodeOptions = new JsonNodeOptions { PropertyNameCaseInsensitive = true };

        /// <summary>
        /// Writes JSON without escaping HTML characters or "+", so bodies read as they are.
        /// </summary>
        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public object SyncRoot { get; } = new object();

        public Dictionary<string, List<JsonObject>> Collections { get; } = new Dictionary<string, List<JsonObject>>(StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, StoredFile> Files { get; } = new Dictionary<string, StoredFile>();

        /// <summary>
        /// The collection by name; an unknown name gives a new empty collection.
        /// </summary>
        public List<JsonObject> this[string name]
        {
            get
            {
                lock (SyncRoot)
                {
                    if (!Collections.TryGetValue(name, out var list))
                    {
                        list = new List<JsonObject>();
                        Collections[name] = list;
                    }
                    return list;
                }
            }
        }

        public JsonObject Find(string collection, string id)
        {
            lock (SyncRoot)
            {
                return this[collection].FirstOrDefault(x => string.Equals(Str(x, "Id"), id, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Adds the record, giving it an Id and a CreatedAt when it has none.
        /// </summary>
        public JsonObject Add(string collection, JsonObject record)
        {
            lock (SyncRoot)
            {
                if (string.IsNullOrEmpty(Str(record, "Id")))
                    record["Id"] = Guid.NewGuid().ToString();
                if (record["CreatedAt"] == null)
                    record["CreatedAt"] = FormatDate(DateTime.UtcNow);
                this[collection].Add(record);
                return record;
            }
        }

        public static JsonObject NewRecord() => new JsonObject(NodeOptions);

        /// <summary>
        /// A property's value as text (strings as they are, other values as JSON), or null.
        /// </summary>
        public static string Str(JsonObject record, string name)
        {
            var node = record?[name];
            if (node == null)
                return null;
            if (node is JsonValue value && value.TryGetValue(out string s))
                return s;
            return node.ToJsonString(Store.JsonOptions);
        }

        public static double? Num(JsonObject record, string name)
        {
            var node = record?[name];
            if (node is JsonValue value)
            {
                if (value.TryGetValue(out double d))
                    return d;
                if (value.TryGetValue(out string s) && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return d;
            }
            return null;
        }

        public static DateTime? Date(JsonObject record, string name) => ParseDate(Str(record, name));

        public static DateTime? ParseDate(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            // A "+" of an offset sent unescaped in a query string arrives as a space.
            text = text.Replace(' ', '+');
            if (DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var d))
                return d.UtcDateTime;
            return null;
        }

        public static string FormatDate(DateTime utc) => utc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);

        /// <summary>
        /// Sets the delta's top-level properties on the record, under the record's own spelling
        /// when it already has the property. The Id is kept.
        /// </summary>
        public void Merge(JsonObject record, JsonObject delta)
        {
            lock (SyncRoot)
            {
                foreach (var pair in delta.ToList())
                {
                    if (string.Equals(pair.Key, "Id", StringComparison.OrdinalIgnoreCase))
                        continue;
                    var key = record.Select(p => p.Key).FirstOrDefault(k => string.Equals(k, pair.Key, StringComparison.OrdinalIgnoreCase)) ?? pair.Key;
                    record[key] = pair.Value?.DeepClone();
                }
            }
        }

        /// <summary>
        /// Loads the seed: an object whose properties are collections (arrays of objects). String
        /// values like "@now-2d", "@now+45m" or "@today+9h" become UTC dates relative to the load
        /// time, so the seeded data stays current whenever the server runs.
        /// </summary>
        public static Store Load(string path)
        {
            var store = new Store();
            var root = JsonNode.Parse(File.ReadAllText(path), NodeOptions, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }).AsObject();
            var now = DateTime.UtcNow;
            foreach (var pair in root)
            {
                var list = new List<JsonObject>();
                foreach (var item in pair.Value.AsArray())
                {
                    var record = item.AsObject();
                    ResolveDates(record, now);
                    list.Add(record);
                }
                store.Collections[pair.Key] = list;
            }
            // Detach the records from the parsed root so they can be moved and cloned freely.
            foreach (var name in store.Collections.Keys.ToList())
                store.Collections[name] = store.Collections[name].Select(x => (JsonObject)x.DeepClone()).ToList();
            return store;
        }

        static readonly Regex RelativeDate = new Regex(@"^@(now|today)((?:[+-]\d+[dhms])*)$");
        static readonly Regex Offset = new Regex(@"([+-]\d+)([dhms])");

        static void ResolveDates(JsonNode node, DateTime now)
        {
            if (node is JsonObject obj)
            {
                foreach (var key in obj.Select(p => p.Key).ToList())
                {
                    var child = obj[key];
                    if (child is JsonValue v && v.TryGetValue(out string s) && TryRelative(s, now, out var date))
                        obj[key] = FormatDate(date);
                    else
                        ResolveDates(child, now);
                }
            }
            else if (node is JsonArray array)
            {
                for (int i = 0; i < array.Count; i++)
                {
                    if (array[i] is JsonValue v && v.TryGetValue(out string s) && TryRelative(s, now, out var date))
                        array[i] = FormatDate(date);
                    else
                        ResolveDates(array[i], now);
                }
            }
        }

        static bool TryRelative(string text, DateTime now, out DateTime date)
        {
            date = default;
            var m = RelativeDate.Match(text);
            if (!m.Success)
                return false;
            date = m.Groups[1].Value == "today" ? now.Date : now;
            foreach (Match o in Offset.Matches(m.Groups[2].Value))
            {
                var n = int.Parse(o.Groups[1].Value, CultureInfo.InvariantCulture);
                date = o.Groups[2].Value switch
                {
                    "d" => date.AddDays(n),
                    "h" => date.AddHours(n),
                    "m" => date.AddMinutes(n),
                    _ => date.AddSeconds(n),
                };
            }
            return true;
        }
    }
}
