// Stand-in for the LannoDor cloud service (not the real service): stores and returns JSON documents and files, no business rules.
using System.Collections.Concurrent;
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace LannoDor.Server
{
    /// <summary>Starts the stand-in service; tests start it in-process and may give an account a paid plan.</summary>
    public static class ServerHost
    {
        static readonly ConcurrentDictionary<string, string> Plans = new(StringComparer.OrdinalIgnoreCase);
        static readonly JsonNodeOptions NodeOptions = new() { PropertyNameCaseInsensitive = true };
        static readonly JsonDocumentOptions DocOptions = new() { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
        static readonly JsonSerializerOptions Relaxed = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly JsonSerializerOptions Indented = new(Relaxed) { WriteIndented = true };
        static readonly Regex SafeName = new("^[A-Za-z0-9_-][A-Za-z0-9_.-]*$");

        public static string DefaultDataFolder => Path.Combine(Path.GetTempPath(), "lannodor-server");

        /// <summary>Gives an account a plan, in memory only (null or "free" resets it). No HTTP call or file can do this.</summary>
        public static void SetPlan(string email, string plan)
        {
            if (string.IsNullOrEmpty(plan) || plan == "free") Plans.TryRemove(email, out _);
            else Plans[email] = plan;
        }

        public static string GetPlan(string email) => email != null && Plans.TryGetValue(email, out var plan) ? plan : "free";

        /// <summary>The address the started host listens on (the real port when started on port 0).</summary>
        public static Uri BaseAddress(WebApplication app) => new(app.Urls.First());

        /// <summary>Starts the host on 127.0.0.1 at the port of <paramref name="url"/> (0: any free port); stop it with StopAsync/DisposeAsync.</summary>
        public static async Task<WebApplication> StartAsync(string url, string dataFolder)
        {
            var store = new Store(Path.GetFullPath(dataFolder ?? DefaultDataFolder));
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            app.Urls.Add(new UriBuilder(url ?? "http://127.0.0.1:5080") { Host = IPAddress.Loopback.ToString() }.Uri.ToString().TrimEnd('/'));

            app.Use(async (ctx, next) =>
            {
                var path = ctx.Request.Path.Value ?? "";
                bool open = (HttpMethods.IsPost(ctx.Request.Method) && (path == "/api/session" || path == "/api/password-reset"))
                    || (HttpMethods.IsGet(ctx.Request.Method) && (path == "/api/authorization-servers" || path.StartsWith("/api/authorization-servers/")));
                string auth = ctx.Request.Headers.Authorization;
                if (auth != null && auth.StartsWith("Bearer ") && store.Tokens.TryGetValue(auth[7..].Trim(), out var accountId))
                    ctx.Items["account"] = accountId;
                // A file may also be fetched with the token in the query, for downloaders that send no header.
                else if (HttpMethods.IsGet(ctx.Request.Method) && path.StartsWith("/api/files/")
                    && store.Tokens.TryGetValue(ctx.Request.Query["access_token"].ToString(), out accountId))
                    ctx.Items["account"] = accountId;
                else if (!open) { ctx.Response.StatusCode = 401; return; }
                await next();
            });

            app.MapPost("/api/session", async (HttpRequest req) =>
            {
                var body = await ReadJson(req) as JsonObject;
                var email = Text(body?["email"]);
                var account = store.List("accounts").FirstOrDefault(a => string.Equals(Text(a["email"]), email, StringComparison.OrdinalIgnoreCase));
                var password = Text(account?["password"]);
                if (password == null || password != Text(body?["password"])) return Results.Unauthorized();
                var token = Guid.NewGuid().ToString();
                store.AddToken(token, Text(account["id"]));
                return Json(new JsonObject { ["token"] = token, ["account"] = Shown("accounts", account) });
            });
            app.MapDelete("/api/session", (HttpContext ctx) =>
            {
                store.RemoveToken(ctx.Request.Headers.Authorization.ToString()[7..].Trim());  // the filter above checked it
                return Results.NoContent();
            });
            app.MapPost("/api/password-reset", async (HttpRequest req) =>
            {
                var id = Guid.NewGuid().ToString("N");
                store.Put("password-resets", id, new JsonObject
                {
                    ["id"] = id, ["email"] = Text((await ReadJson(req))?["email"]), ["requestedAt"] = DateTimeOffset.UtcNow
                });
                return Results.Ok();
            });
            app.MapGet("/api/plan", (HttpContext ctx) =>
                Json(new JsonObject { ["plan"] = GetPlan(Text(store.Get("accounts", (string)ctx.Items["account"])?["email"])) }));

            app.MapPut("/api/files/{id}", async (string id, HttpRequest req) =>
            {
                if (!SafeName.IsMatch(id)) return Results.BadRequest();
                using var buffer = new MemoryStream();
                await req.Body.CopyToAsync(buffer);
                store.PutFile(id, buffer.ToArray());
                return Results.NoContent();
            });
            app.MapGet("/api/files/{id}", (string id) =>
                SafeName.IsMatch(id) && store.GetFile(id) is byte[] bytes ? Results.Bytes(bytes, "application/octet-stream") : Results.NotFound());
            app.MapDelete("/api/files/{id}", (string id) =>
                SafeName.IsMatch(id) && store.DeleteFile(id) ? Results.NoContent() : Results.NotFound());

            app.MapGet("/api/{collection}", (string collection, HttpRequest req) =>
            {
                if (!SafeName.IsMatch(collection)) return Results.BadRequest();
                var found = store.List(collection).Where(doc => req.Query.All(q =>
                    doc.TryGetPropertyValue(q.Key, out var value) && q.Value.All(v => Text(value) == v)));
                return Json(new JsonArray(found.Select(doc => Shown(collection, doc)).ToArray()));
            });
            app.MapGet("/api/{collection}/{id}", (string collection, string id) =>
                SafeName.IsMatch(collection) && SafeName.IsMatch(id) && store.Get(collection, id) is JsonObject doc
                    ? Json(Shown(collection, doc)) : Results.NotFound());
            app.MapPut("/api/{collection}/{id}", async (string collection, string id, HttpRequest req) =>
            {
                if (!SafeName.IsMatch(collection) || !SafeName.IsMatch(id) || await ReadJson(req) is not JsonObject doc) return Results.BadRequest();
                if (!doc.ContainsKey("id")) doc["id"] = id;
                if (collection == "accounts")
                {
                    doc.Remove("plan");
                    if (!doc.ContainsKey("password")) doc["password"] = store.Get("accounts", id)?["password"]?.DeepClone();
                }
                store.Put(collection, id, doc);
                return Json(Shown(collection, doc));
            });
            app.MapDelete("/api/{collection}/{id}", (string collection, string id) =>
                SafeName.IsMatch(collection) && SafeName.IsMatch(id) && store.Delete(collection, id) ? Results.NoContent() : Results.NotFound());

            await app.StartAsync();
            return app;
        }

        /// <summary>What a document looks like when returned: accounts without the password and with the in-memory plan.</summary>
        static JsonObject Shown(string collection, JsonObject doc)
        {
            var copy = (JsonObject)doc.DeepClone();
            if (collection != "accounts") return copy;
            copy.Remove("password");
            copy["plan"] = GetPlan(Text(doc["email"]));
            return copy;
        }

        static string Text(JsonNode node) =>
            node == null ? null : node is JsonValue v && v.TryGetValue(out string s) ? s : node.ToJsonString();

        static IResult Json(JsonNode node) => Results.Content(node.ToJsonString(Relaxed), "application/json");

        static async Task<JsonNode> ReadJson(HttpRequest req)
        {
            try { return JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync(), NodeOptions, DocOptions); }
            catch (JsonException) { return null; }
        }

        /// <summary>One JSON file per document under data/collection/id.json; files under data/.files; tokens in data/.tokens.json.</summary>
        sealed class Store
        {
            readonly string _root;
            readonly object _lock = new();
            readonly List<JsonObject> _seedAccounts;
            public readonly ConcurrentDictionary<string, string> Tokens;

            public Store(string root)
            {
                _root = root;
                Directory.CreateDirectory(root);
                var seed = Path.Combine(Path.GetDirectoryName(typeof(ServerHost).Assembly.Location)!, "accounts.json");
                _seedAccounts = File.Exists(seed) ? Parse(File.ReadAllText(seed)).AsArray().OfType<JsonObject>().ToList() : new();
                var tokens = Path.Combine(root, ".tokens.json");
                Tokens = new(File.Exists(tokens) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(tokens)) : new());
            }

            static JsonNode Parse(string text) => JsonNode.Parse(text, NodeOptions, DocOptions);

            string DocPath(string collection, string id) => Path.Combine(_root, collection, id + ".json");

            public List<JsonObject> List(string collection)
            {
                lock (_lock)
                {
                    var dir = Path.Combine(_root, collection);
                    var docs = Directory.Exists(dir)
                        ? Directory.GetFiles(dir, "*.json").Order(StringComparer.Ordinal).Select(f => Parse(File.ReadAllText(f))).OfType<JsonObject>().ToList()
                        : new List<JsonObject>();
                    if (collection == "accounts")
                        docs.AddRange(_seedAccounts.Where(s => !File.Exists(DocPath(collection, Text(s["id"])))).Select(s => (JsonObject)s.DeepClone()));
                    return docs;
                }
            }

            public JsonObject Get(string collection, string id)
            {
                lock (_lock)
                {
                    var path = DocPath(collection, id);
                    if (File.Exists(path)) return Parse(File.ReadAllText(path)) as JsonObject;
                    return collection == "accounts" ? _seedAccounts.FirstOrDefault(s => Text(s["id"]) == id)?.DeepClone() as JsonObject : null;
                }
            }

            public void Put(string collection, string id, JsonObject doc)
            {
                lock (_lock)
                {
                    Directory.CreateDirectory(Path.Combine(_root, collection));
                    File.WriteAllText(DocPath(collection, id), doc.ToJsonString(Indented));
                }
            }

            public bool Delete(string collection, string id) => Remove(DocPath(collection, id));

            public void PutFile(string id, byte[] bytes)
            {
                lock (_lock)
                {
                    Directory.CreateDirectory(Path.Combine(_root, ".files"));
                    File.WriteAllBytes(Path.Combine(_root, ".files", id), bytes);
                }
            }

            public byte[] GetFile(string id)
            {
                lock (_lock) { var path = Path.Combine(_root, ".files", id); return File.Exists(path) ? File.ReadAllBytes(path) : null; }
            }

            public bool DeleteFile(string id) => Remove(Path.Combine(_root, ".files", id));

            bool Remove(string path)
            {
                lock (_lock) { if (!File.Exists(path)) return false; File.Delete(path); return true; }
            }

            public void AddToken(string token, string accountId) { Tokens[token] = accountId; SaveTokens(); }

            public void RemoveToken(string token) { if (Tokens.TryRemove(token, out _)) SaveTokens(); }

            void SaveTokens()
            {
                lock (_lock) File.WriteAllText(Path.Combine(_root, ".tokens.json"), JsonSerializer.Serialize(Tokens));
            }
        }
    }
}
