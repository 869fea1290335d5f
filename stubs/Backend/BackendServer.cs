// Stands in for the app's servers: field-service-api (the /api/pos, /api/activity, /api/geo,
// /api/webview and /.storage paths) and app-backend (the /.auth sign-in paths and the api/ list,
// detail and update paths). Serves the paths, query keys and JSON shapes the app's ApiService,
// ODataService and AuthorizationService send and read, on data loaded from seed.json and kept in
// memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace SOLVATIA.Backend
{
    /// <summary>
    /// The backend stand-in. Tests start it in-process with <see cref="StartAsync"/>; Program.Main
    /// starts it the same way.
    /// </summary>
    public sealed class BackendServer
    {
        const string SessionCookie = "solvatia_session";

        static readonly Dictionary<long, string> NewsCategories = new Dictionary<long, string>
        {
            [0] = "None",
            [108550000] = "News",
            [108550001] = "Horoscope",
            [108550002] = "Tips",
            [108550003] = "Poster",
            [108550004] = "SeasonalMenu",
            [108550005] = "Legislation",
        };

        static readonly HashSet<string> ReservedKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "skip", "top", "startDate", "endDate",
        };

        readonly WebApplication app;

        /// <summary>
        /// The bound address, e.g. http://127.0.0.1:5080 (no trailing slash).
        /// </summary>
        public string BaseUrl { get; private set; }

        /// <summary>
        /// The in-memory records, by collection name (User, Contact, Pos, ContactPos, TaskType,
        /// Brand, Setting, PeriodicTask, PeriodicTaskPlan, Notification, Point, TaskReport,
        /// TaskReportFile, Liga, StarPoint, News, NewsRead, RestrictedArea, RegisteredDevice,
        /// RefreshToken, WebSession) and uploaded files.
        /// </summary>
        public Store Store { get; }

        public Tokens Tokens { get; } = new Tokens();

        BackendServer(string url, Store store)
        {
            Store = store;
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.Logging.AddConsole();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            app = builder.Build();
            app.Use(Authenticate);
            MapRoutes(app);
        }

        /// <summary>
        /// Loads seed.json (next to this assembly) and starts listening on url (port 0 picks a
        /// free port; BaseUrl tells which).
        /// </summary>
        public static async Task<BackendServer> StartAsync(string url = "http://127.0.0.1:0")
        {
            var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            var server = new BackendServer(url, store);
            await server.app.StartAsync();
            server.BaseUrl = server.app.Urls.First().TrimEnd('/');
            return server;
        }

        public async Task StopAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }

        public Task WaitForShutdownAsync() => app.WaitForShutdownAsync();

        #region Authentication

        /// <summary>
        /// Every api/ path and /.storage/upload need a valid, unexpired bearer token of a known
        /// contact; the caller's contact id is kept in HttpContext.Items["ContactId"].
        /// </summary>
        async Task Authenticate(HttpContext ctx, Func<Task> next)
        {
            var path = ctx.Request.Path;
            if (path.StartsWithSegments("/api", StringComparison.OrdinalIgnoreCase)
                || path.StartsWithSegments("/.storage/upload", StringComparison.OrdinalIgnoreCase))
            {
                var contactId = CallerFromToken(ctx);
                if (contactId == null)
                {
                    ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    ctx.Response.Headers["WWW-Authenticate"] = "Bearer";
                    return;
                }
                ctx.Items["ContactId"] = contactId;
            }
            await next();
        }

        string CallerFromToken(HttpContext ctx)
        {
            var header = ctx.Request.Headers["Authorization"].ToString();
            if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                return null;
            var claims = Tokens.Validate(header.Substring(7).Trim());
            var contactId = claims?["sub"]?.GetValue<string>();
            return contactId != null && Store.Find("Contact", contactId) != null ? contactId : null;
        }

        static string Caller(HttpContext ctx) => ctx.Items["ContactId"] as string;

        /// <summary>
        /// Digits only, with the Ukrainian country code added when the local form was given.
        /// </summary>
        static string NormalizePhone(string phone)
        {
            var digits = new string((phone ?? "").Where(char.IsDigit).ToArray());
            if (digits.Length == 9)
                digits = "380" + digits;
            else if (digits.Length == 10 && digits[0] == '0')
                digits = "38" + digits;
            return digits;
        }

        async Task<IResult> LoginAsync(HttpContext ctx)
        {
            var body = await ReadBodyAsync(ctx);
            var username = Store.Str(body, "username");
            var password = Store.Str(body, "password");
            JsonObject user;
            lock (Store.SyncRoot)
            {
                user = Store["User"].FirstOrDefault(u => NormalizePhone(Store.Str(u, "Username")) == NormalizePhone(username)
                    && !string.IsNullOrEmpty(username)
                    && Store.Str(u, "Password") == password);
            }
            if (user == null)
                return Results.Json(new { error = "invalid_grant", message = "Wrong phone number or password" }, statusCode: 401);
            return Results.Content(IssuePair(user).ToJsonString(Store.JsonOptions), "application/json");
        }

        /// <summary>
        /// Swaps a known, unexpired refresh token and its access token for a new pair. The refresh
        /// token stays valid until it expires (BACKEND_REFRESH_SECONDS), so calls that got a 401 at
        /// the same time can each refresh with it.
        /// </summary>
        async Task<IResult> RefreshAsync(HttpContext ctx)
        {
            var body = await ReadBodyAsync(ctx);
            var refreshToken = Store.Str(body, "refreshToken");
            var accessToken = Store.Str(body, "accessToken");
            JsonObject user;
            lock (Store.SyncRoot)
            {
                var stored = string.IsNullOrEmpty(refreshToken) ? null : Store.Find("RefreshToken", refreshToken);
                if (stored == null
                    || Store.Date(stored, "ExpiresAt") <= DateTime.UtcNow
                    || Store.Str(stored, "AccessToken") != accessToken
                    || Tokens.Validate(accessToken, allowExpired: true) == null)
                {
                    return Results.Json(new { error = "invalid_grant", message = "Unknown or expired refresh token" }, statusCode: 401);
                }
                user = Store.Find("User", Store.Str(stored, "UserId"));
            }
            if (user == null)
                return Results.StatusCode(401);
            return Results.Content(IssuePair(user).ToJsonString(Store.JsonOptions), "application/json");
        }

        /// <summary>
        /// LoginResultDto: a new access token, a new refresh token (kept with its pair) and the user.
        /// </summary>
        JsonObject IssuePair(JsonObject user)
        {
            var contactId = Store.Str(user, "ContactId");
            var username = Store.Str(user, "Username");
            var access = Tokens.Issue(contactId, username, Store.Str(user, "Role") ?? "User");
            var refresh = Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            var record = Store.NewRecord();
            record["Id"] = refresh;
            record["UserId"] = Store.Str(user, "Id");
            record["ContactId"] = contactId;
            record["AccessToken"] = access;
            record["ExpiresAt"] = Store.FormatDate(DateTime.UtcNow.AddSeconds(Tokens.RefreshTokenSeconds));
            Store.Add("RefreshToken", record);
            return new JsonObject
            {
                ["accessToken"] = access,
                ["refreshToken"] = refresh,
                ["user"] = new JsonObject { ["id"] = contactId, ["username"] = username },
            };
        }

        #endregion

        #region Routes

        void MapRoutes(WebApplication web)
        {
            void Map(string method, string pattern, Func<HttpContext, Task<IResult>> handler)
            {
                web.MapMethods(pattern, new[] { method }, async ctx => await (await handler(ctx)).ExecuteAsync(ctx));
            }
            void Get(string pattern, Func<HttpContext, IResult> handler) => Map("GET", pattern, ctx => Task.FromResult(handler(ctx)));

            Map("POST", "/.auth/login/jwtbearer", LoginAsync);
            Map("POST", "/.auth/refresh", RefreshAsync);

            // app-backend lists and records
            Get("/api/settings", ctx => List(ctx, "Setting"));
            Get("/api/task-type", ctx => List(ctx, "TaskType"));
            Get("/api/brand", ctx => List(ctx, "Brand"));
            Get("/api/notification", ctx => List(ctx, "Notification", owned: true));
            Map("PATCH", "/api/notification/{id}", ctx => PatchAsync(ctx, "Notification", Route(ctx, "id")));
            Get("/api/periodic-task", ctx => List(ctx, "PeriodicTask", owned: true));
            Map("PATCH", "/api/periodic-task/{id}", ctx => PatchAsync(ctx, "PeriodicTask", Route(ctx, "id")));
            Get("/api/periodic-task-plan", ctx => List(ctx, "PeriodicTaskPlan"));
            Get("/api/point", ctx => List(ctx, "Point", owned: true));
            Get("/api/task-report", ctx => List(ctx, "TaskReport", owned: true, shape: ShapeTaskReport));
            Get("/api/task-report/{id}", ctx => One("TaskReport", Route(ctx, "id"), ShapeTaskReport));
            Get("/api/task-report-file", ctx => List(ctx, "TaskReportFile"));
            Get("/api/liga", ctx => List(ctx, "Liga"));
            Get("/api/star-point", ctx => List(ctx, "StarPoint", owned: true));
            Get("/api/registered-device", ctx => List(ctx, "RegisteredDevice", owned: true));
            Get("/api/contact/posV2", ContactPos);
            Get("/api/contact/news", News);
            Map("POST", "/api/contact/news/read/{id}", ctx => Task.FromResult(ReadNews(ctx, Route(ctx, "id"))));
            Get("/api/contact/task/ploomSiteUrl", PloomSiteUrl);
            Get("/api/contact/{id}", ctx => One("Contact", Route(ctx, "id"), ShapeContact));
            Map("PATCH", "/api/contact/{id}", ctx => PatchAsync(ctx, "Contact", Route(ctx, "id")));

            // field-service-api
            Map("POST", "/api/pos/nearest", NearestAsync);
            Get("/api/pos/contacts/{posId}", ctx => PosContacts(Route(ctx, "posId")));
            Map("POST", "/api/geo/check-restricted-region", CheckRestrictedRegionAsync);
            Map("POST", "/api/activity/qrcode", QrCodeActivityAsync);
            Map("POST", "/api/activity/ooscheck", OOSCheckActivityAsync);
            Map("POST", "/api/activity/photo", PhotoActivityAsync);
            Map("POST", "/api/activity/ploomDevice", PloomDeviceActivityAsync);
            Map("POST", "/.storage/upload", UploadAsync);
            Get("/.storage/files/{id}/{name}", ctx => Download(ctx, Route(ctx, "id")));
            Map("POST", "/api/webview/pointsurl", ctx => WebViewAsync(ctx, "points"));
            Map("POST", "/api/webview/surveyurl", ctx => WebViewAsync(ctx, "survey"));

            // pages the web views and links open
            Get("/web/{page}", ctx => WebPage(ctx, Route(ctx, "page")));
        }

        static string Route(HttpContext ctx, string key) => ctx.Request.RouteValues[key]?.ToString();

        #endregion

        #region Lists, records, PATCH

        /// <summary>
        /// A list page: filtered by the query's keys (a leading "$" only on the paging keys, as in
        /// $top; names match the records' properties case-insensitively; idItems matches Id), by
        /// the startDate/endDate bounds (see InWindow), then skip/top. Owned collections show the
        /// caller's records when no ContactId is given.
        /// </summary>
        IResult List(HttpContext ctx, string collection, bool owned = false, Func<JsonObject, JsonObject> shape = null)
        {
            var query = ctx.Request.Query.ToDictionary(p => ReservedKeys.Contains(p.Key.TrimStart('$')) ? p.Key.TrimStart('$') : p.Key, p => p.Value.ToString(), StringComparer.OrdinalIgnoreCase);
            List<JsonObject> items;
            lock (Store.SyncRoot)
            {
                items = Store[collection].ToList();
            }

            if (owned && !query.ContainsKey("ContactId"))
                query["ContactId"] = Caller(ctx);

            foreach (var pair in query.Where(p => !string.IsNullOrEmpty(p.Key) && !ReservedKeys.Contains(p.Key)))
            {
                var property = string.Equals(pair.Key, "idItems", StringComparison.OrdinalIgnoreCase) ? "Id" : pair.Key;
                var wanted = pair.Value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                items = items.Where(x => wanted.Contains(Store.Str(x, property), StringComparer.OrdinalIgnoreCase)).ToList();
            }

            var start = query.TryGetValue("startDate", out var s) ? Store.ParseDate(s) : null;
            var end = query.TryGetValue("endDate", out var e) ? Store.ParseDate(e) : null;
            if (start != null || end != null)
                items = items.Where(x => InWindow(x, start ?? DateTime.MaxValue, end ?? DateTime.MinValue)).ToList();

            var skip = query.TryGetValue("skip", out var sk) && int.TryParse(sk, out var skv) ? skv : 0;
            var top = query.TryGetValue("top", out var tp) && int.TryParse(tp, out var tpv) ? tpv : int.MaxValue;
            var page = items.Skip(Math.Max(0, skip)).Take(Math.Max(0, top));

            var array = new JsonArray();
            lock (Store.SyncRoot)
            {
                foreach (var item in page)
                    array.Add(shape != null ? shape(item) : item.DeepClone());
            }
            return Results.Content(array.ToJsonString(Store.JsonOptions), "application/json");
        }

        /// <summary>
        /// The servers' convention: startDate bounds a record's start from above and endDate bounds
        /// its end from below (the app sends startDate = now, endDate = a month ago: records that
        /// have started by now and had not ended a month ago). A record with only CreatedAt counts
        /// when it lies between endDate and startDate.
        /// </summary>
        static bool InWindow(JsonObject x, DateTime startDate, DateTime endDate)
        {
            if (x["StartDate"] != null || x["EndDate"] != null)
                return (Store.Date(x, "StartDate") ?? DateTime.MinValue) <= startDate && (Store.Date(x, "EndDate") ?? DateTime.MaxValue) >= endDate;
            var created = Store.Date(x, "CreatedAt");
            return created == null || (created >= endDate && created <= startDate);
        }

        IResult One(string collection, string id, Func<JsonObject, JsonObject> shape = null)
        {
            var record = Store.Find(collection, id);
            if (record == null)
                return Results.NotFound();
            JsonNode result;
            lock (Store.SyncRoot)
            {
                result = shape != null ? shape(record) : record.DeepClone();
            }
            return Results.Content(result.ToJsonString(Store.JsonOptions), "application/json");
        }

        async Task<IResult> PatchAsync(HttpContext ctx, string collection, string id)
        {
            var record = Store.Find(collection, id);
            if (record == null)
                return Results.NotFound();
            var delta = await ReadBodyAsync(ctx);
            if (delta == null)
                return Results.BadRequest();
            Store.Merge(record, delta);
            lock (Store.SyncRoot)
            {
                return Results.Content(record.ToJsonString(Store.JsonOptions), "application/json");
            }
        }

        /// <summary>
        /// A task report with its periodic task embedded.
        /// </summary>
        JsonObject ShapeTaskReport(JsonObject report)
        {
            var result = (JsonObject)report.DeepClone();
            var task = Store.Find("PeriodicTask", Store.Str(report, "PeriodicTaskId"));
            result["PeriodicTask"] = task?.DeepClone();
            return result;
        }

        /// <summary>
        /// ContactResultDto: the contact with its league (LigaDto) and the balance of its points
        /// (accruals less write-offs; a point not credited counts for nothing).
        /// </summary>
        JsonObject ShapeContact(JsonObject contact)
        {
            var result = (JsonObject)contact.DeepClone();
            var id = Store.Str(contact, "Id");
            var points = Store["Point"].Where(p => Store.Str(p, "ContactId") == id).ToList();
            if (points.Count > 0)
            {
                result["AvailableBalanceTotal"] = points.Sum(p => (Store.Num(p, "Amount") ?? 0) * Store.Str(p, "OperationType") switch { "Accrual" => 1, "WriteOff" => -1, _ => 0 });
            }
            var liga = Store.Find("Liga", Store.Str(contact, "LigaStatusId"));
            result["Liga"] = liga?.DeepClone();
            return result;
        }

        #endregion

        #region Contact, POS, geo

        List<JsonObject> PosOfContact(string contactId)
        {
            lock (Store.SyncRoot)
            {
                var ids = Store["ContactPos"].Where(x => string.Equals(Store.Str(x, "ContactId"), contactId, StringComparison.OrdinalIgnoreCase))
                    .Select(x => Store.Str(x, "PosId")).ToList();
                return Store["Pos"].Where(p => ids.Contains(Store.Str(p, "Id"))).ToList();
            }
        }

        IResult ContactPos(HttpContext ctx)
        {
            var contactId = ctx.Request.Query["contactId"].ToString();
            if (string.IsNullOrEmpty(contactId))
                contactId = Caller(ctx);
            return JsonList(PosOfContact(contactId));
        }

        IResult PosContacts(string posId)
        {
            var array = new JsonArray();
            lock (Store.SyncRoot)
            {
                var ids = Store["ContactPos"].Where(x => string.Equals(Store.Str(x, "PosId"), posId, StringComparison.OrdinalIgnoreCase))
                    .Select(x => Store.Str(x, "ContactId")).ToList();
                foreach (var c in Store["Contact"].Where(c => ids.Contains(Store.Str(c, "Id"))))
                {
                    array.Add(new JsonObject
                    {
                        ["Id"] = Store.Str(c, "Id"),
                        ["FirstName"] = Store.Str(c, "FirstName"),
                        ["MiddleName"] = Store.Str(c, "MiddleName"),
                        ["LastName"] = Store.Str(c, "LastName"),
                        ["ParticipantProgramCode"] = Store.Str(c, "ParticipantProgramCode"),
                    });
                }
            }
            return Results.Content(array.ToJsonString(Store.JsonOptions), "application/json");
        }

        /// <summary>
        /// Every POS within Radius metres of the point, nearest first (the app keeps the caller's).
        /// </summary>
        async Task<IResult> NearestAsync(HttpContext ctx)
        {
            var body = await ReadBodyAsync(ctx);
            if (body == null)
                return Results.BadRequest();
            var lat = Store.Num(body, "Latitude") ?? 0;
            var lon = Store.Num(body, "Longitude") ?? 0;
            var radius = Store.Num(body, "Radius") ?? 0;
            List<JsonObject> all;
            lock (Store.SyncRoot)
                all = Store["Pos"].ToList();
            var found = all
                .Select(p => (pos: p, distance: Geo.Distance(lat, lon, Store.Num(p, "Latitude") ?? 0, Store.Num(p, "Longitude") ?? 0)))
                .Where(x => x.distance <= radius)
                .OrderBy(x => x.distance)
                .Select(x => x.pos)
                .ToList();
            return JsonList(found);
        }

        async Task<IResult> CheckRestrictedRegionAsync(HttpContext ctx)
        {
            var body = await ReadBodyAsync(ctx);
            if (body == null)
                return Results.BadRequest();
            var lat = Store.Num(body, "Latitude") ?? 0;
            var lon = Store.Num(body, "Longitude") ?? 0;
            bool restricted;
            lock (Store.SyncRoot)
            {
                restricted = Store["RestrictedArea"].Any(a => Geo.Contains(a, lat, lon));
            }
            return Results.Content(new JsonObject { ["accessAllowed"] = !restricted }.ToJsonString(Store.JsonOptions), "application/json");
        }

        #endregion

        #region News, Ploom site

        /// <summary>
        /// NewsDto items of the category, with IsRead and ReadCount from the reads kept so far.
        /// </summary>
        IResult News(HttpContext ctx)
        {
            var caller = Caller(ctx);
            var category = ctx.Request.Query["category"].ToString();
            var name = long.TryParse(category, out var number) && NewsCategories.TryGetValue(number, out var n) ? n : category;
            var array = new JsonArray();
            lock (Store.SyncRoot)
            {
                foreach (var item in Store["News"].Where(x => string.IsNullOrEmpty(name) || string.Equals(Store.Str(x, "Category"), name, StringComparison.OrdinalIgnoreCase)))
                {
                    var id = Store.Str(item, "Id");
                    var reads = Store["NewsRead"].Where(r => Store.Str(r, "NewsId") == id).ToList();
                    var result = (JsonObject)item.DeepClone();
                    result["ContactId"] = caller;
                    result["ReadCount"] = reads.Count;
                    result["IsRead"] = reads.Any(r => Store.Str(r, "ContactId") == caller);
                    array.Add(result);
                }
            }
            return Results.Content(array.ToJsonString(Store.JsonOptions), "application/json");
        }

        IResult ReadNews(HttpContext ctx, string id)
        {
            var caller = Caller(ctx);
            if (Store.Find("News", id) == null)
                return Results.NotFound();
            lock (Store.SyncRoot)
            {
                if (!Store["NewsRead"].Any(r => Store.Str(r, "NewsId") == id && Store.Str(r, "ContactId") == caller))
                {
                    var read = Store.NewRecord();
                    read["NewsId"] = id;
                    read["ContactId"] = caller;
                    Store.Add("NewsRead", read);
                }
            }
            return Results.Ok();
        }

        /// <summary>
        /// A raw string: the Ploom site page for the POS number given as sourceId.
        /// </summary>
        IResult PloomSiteUrl(HttpContext ctx)
        {
            var sourceId = ctx.Request.Query["sourceId"].ToString();
            if (string.IsNullOrEmpty(sourceId))
                return Results.BadRequest();
            return Results.Text($"{BaseOf(ctx)}/web/ploom-site?sourceId={Uri.EscapeDataString(sourceId)}&contactId={Uri.EscapeDataString(Caller(ctx))}", "text/plain");
        }

        #endregion

        #region Activities

        /// <summary>
        /// Makes a task report for the task with its files, marks the task and returns the report.
        /// </summary>
        JsonObject CreateReport(string caller, JsonObject task, List<JsonObject> files, int accepted, int declined, double? points, double? posPoints, string status)
        {
            var report = Store.NewRecord();
            report["PeriodicTaskId"] = Store.Str(task, "Id");
            report["ContactId"] = caller;
            report["PosId"] = Store.Str(task, "PosId");
            report["AcceptedCount"] = accepted;
            report["DeclinedCount"] = declined;
            report["PointsAmount"] = points;
            report["PosPointsAmount"] = posPoints;
            Store.Add("TaskReport", report);
            var reportId = Store.Str(report, "Id");
            foreach (var file in files)
            {
                file["TaskReportId"] = reportId;
                Store.Add("TaskReportFile", file);
            }
            var delta = Store.NewRecord();
            delta["PeriodicStatus"] = status;
            delta["HasTaskReportFiles"] = files.Count > 0 || Store.Str(task, "HasTaskReportFiles") == "true";
            Store.Merge(task, delta);
            return report;
        }

        static IResult TaskReportResult(JsonObject report, string name = "TaskReportId")
        {
            return Results.Content(new JsonObject { [name] = Store.Str(report, "Id") }.ToJsonString(Store.JsonOptions), "application/json");
        }

        /// <summary>
        /// One file per code: a code holding no brand's id is declined as unknown, one seen before
        /// (in this post or an earlier report) as a duplicate, others are accepted and get the
        /// brand; accepted codes add to the FactQty of the task's plan.
        /// </summary>
        async Task<IResult> QrCodeActivityAsync(HttpContext ctx)
        {
            var body = await ReadBodyAsync(ctx);
            var task = Store.Find("PeriodicTask", Store.Str(body, "PeriodicTaskId"));
            if (task == null)
                return Results.NotFound();
            var codes = (body["QrCodeItems"] as JsonArray)?.Select(x => x?.ToString()).Where(x => !string.IsNullOrEmpty(x)).ToList() ?? new List<string>();
            if (codes.Count == 0)
                return Results.BadRequest();
            lock (Store.SyncRoot)
            {
                var seen = new HashSet<string>(Store["TaskReportFile"].Select(f => Store.Str(f, "Code")).Where(c => c != null));
                var brands = Store["Brand"].Select(b => Store.Str(b, "Id")).ToList();
                var files = new List<JsonObject>();
                foreach (var code in codes)
                {
                    var file = Store.NewRecord();
                    file["Code"] = code;
                    file["BrandId"] = brands.FirstOrDefault(b => code.Contains(b, StringComparison.OrdinalIgnoreCase));
                    var reason = file["BrandId"] == null ? "UnknownQRCode" : !seen.Add(code) ? "DuplicateQRCode" : "None";
                    file["Status"] = reason == "None" ? "Accepted" : "Declined";
                    file["ScanRejectionReason"] = reason;
                    files.Add(file);
                }
                var accepted = files.Count(f => Store.Str(f, "Status") == "Accepted");
                var plan = Store.Find("PeriodicTaskPlan", Store.Str(task, "PlanId"));
                if (plan != null)
                    plan["FactQty"] = (Store.Num(plan, "FactQty") ?? 0) + accepted;
                var report = CreateReport(Caller(ctx), task, files, accepted, files.Count - accepted,
                    (Store.Num(task, "PointsAmount") ?? 0) * accepted, (Store.Num(task, "PosPointsAmount") ?? 0) * accepted, "OnVerification");
                return TaskReportResult(report);
            }
        }

        /// <summary>
        /// One file per SKU: available ones accepted, the others declined; the task is completed.
        /// </summary>
        async Task<IResult> OOSCheckActivityAsync(HttpContext ctx)
        {
            var body = await ReadBodyAsync(ctx);
            var task = Store.Find("PeriodicTask", Store.Str(body, "PeriodicTaskId"));
            if (task == null)
                return Results.NotFound();
            var brandList = (body["BrandList"] as JsonArray)?.OfType<JsonObject>().ToList() ?? new List<JsonObject>();
            if (brandList.Count == 0)
                return Results.BadRequest();
            lock (Store.SyncRoot)
            {
                var files = brandList.Select(b =>
                {
                    var file = Store.NewRecord();
                    file["BrandId"] = Store.Str(b, "SkuId");
                    file["Status"] = Store.Str(b, "IsAvailable") == "true" ? "Accepted" : "Declined";
                    file["ScanRejectionReason"] = "None";
                    return file;
                }).ToList();
                var accepted = files.Count(f => Store.Str(f, "Status") == "Accepted");
                var report = CreateReport(Caller(ctx), task, files, accepted, files.Count - accepted,
                    Store.Num(task, "PointsAmount"), Store.Num(task, "PosPointsAmount"), "Completed");
                return TaskReportResult(report);
            }
        }

        /// <summary>
        /// One file per photo URL, to be verified.
        /// </summary>
        async Task<IResult> PhotoActivityAsync(HttpContext ctx)
        {
            var body = await ReadBodyAsync(ctx);
            var task = Store.Find("PeriodicTask", Store.Str(body, "PeriodicTaskId"));
            if (task == null)
                return Results.NotFound();
            var urls = (body["PhotoUrlItems"] as JsonArray)?.Select(x => x?.ToString()).Where(x => !string.IsNullOrEmpty(x)).ToList() ?? new List<string>();
            if (urls.Count == 0)
                return Results.BadRequest();
            lock (Store.SyncRoot)
            {
                var files = urls.Select(u =>
                {
                    var file = Store.NewRecord();
                    file["FileUrl"] = u;
                    file["Status"] = "None";
                    file["ScanRejectionReason"] = "None";
                    return file;
                }).ToList();
                var report = CreateReport(Caller(ctx), task, files, 0, 0, Store.Num(task, "PointsAmount"), Store.Num(task, "PosPointsAmount"), "OnVerification");
                return TaskReportResult(report);
            }
        }

        /// <summary>
        /// Accepts a code of 12 or more Latin letters or digits that is not registered yet, and
        /// registers the device; otherwise 400 with {error, message}.
        /// </summary>
        async Task<IResult> PloomDeviceActivityAsync(HttpContext ctx)
        {
            var body = await ReadBodyAsync(ctx);
            var task = Store.Find("PeriodicTask", Store.Str(body, "periodicTaskId"));
            if (task == null)
                return Results.NotFound();
            var code = (Store.Str(body, "deviceCode") ?? "").Trim();
            if (!Regex.IsMatch(code, "^[A-Za-z0-9]{12,}$"))
                return Results.Json(new { error = "InvalidCode", message = "The code must have at least 12 Latin letters or digits" }, statusCode: 400);
            lock (Store.SyncRoot)
            {
                if (Store["RegisteredDevice"].Any(d => string.Equals(Store.Str(d, "SerialNumber"), code, StringComparison.OrdinalIgnoreCase)))
                    return Results.Json(new { error = "AlreadyRegistered", message = "This device is already registered" }, statusCode: 400);
                var report = CreateReport(Caller(ctx), task, new List<JsonObject>(), 1, 0, Store.Num(task, "PointsAmount"), Store.Num(task, "PosPointsAmount"), "OnVerification");
                var device = Store.NewRecord();
                device["TaskReportId"] = Store.Str(report, "Id");
                device["ContactId"] = Caller(ctx);
                device["SerialNumber"] = code.ToUpperInvariant();
                device["DeviceStatusCode"] = "NumberEntered";
                device["Version"] = "1";
                device["UpdatedAt"] = Store.FormatDate(DateTime.UtcNow);
                device["Deleted"] = false;
                Store.Add("RegisteredDevice", device);
                return TaskReportResult(report, "taskReportId");
            }
        }

        #endregion

        #region Storage

        /// <summary>
        /// Multipart File, Name, IsPrivate: keeps the bytes and returns UploadBlobResultDto with
        /// a URL under this server that serves them (private files need a bearer token).
        /// </summary>
        async Task<IResult> UploadAsync(HttpContext ctx)
        {
            if (!ctx.Request.HasFormContentType)
                return Results.BadRequest();
            var form = await ctx.Request.ReadFormAsync();
            var file = form.Files["File"];
            if (file == null)
                return Results.BadRequest();
            var name = form["Name"].ToString();
            if (string.IsNullOrEmpty(name))
                name = file.FileName;
            using var ms = new MemoryStream();
            await file.CopyToAsync(ms);
            var stored = new StoredFile
            {
                Id = Guid.NewGuid().ToString("N"),
                Name = Path.GetFileName(name),
                ContentType = ContentTypeOf(name, file.ContentType),
                Bytes = ms.ToArray(),
                IsPrivate = string.Equals(form["IsPrivate"].ToString(), "true", StringComparison.OrdinalIgnoreCase),
            };
            var url = $"{BaseOf(ctx)}/.storage/files/{stored.Id}/{Uri.EscapeDataString(stored.Name)}";
            lock (Store.SyncRoot)
            {
                Store.Files[stored.Id] = stored;
            }
            return Results.Content(new JsonObject { ["FileUrl"] = url }.ToJsonString(Store.JsonOptions), "application/json");
        }

        IResult Download(HttpContext ctx, string id)
        {
            StoredFile file;
            lock (Store.SyncRoot)
            {
                Store.Files.TryGetValue(id, out file);
            }
            if (file == null)
                return Results.NotFound();
            if (file.IsPrivate && CallerFromToken(ctx) == null)
                return Results.StatusCode(401);
            return Results.Bytes(file.Bytes, file.ContentType);
        }

        static string ContentTypeOf(string name, string given)
        {
            switch (Path.GetExtension(name ?? "").ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".png": return "image/png";
                case ".gif": return "image/gif";
                case ".pdf": return "application/pdf";
                default: return string.IsNullOrEmpty(given) ? "application/octet-stream" : given;
            }
        }

        #endregion

        #region Web views, notification hub

        /// <summary>
        /// OutputPointsResultDto / SurveyResultDto: a page of this server and the session cookie
        /// that page reads.
        /// </summary>
        async Task<IResult> WebViewAsync(HttpContext ctx, string kind)
        {
            var body = await ReadBodyAsync(ctx);
            var contactId = Store.Str(body, "ContactId");
            if (string.IsNullOrEmpty(contactId))
                contactId = Caller(ctx);
            var contact = Store.Find("Contact", contactId);
            if (contact == null)
                return Results.NotFound();
            var session = Store.NewRecord();
            session["Id"] = Guid.NewGuid().ToString("N");
            session["ContactId"] = contactId;
            Store.Add("WebSession", session);
            var data = new JsonObject
            {
                ["IframeUrl"] = $"{BaseOf(ctx)}/web/{kind}?contactId={Uri.EscapeDataString(contactId)}",
                ["Cookie"] = new JsonObject { ["Name"] = SessionCookie, ["Value"] = Store.Str(session, "Id") },
            };
            if (kind == "points")
            {
                data["ContactId"] = contactId;
                var user = Store["User"].FirstOrDefault(u => Store.Str(u, "ContactId") == contactId);
                data["JwtToken"] = Tokens.Issue(contactId, Store.Str(user, "Username"), Store.Str(user, "Role") ?? "User");
            }
            var result = new JsonObject { ["Status"] = 200, ["Messages"] = "OK", ["Data"] = data };
            return Results.Content(result.ToJsonString(Store.JsonOptions), "application/json");
        }

        /// <summary>
        /// A simple page for the web views: it greets the contact of the session cookie.
        /// </summary>
        IResult WebPage(HttpContext ctx, string page)
        {
            var sessionId = ctx.Request.Cookies[SessionCookie];
            var session = string.IsNullOrEmpty(sessionId) ? null : Store.Find("WebSession", sessionId);
            var contact = Store.Find("Contact", Store.Str(session, "ContactId") ?? ctx.Request.Query["contactId"].ToString());
            var who = contact == null ? "guest" : WebUtility.HtmlEncode($"{Store.Str(contact, "FirstName")} {Store.Str(contact, "LastName")}".Trim());
            var title = page switch
            {
                "points" => "Exchange points",
                "survey" => "Survey",
                "ploom-site" => "Ploom site",
                _ => WebUtility.HtmlEncode(page),
            };
            var html = new StringBuilder()
                .Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>").Append(title).Append("</title></head><body>")
                .Append("<h1>").Append(title).Append("</h1>")
                .Append("<p>Signed in: ").Append(session != null ? "yes" : "no").Append("</p>")
                .Append("<p>Contact: ").Append(who).Append("</p>");
            if (page == "ploom-site")
                html.Append("<p>Point of sale: ").Append(WebUtility.HtmlEncode(ctx.Request.Query["sourceId"].ToString())).Append("</p>");
            html.Append("</body></html>");
            return Results.Content(html.ToString(), "text/html");
        }

        #endregion

        #region Helpers

        static string BaseOf(HttpContext ctx) => $"{ctx.Request.Scheme}://{ctx.Request.Host}{ctx.Request.PathBase}";

        IResult JsonList(IEnumerable<JsonObject> items)
        {
            var array = new JsonArray();
            lock (Store.SyncRoot)
            {
                foreach (var item in items)
                    array.Add(item.DeepClone());
            }
            return Results.Content(array.ToJsonString(Store.JsonOptions), "application/json");
        }

        /// <summary>
        /// The request's JSON object (properties read case-insensitively), or null.
        /// </summary>
        static async Task<JsonObject> ReadBodyAsync(HttpContext ctx)
        {
            using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
            var text = await reader.ReadToEndAsync();
            if (string.IsNullOrWhiteSpace(text))
                return null;
            try
            {
                return JsonNode.Parse(text, Store.NodeOptions) as JsonObject;
            }
            catch (System.Text.Json.JsonException)
            {
                return null;
            }
        }

        #endregion
    }
}
