// Stand-in for the game's backend storage service: collections of JSON documents kept in memory,
// found by the criteria that the client builds, and map/reduce of the caller's JavaScript (Jint).
using System;
using System.Collections.Generic;
using System.Linq;
using Jint;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend {
    public static class StorageService {
        static readonly Dictionary<string, string> apiSecrets = new Dictionary<string, string> {
            ["YOUR_API_KEY"] = "YOUR_API_SECRET",
            ["YOUR_STORAGE_APP_ID"] = "YOUR_STORAGE_API_KEY"
        };
        static readonly HashSet<string> tokens = new HashSet<string>();
        // Holds at first the new player's default state, where the game's ServerManager looks for it.
        static readonly Dictionary<(string, string), List<JObject>> collections = new Dictionary<(string, string), List<JObject>> {
            [("SuperCricket01", "DefaultGameStateIOS")] = new List<JObject> { BackendServer.ReadResource("DefaultGameState") }
        };

        public static JObject Handle(JObject request) {
            var action = (int)request["action"];
            if (action == 1) {
                if (!apiSecrets.TryGetValue((string)request["api_key"] ?? "", out var secret) || secret != (string)request["api_secret"]) {
                    throw new Fail("AUTH001", "Wrong API key or secret.");
                }
                var token = Guid.NewGuid().ToString("N");
                tokens.Add(token);
                return new JObject { ["token"] = token };
            }
            if (!tokens.Contains((string)request["token"] ?? "")) {
                throw new Fail("AUTH002", "The token has lapsed; authorize again.");
            }
            var db = (string)request["db_name"];
            if (action == 4) {
                return new JObject { ["collections"] = new JArray(collections.Keys.Where(k => k.Item1 == db).Select(k => k.Item2)) };
            }
            var key = (db, (string)request["collection_name"]);
            if (!collections.TryGetValue(key, out var docs)) {
                docs = new List<JObject>();
                if (action == 2 || action == 3 || action == 14) {
                    collections[key] = docs;
                }
            }
            switch (action) {
                case 2:
                    return new JObject { ["document_id"] = Insert(docs, (JObject)Parse(request, "document")) };
                case 3:
                    return new JObject { ["document_ids"] = new JArray(Parse(request, "documents").Select(d => Insert(docs, (JObject)d)).ToList()) };
                case 5:
                    return new JObject { ["document"] = ById(docs, request) };
                case 6:
                    return Found(docs, null);
                case 7:
                    return Found(Page(docs, request), null);
                case 8:
                    return Found(docs.Where(d => KeyValue(d, request)), null);
                case 9:
                    return Found(Query(docs, request), request);
                case 10:
                    return Found(Page(Query(docs, request), request), request);
                case 11:
                    Merge(ById(docs, request), request);
                    return new JObject();
                case 12:
                case 13:
                    foreach (var doc in action == 12 ? docs.Where(d => KeyValue(d, request)) : Query(docs, request)) {
                        Merge(doc, request);
                    }
                    return new JObject();
                case 14: {
                    var doc = (JObject)Parse(request, "document");
                    var index = docs.FindIndex(d => doc["_id"] != null && JToken.DeepEquals(d["_id"], doc["_id"]));
                    if (index < 0) {
                        return new JObject { ["document_id"] = Insert(docs, doc) };
                    }
                    docs[index] = doc;
                    return new JObject { ["document_id"] = doc["_id"] };
                }
                case 15:
                    docs.Remove(ById(docs, request));
                    return new JObject();
                case 16:
                    docs.Clear();
                    return new JObject();
                case 17:
                    docs.RemoveAll(d => KeyValue(d, request));
                    return new JObject();
                case 18:
                    return new JObject { ["documents_count"] = docs.Count };
                case 19:
                    return new JObject { ["documents_count"] = Query(docs, request).Count() };
                case 20:
                    return MapReduce(docs, (string)request["map_fn"], (string)request["reduce_fn"]);
                default:
                    throw new Fail("REQ001", "Unknown action.");
            }
        }

        // Fields that carry JSON as text.
        static JToken Parse(JObject request, string field) {
            return JToken.Parse((string)request[field]);
        }

        static string Insert(List<JObject> docs, JObject doc) {
            doc["_id"] ??= Guid.NewGuid().ToString("N");
            docs.Add(doc);
            return (string)doc["_id"];
        }

        static JObject ById(List<JObject> docs, JObject request) {
            var id = (string)request["document_id"];
            return docs.FirstOrDefault(d => (string)d["_id"] == id) ?? throw new Fail("DOC001", "No document has the id " + id + ".");
        }

        static void Merge(JObject doc, JObject request) {
            foreach (var field in (JObject)Parse(request, "document_or_fields")) {
                if (field.Key != "_id") {
                    doc[field.Key] = field.Value;
                }
            }
        }

        static IEnumerable<JObject> Page(IEnumerable<JObject> docs, JObject request) {
            return docs.Skip((int)request["offset"]).Take((int)request["limit"]);
        }

        static JObject Found(IEnumerable<JObject> docs, JObject request) {
            var projection = request?["projection"] == null ? null : Parse(request, "projection").Values<string>().ToList();
            return new JObject { ["documents"] = new JArray(docs.Select(d => projection == null ? d : Project(d, projection)).ToList()) };
        }

        // The document's _id and the named (dotted) paths only.
        static JObject Project(JObject doc, List<string> paths) {
            var result = new JObject { ["_id"] = doc["_id"] };
            foreach (var path in paths.Where(p => Get(doc, p) != null)) {
                var target = result;
                var names = path.Split('.');
                foreach (var name in names.Take(names.Length - 1)) {
                    target = (JObject)(target[name] ??= new JObject());
                }
                target[names.Last()] = Get(doc, path).DeepClone();
            }
            return result;
        }

        static JToken Get(JToken token, string path) {
            foreach (var name in path.Split('.')) {
                token = token is JObject o ? o[name] : token is JArray a && int.TryParse(name, out var i) && i < a.Count ? a[i] : null;
            }
            return token;
        }

        static string Text(JToken token) {
            return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        static bool KeyValue(JObject doc, JObject request) {
            var field = Get(doc, (string)request["key"]);
            return field != null && Text(field) == (string)request["value"];
        }

        static List<JObject> Query(IEnumerable<JObject> docs, JObject request) {
            var criteria = JObject.Parse((string)request["query"]);
            return docs.Where(d => Matches(d, criteria)).ToList();
        }

        static bool Matches(JToken doc, JObject criteria) {
            return criteria.Properties().All(p =>
                p.Name == "$and" ? p.Value.All(c => Matches(doc, (JObject)c)) :
                p.Name == "$or" ? p.Value.Any(c => Matches(doc, (JObject)c)) :
                p.Value is JObject ops && ops.Properties().All(o => o.Name.StartsWith("$")) ? ops.Properties().All(o => Test(Get(doc, p.Name), o.Name, o.Value)) :
                Equal(Get(doc, p.Name), p.Value));
        }

        // A field equals a value, or holds it when the field is an array.
        static bool Equal(JToken field, JToken value) {
            return field != null && (JToken.DeepEquals(field, value) || field is JArray a && a.Any(e => JToken.DeepEquals(e, value)));
        }

        static bool Test(JToken field, string op, JToken value) {
            switch (op) {
                case "$exists": return (field != null) == (bool)value;
                case "$ne": return !Equal(field, value);
                case "$in": return value.Any(v => Equal(field, v));
                case "$nin": return !value.Any(v => Equal(field, v));
                case "$elemMatch": return field is JArray a && a.Any(e => Matches(e, (JObject)value));
                case "$gt": return Compare(field, value) > 0;
                case "$gte": return Compare(field, value) >= 0;
                case "$lt": return Compare(field, value) < 0;
                case "$lte": return Compare(field, value) <= 0;
                default: throw new Fail("REQ001", "Unknown operator " + op + ".");
            }
        }

        // Numbers with numbers, text with text; anything else never compares (null).
        static int? Compare(JToken field, JToken value) {
            var numbers = new[] { JTokenType.Integer, JTokenType.Float };
            if (field != null && numbers.Contains(field.Type) && numbers.Contains(value.Type)) {
                return ((double)field).CompareTo((double)value);
            }
            if (field != null && field.Type == JTokenType.String && value.Type == JTokenType.String) {
                return string.CompareOrdinal((string)field, (string)value);
            }
            return null;
        }

        // As the usual map/reduce: map runs with each document as this and calls emit(key, value);
        // reduce(key, values) runs for each key emitted more than once.
        static JObject MapReduce(List<JObject> docs, string map, string reduce) {
            var engine = new Engine();
            engine.Execute("var docs = " + new JArray(docs).ToString(Formatting.None) + ", groups = {}, keys = [];"
                + "function emit(k, v) { var s = JSON.stringify(k); if (!(s in groups)) { groups[s] = []; keys.push(s); } groups[s].push(v); }"
                + "var map = (" + map + "), reduce = (" + reduce + ");");
            var result = engine.Evaluate("docs.forEach(function (d) { map.call(d); });"
                + "JSON.stringify(keys.map(function (s) { var vs = groups[s];"
                + " return { _id: JSON.parse(s), value: vs.length == 1 ? vs[0] : reduce(JSON.parse(s), vs) }; }))").AsString();
            var results = JArray.Parse(result);
            return new JObject { ["map_reduce_result"] = results, ["documents_count"] = docs.Count };
        }
    }
}
