// Stand-in for the BradaRio REST API server (not served here): POST /token and every endpoint of IIBradaRioService,
// all answers computed from the JSON farm data file given with --data; POST/PUT/DELETE change it and write it back.
// isPaid is always false, except for a company set paid by POST /test/paid/{companyId}, mapped only with --test (the tests).
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

var test = args.Contains("--test");
var builder = WebApplication.CreateBuilder(args.Where(a => a != "--test").ToArray());
builder.WebHost.UseUrls($"http://127.0.0.1:{builder.Configuration["port"] ?? "5080"}");
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
var farm = new Farm(builder.Configuration["data"] ?? "farm.json");
if (int.TryParse(builder.Configuration["parent"], out var parent)) // a test host that starts it: stop with it
    _ = Task.Run(async () => { try { using var p = System.Diagnostics.Process.GetProcessById(parent); await p.WaitForExitAsync(); } catch (ArgumentException) { } Environment.Exit(0); });

app.MapPost("/token", (Func<HttpContext, Task<IResult>>)farm.Token);
void Api(string verb, string pattern, Func<Req, JToken> f) => app.MapMethods(pattern, new[] { verb }, (Func<HttpContext, Task<IResult>>)(c => farm.Handle(c, f)));

Api("GET", "/private/companies", farm.Companies);
Api("GET", "/private/security", r => farm.Security(r));
Api("GET", "/private/animals", farm.AnimalPage);
Api("GET", "/private/animals/linked", farm.LinkedAnimals);
Api("GET", "/animals/{id}", r => farm.AnimalDto(r, farm.AnimalOf(r, r.Int("id"))));
Api("POST", "/private/animals/{id}/linking/{macAddress}", farm.Link);
Api("POST", "/private/animals/{id}/delinking", r => farm.Link(r));
Api("GET", "/private/alerts", farm.Alerts);
Api("GET", "/private/systemstatus", farm.SystemStatus);
Api("GET", "/private/devices/linkable", farm.Linkable);
Api("GET", "/private/animals/{id}/behaviour/activity", farm.Activity);
Api("GET", "/private/animals/{id}/temperatures", farm.Temperatures);
Api("GET", "/private/animals/{id}/behaviour/day", r => farm.Behaviour(r, true));
Api("GET", "/private/animals/{id}/behaviour/hour", r => farm.Behaviour(r, false));
Api("GET", "/private/animals/{id}/events", farm.AnimalEvents);
Api("GET", "/private/animals/{id}/groupEvents", r => farm.GroupEvents(r, (long)farm.AnimalOf(r, r.Int("id"))["groupId"]));
Api("GET", "/private/groups/{groupId}/events", r => farm.GroupEvents(r, r.Int("groupId")));
Api("GET", "/private/nutrition/groupOverview/{groupId}/day", r => farm.Nutrition(r, true));
Api("GET", "/private/nutrition/groupOverview/{groupId}/hour", r => farm.Nutrition(r, false));
Api("GET", "/private/nutrition/behaviorAroundEvent/{eventName}", farm.AroundEvent);
Api("GET", "/private/groups", farm.Groups);
Api("GET", "/groups", farm.PhysicalGroups);
Api("GET", "/private/settings", farm.Settings);
Api("GET", "/private/notificationsettings", farm.NotificationSettings);
Api("POST", "/private/notificationsettings", farm.NotificationSettings);
Api("PUT", "/private/notificationsettings/{installationId}", farm.NotificationSettings);
Api("DELETE", "/private/notificationsettings/{installationId}", farm.NotificationSettings);
Api("GET", "/private/fmc/commands/betweenDates", farm.FmcCommands);
Api("POST", "/private/fmc/commands", farm.FmcCommands);
Api("POST", "/private/fmc/actionlog", farm.FmcActionLog);
Api("GET", "/private/fmc/reasons", farm.FmcReasons);
Api("POST", "/private/fmc/reasons", farm.FmcReasons);
Api("DELETE", "/private/fmc/reasons/{id}", farm.FmcReasons);
if (test) Api("POST", "/test/paid/{companyId}", farm.SetPaid);
app.Run();

class ApiError : Exception
{
    public int Status;
    public ApiError(int status, string message) : base(message) => Status = status;
}

class Req
{
    public HttpContext Http;
    public JObject User, Company, Data;
    public JToken Body;
    public string Cid => (string)Company["identifier"];
    public string Q(string name) => Http.Request.Query.TryGetValue(name, out var v) ? v.ToString() : null;
    public string Route(string name) => Http.Request.RouteValues[name]?.ToString();
    public long Int(string name) => long.TryParse(Route(name) ?? Q(name), out var v) ? v : throw new ApiError(400, $"Bad {name}");
    public JArray A(string name) => Data[name] as JArray ?? (JArray)(Data[name] = new JArray());
    public IEnumerable<JObject> Own(string name) => A(name).OfType<JObject>().Where(x => (string)x["company"] == Cid);
    public DateTime? Date(string name) => Farm.T(Q(name), name.StartsWith("end") || name.EndsWith("Before"));
    public bool In(JToken t, string start = "startDate", string end = "endDate")
    {
        var d = Farm.T(t).Value;
        return (Date(start) is not DateTime s || d >= s) && (Date(end) is not DateTime e || d < e);
    }
}

class Farm
{
    readonly string _path;
    readonly JObject _data;
    readonly Dictionary<string, (string User, DateTime Expires)> _tokens = new();
    readonly HashSet<string> _paid = new(); // companies a test's call set paid: in memory only, never in the data file

    public Farm(string path)
    {
        _path = path;
        using var reader = new JsonTextReader(File.OpenText(path)) { DateParseHandling = DateParseHandling.None };
        _data = JObject.Load(reader);
    }

    public static DateTime? T(JToken t, bool endOfDay = false)
    {
        var s = t?.Type == JTokenType.Null ? null : (string)t;
        if (string.IsNullOrWhiteSpace(s)) return null;
        var d = DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        return endOfDay && !s.Contains('T') && !s.Contains(':') ? d.AddDays(1) : d;
    }

    static string Iso(DateTime d) => d.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
    static JObject Obj(params (string Key, object Value)[] p) => new(p.Select(x => new JProperty(x.Key, x.Value)));
    static IResult Json(int status, JToken body) => Results.Content(body?.ToString(Formatting.None) ?? "", "application/json", null, status);

    void Save() => File.WriteAllText(_path, Fmt(_data, 0) + "\n");

    static string Fmt(JToken t, int indent)
    {
        var compact = t.ToString(Formatting.None);
        if (t is not JContainer || compact.Length + indent <= 140) return compact;
        var pad = new string(' ', 2 * indent + 2);
        var items = t is JObject o ? o.Properties().Select(p => pad + JsonConvert.ToString(p.Name) + ": " + Fmt(p.Value, indent + 1)) : t.Select(x => pad + Fmt(x, indent + 1));
        return (t is JObject ? "{\n" : "[\n") + string.Join(",\n", items) + "\n" + new string(' ', 2 * indent) + (t is JObject ? "}" : "]");
    }

    public async Task<IResult> Token(HttpContext c)
    {
        if (!c.Request.HasFormContentType) return Json(400, Obj(("error", "invalid_request"), ("error_description", "Form content expected.")));
        var f = await c.Request.ReadFormAsync();
        lock (_data)
        {
            if (f["grant_type"] != "password") return Json(400, Obj(("error", "unsupported_grant_type"), ("error_description", "Only the password grant is supported.")));
            var user = _data["users"].FirstOrDefault(u => (string)u["userName"] == f["username"] && (string)u["password"] == f["password"]);
            if (user == null) return Json(400, Obj(("error", "invalid_grant"), ("error_description", "The user name or password is incorrect.")));
            var seconds = (int?)_data["tokenLifetimeSeconds"] ?? 86400;
            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = ((string)user["userName"], DateTime.UtcNow.AddSeconds(seconds));
            return Json(200, Obj(("access_token", token), ("token_type", "bearer"), ("expires_in", seconds), ("userName", (string)user["userName"])));
        }
    }

    public async Task<IResult> Handle(HttpContext c, Func<Req, JToken> f)
    {
        var text = await new StreamReader(c.Request.Body).ReadToEndAsync();
        lock (_data)
        {
            try
            {
                var auth = c.Request.Headers.Authorization.ToString();
                if (!auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) || !_tokens.TryGetValue(auth[7..].Trim(), out var t) || t.Expires < DateTime.UtcNow)
                    return Json(401, Obj(("message", "Authorization has been denied for this request.")));
                var r = new Req { Http = c, Data = _data, Body = text.Length > 0 ? JToken.Parse(text) : null };
                r.User = r.A("users").OfType<JObject>().First(u => (string)u["userName"] == t.User);
                var ids = r.User["companies"].Values<string>().ToList();
                var cid = c.Request.Headers["Company-Id"].FirstOrDefault() ?? r.Q("companyId") ?? ids.FirstOrDefault();
                if (cid != null && !ids.Contains(cid)) return Json(403, Obj(("message", $"No access to company {cid}.")));
                r.Company = r.A("companies").OfType<JObject>().FirstOrDefault(x => (string)x["identifier"] == cid) ?? Obj(("identifier", cid));
                var result = f(r);
                if (c.Request.Method != "GET") Save();
                return Json(200, result);
            }
            catch (ApiError e)
            {
                return Json(e.Status, Obj(("message", e.Message)));
            }
        }
    }

    static JObject Page(Req r, string name, IEnumerable<JToken> all)
    {
        var list = all.ToList();
        var page = int.TryParse(r.Q("page"), out var p) ? Math.Max(p, 0) : 0;
        var size = int.TryParse(r.Q("pagesize"), out var s) && s > 0 ? s : Math.Max(list.Count, 1);
        return Obj(("total", list.Count), ("page", page), ("pageSize", size), (name, new JArray(list.Skip(page * size).Take(size))));
    }

    // A trailing * asks for fields starting with the rest; otherwise a field must contain the filter.
    static bool Match(Req r, params JToken[] fields)
    {
        var f = r.Q("filter");
        if (string.IsNullOrEmpty(f)) return true;
        var prefix = f.EndsWith('*');
        f = f.TrimEnd('*');
        return fields.Any(x => x?.ToString() is string v && (prefix ? v.StartsWith(f, StringComparison.OrdinalIgnoreCase) : v.Contains(f, StringComparison.OrdinalIgnoreCase)));
    }

    public JToken Companies(Req r)
    {
        var ids = r.User["companies"].Values<string>().ToList();
        var list = r.A("companies").OfType<JObject>().Where(x => ids.Contains((string)x["identifier"]))
            .Select(x => new JObject(x.Properties().Where(p => p.Name is not ("alertExpirationPeriod" or "cowDataSource"))));
        return Obj(("total", list.Count()), ("companies", new JArray(list)));
    }

    public JObject Security(Req r)
    {
        var s = r.A("security").OfType<JObject>().FirstOrDefault(x => (string)x["user"] == (string)r.User["userName"] && (string)x["company"] == r.Cid);
        return Obj(("permissions", s?["permissions"] ?? new JArray()), ("modules", s?["modules"] ?? new JArray()), ("isPaid", _paid.Contains(r.Cid)));
    }

    public JToken SetPaid(Req r)
    {
        if (r.Q("paid") != "false") _paid.Add(r.Route("companyId"));
        else _paid.Remove(r.Route("companyId"));
        return Security(r);
    }

    public JObject AnimalOf(Req r, long id) =>
        r.Own("animals").FirstOrDefault(a => (long)a["id"] == id) ?? throw new ApiError(404, $"Animal {id} not found");

    JObject GroupOf(Req r, JToken id) => r.Own("groups").FirstOrDefault(g => g["id"].ToString() == id?.ToString());

    public JObject AnimalDto(Req r, JObject a)
    {
        var o = new JObject(a.Properties().Where(p => p.Name != "company"));
        var now = DateTime.UtcNow;
        var lactation = (int?)a["lactationNr"] ?? 0;
        var dry = T(a["dryOffDate"]) != null;
        var alert = AlertOf(r, (long)a["id"]);
        o["isCow"] = lactation > 0;
        o["isDry"] = dry;
        o["daysInLactation"] = lactation > 0 && !dry && T(a["calvingDate"]) is DateTime cd ? (int)(now - cd).TotalDays : null;
        o["daysToCalving"] = T(a["expectedCalvingDate"]) is DateTime ec ? (int)Math.Ceiling((ec - now).TotalDays) : null;
        o["ageInDays"] = T(a["birthDate"]) is DateTime bd ? (int)(now - bd).TotalDays : null;
        o["deviceIdentifier"] = a["macAddress"];
        o["isLinked"] = !string.IsNullOrEmpty((string)a["macAddress"]);
        o["actualLocation"] = GroupOf(r, a["groupId"])?["name"];
        o["companyId"] = r.A("companies").IndexOf(r.Company) + 1; // the app reads a number: the company's position
        o["organization"] = Obj(("name", r.Company["name"]));
        o["heatLevel"] = alert?["heatLevel"] ?? "Normal";
        o["healthLevel"] = alert?["healthLevel"] ?? "Normal";
        return o;
    }

    public JToken AnimalPage(Req r) =>
        Page(r, "animals", r.Own("animals").Where(a => r.Date("modifiedSince") is not DateTime m || T(a["modified"]) >= m).Select(a => AnimalDto(r, a)));

    public JToken LinkedAnimals(Req r) =>
        Page(r, "linkedAnimals", r.Own("animals").Where(a => !string.IsNullOrEmpty((string)a["macAddress"]) && Match(r, a["animalNr"], a["regNr"], a["macAddress"]))
            .Select(a => Obj(("id", a["id"]), ("animalNr", a["animalNr"]), ("animalStatus", a["animalStatus"] ?? 0), ("regNr", a["regNr"]), ("macAddress", a["macAddress"]))));

    public JToken Link(Req r)
    {
        var a = AnimalOf(r, r.Int("id"));
        var mac = r.Route("macAddress");
        if (mac != null)
        {
            if (!LinkableDevices(r).Any(d => string.Equals((string)d["macAddress"], mac, StringComparison.OrdinalIgnoreCase)))
                throw new ApiError(400, $"Sensor {mac} is not linkable");
            mac = (string)r.Own("devices").First(d => string.Equals((string)d["macAddress"], mac, StringComparison.OrdinalIgnoreCase))["macAddress"];
        }
        else if (string.IsNullOrEmpty((string)a["macAddress"])) throw new ApiError(400, $"Animal {a["id"]} is not linked");
        a["macAddress"] = mac;
        a["modified"] = Iso(DateTime.UtcNow);
        return AnimalDto(r, a);
    }

    IEnumerable<JObject> LinkableDevices(Req r)
    {
        var linked = r.Own("animals").Select(a => ((string)a["macAddress"])?.ToLowerInvariant()).ToHashSet();
        return r.Own("devices").Where(d => (string)d["deviceType"] == "Ruminact" && !linked.Contains(((string)d["macAddress"])?.ToLowerInvariant()));
    }

    public JToken Linkable(Req r) =>
        Page(r, "linkableDevices", LinkableDevices(r).Where(d => Match(r, d["macAddress"])).Select(d => Obj(("id", d["id"]), ("macAddress", d["macAddress"]))));

    JObject AlertOf(Req r, long id)
    {
        var all = r.A("alerts").Where(x => (long)x["animalId"] == id).OrderBy(x => T(x["time"])).ToList();
        if (all.Count == 0) return null;
        var heat = all.LastOrDefault(x => (string)x["type"] == "heat");
        var health = all.LastOrDefault(x => (string)x["type"] == "health");
        return Obj(("animalId", id), ("latestAlertDateTime", all[^1]["time"]),
            ("latestHeatAlertDateTime", heat?["time"]), ("latestHeatAlertDuration", heat?["duration"]), ("latestHeatAlertValue", heat?["value"]),
            ("latestHeatAlertMaxValue", heat?["maxValue"]), ("heatLevel", heat?["level"] ?? "Normal"),
            ("latestHealthAlertDateTime", health?["time"]), ("latestHealthAlertDuration", health?["duration"]), ("healthLevel", health?["level"] ?? "Normal"),
            ("temperatureWarning", health?["temperatureWarning"] ?? false), ("recentGroupChangeInHeatAlert", heat?["groupChange"] ?? false),
            ("recentGroupChangeHealthAlert", health?["groupChange"] ?? false), ("alertInterval", all[^1]["interval"]));
    }

    public JToken Alerts(Req r)
    {
        var p = Page(r, "alerts", r.Own("animals").Select(a => AlertOf(r, (long)a["id"])).Where(x => x != null));
        p["expirationPeriod"] = r.Company["alertExpirationPeriod"] ?? 0;
        return p;
    }

    public JToken SystemStatus(Req r)
    {
        var animals = r.Own("animals").ToList();
        var devices = r.Own("devices").Where(d => r.Date("modifiedSince") is not DateTime m || T(d["modified"]) >= m).Select(d =>
        {
            var o = new JObject(d.Properties().Where(p => p.Name != "company"));
            var a = animals.FirstOrDefault(x => string.Equals((string)x["macAddress"], (string)d["macAddress"], StringComparison.OrdinalIgnoreCase));
            o["parentDeviceId"] = d["parentDeviceId"]?.ToString();
            o["animal"] = a == null ? null : AnimalDto(r, a);
            return o;
        });
        var dto = Page(r, "results", devices);
        dto["count"] = dto["total"];
        var last = r.Own("devices").Select(d => T(d["lastCommunication"])).Max();
        var data = animals.SelectMany(a => Series(r, (long)a["id"], "activity").Concat(Series(r, (long)a["id"], "temperature"))).Select(x => T(x[0])).Max();
        return Obj(("lastCommunication", last == null ? null : Iso(last.Value)), ("cowDataDate", data == null ? null : Iso(data.Value)),
            ("cowDataSource", r.Company["cowDataSource"]), ("devicesDto", dto));
    }

    IEnumerable<JArray> Series(Req r, long id, string kind) =>
        (r.Data["measurements"]?[id.ToString()]?[kind] as JArray ?? new JArray()).OfType<JArray>();

    static JObject Tv(JToken time, JToken value) => Obj(("time", time), ("value", value));

    public JToken Activity(Req r)
    {
        var rows = Series(r, AnimalId(r), "activity").Where(x => r.In(x[0])).ToList();
        return Obj(("totalActive", rows.Count), ("totalHeat", rows.Count), ("totalRuminating", rows.Count),
            ("active", new JArray(rows.Select(x => Tv(x[0], x[1])))), ("heat", new JArray(rows.Select(x => Tv(x[0], x[2])))),
            ("rumination", new JArray(rows.Select(x => Tv(x[0], x[3])))));
    }

    long AnimalId(Req r) => (long)AnimalOf(r, r.Int("id"))["id"];

    public JToken Temperatures(Req r)
    {
        var a = AnimalOf(r, r.Int("id"));
        var own = Series(r, (long)a["id"], "temperature").Where(x => r.In(x[0])).Select(x => Tv(x[0], x[1])).ToList();
        var group = r.Own("animals").Where(x => x["groupId"]?.ToString() == a["groupId"]?.ToString())
            .SelectMany(x => Series(r, (long)x["id"], "temperature")).Where(x => r.In(x[0]))
            .GroupBy(x => T(x[0]).Value).OrderBy(g => g.Key).Select(g => Tv(Iso(g.Key), Math.Round(g.Average(x => (double)x[1]), 2))).ToList();
        return Obj(("totalAnimalTemperatures", own.Count), ("totalGroupTemperatures", group.Count),
            ("animalTemperatures", new JArray(own)), ("groupTemperatures", new JArray(group)));
    }

    static readonly string[] Kinds = { "ruminating", "eating", "notActive", "active", "highActive" };

    // Behaviour rows [time, ruminating, eating, notActive, active, highActive] in minutes, per day (summed) or as stored.
    IEnumerable<(DateTime Time, double[] V)> BehaviourRows(Req r, long id, bool perDay) =>
        Series(r, id, "behaviour").Select(x => (Time: T(x[0]).Value, V: Kinds.Select((_, i) => (double)x[i + 1]).ToArray()))
            .GroupBy(x => perDay ? x.Time.Date : x.Time).Select(g => (g.Key, Kinds.Select((_, i) => g.Sum(x => x.V[i])).ToArray()));

    static JObject BehaviourDto(string key, JToken keyValue, double[] v, bool feed)
    {
        var o = Obj((key, keyValue));
        for (var i = 0; i < Kinds.Length; i++) o[Kinds[i]] = Math.Round(v[i], 2);
        if (feed) o["feedfactor"] = v[0] > 0 ? Math.Round(v[1] / v[0], 2) : 0;
        return o;
    }

    // A cow's behaviour as percent of each row's minutes (the app stacks it on a 0-100 % axis).
    public JToken Behaviour(Req r, bool perDay)
    {
        var rows = BehaviourRows(r, AnimalId(r), perDay).Where(x => r.In(Iso(x.Time))).OrderBy(x => x.Time).Select(x => BehaviourDto("time", Iso(x.Time), x.V.Select(v => v * 100 / Math.Max(x.V.Sum(), 1)).ToArray(), false)).ToList();
        return Obj(("total", rows.Count), ("behaviour", new JArray(rows)));
    }

    IEnumerable<JObject> GroupAnimals(Req r, long groupId)
    {
        var ids = r.Own("groups").Where(g => (long)g["id"] == groupId || (long?)g["parentId"] == groupId).Select(g => (long)g["id"]).ToHashSet();
        return r.Own("animals").Where(a => a["groupId"] != null && ids.Contains((long)a["groupId"]));
    }

    static double[] Average(IEnumerable<double[]> rows) => Kinds.Select((_, i) => rows.Average(v => v[i])).ToArray();

    public JToken Nutrition(Req r, bool perDay)
    {
        if (GroupOf(r, r.Int("groupId")) == null) throw new ApiError(404, "Group not found");
        var animals = GroupAnimals(r, r.Int("groupId")).ToList();
        var rows = animals.SelectMany(a => BehaviourRows(r, (long)a["id"], perDay)).Where(x => r.In(Iso(x.Time)))
            .GroupBy(x => x.Time).OrderBy(g => g.Key).Select(g => BehaviourDto("time", Iso(g.Key), Average(g.Select(x => x.V)), true)).ToList();
        return Obj(("total", rows.Count), ("numberOfCowsInGroup", animals.Count), ("groupOverviews", new JArray(rows)));
    }

    public JToken AroundEvent(Req r)
    {
        var name = r.Route("eventName");
        var events = r.A("events").Where(e => e["animalId"] != null && string.Equals((string)e["name"], name, StringComparison.OrdinalIgnoreCase) && r.In(e["date"]))
            .Where(e => r.Own("animals").Any(a => (long)a["id"] == (long)e["animalId"])).ToList();
        var rows = events.SelectMany(e => BehaviourRows(r, (long)e["animalId"], true).Select(x => (Day: (x.Time - T(e["date"]).Value.Date).Days, x.V)))
            .GroupBy(x => x.Day).OrderBy(g => g.Key).Select(g => BehaviourDto("daysAfterEvent", g.Key, Average(g.Select(x => x.V)), true)).ToList();
        return Obj(("total", rows.Count), ("behaviorsAroundEvent", new JArray(rows)));
    }

    public JToken AnimalEvents(Req r)
    {
        var id = AnimalId(r);
        var list = r.A("events").Where(e => (long?)e["animalId"] == id && r.In(e["date"])).OrderBy(e => T(e["date"]))
            .Select(e => Obj(("date", e["date"]), ("name", e["name"]), ("result", e["result"]), ("remark", e["remark"]), ("sireName", e["sireName"]))).ToList();
        return Obj(("total", list.Count), ("cowEvents", new JArray(list)));
    }

    public JToken GroupEvents(Req r, long groupId)
    {
        var g = GroupOf(r, groupId) ?? throw new ApiError(404, "Group not found");
        var ids = new[] { g["id"]?.ToString(), g["parentId"]?.ToString() };
        var list = r.A("events").Where(e => e["groupId"] != null && ids.Contains(e["groupId"].ToString()) && r.In(e["date"])).OrderBy(e => T(e["date"]))
            .Select(e => Obj(("date", e["date"]), ("event", e["name"]))).ToList();
        return Obj(("total", list.Count), ("groupEvents", new JArray(list)));
    }

    JObject GroupDto(Req r, JObject g) =>
        Obj(("id", g["id"]), ("name", g["name"]), ("groupLabel", (string)g["label"] ?? (string)g["name"]), ("parentId", g["parentId"]),
            ("animals", new JArray(GroupAnimals(r, (long)g["id"]).Select(a => AnimalDto(r, a)))));

    public JToken Groups(Req r) => new JArray(r.Own("groups").Select(g => GroupDto(r, g)));

    public JToken PhysicalGroups(Req r)
    {
        var all = r.Own("groups").ToList();
        var list = all.Where(g => g["parentId"] == null || g["parentId"].Type == JTokenType.Null).Select(g => Obj(("id", g["id"]), ("name", g["name"]),
            ("isVisibleViaMobileApp", g["visible"] ?? true), ("nutritionGroups", new JArray(all.Where(c => (long?)c["parentId"] == (long)g["id"]).Select(c => GroupDto(r, c)))))).ToList();
        return Obj(("total", list.Count), ("groups", new JArray(list)));
    }

    public JToken Settings(Req r)
    {
        var list = r.Own("settings").Where(s => s["user"] == null || (string)s["user"] == (string)r.User["userName"]).GroupBy(s => (string)s["category"])
            .Select(g => Obj(("name", g.Key), ("total", g.Count()), ("settings", new JArray(g.Select(s => Obj(("type", s["type"]), ("value", s["value"]))))))).ToList();
        return Obj(("total", list.Count), ("categories", new JArray(list)));
    }

    public JToken NotificationSettings(Req r)
    {
        var user = (string)r.User["userName"];
        var mine = r.Own("notificationSettings").Where(n => (string)n["user"] == user).ToList();
        JObject Dto(JObject n) => new(n.Properties().Where(p => p.Name is not ("company" or "user")));
        var id = r.Route("installationId");
        var found = mine.FirstOrDefault(n => id != null && (id == (string)n["azureInstallationId"] || id == (string)n["installationId"] || id == (string)n["serverId"]));
        switch (r.Http.Request.Method)
        {
            case "GET": return new JArray(mine.Select(Dto));
            case "DELETE": (found ?? throw new ApiError(404, "Notification settings not found")).Remove(); return null;
        }
        var body = r.Body as JObject ?? throw new ApiError(400, "Body expected");
        body["company"] = r.Cid;
        body["user"] = user;
        if (r.Http.Request.Method == "PUT")
        {
            body["serverId"] = (found ?? throw new ApiError(404, "Notification settings not found"))["serverId"];
            found.Replace(body);
            return null;
        }
        if (!Guid.TryParse((string)body["serverId"], out var g) || g == Guid.Empty) body["serverId"] = Guid.NewGuid().ToString();
        r.A("notificationSettings").Add(body);
        return Dto(body);
    }

    public JToken FmcCommands(Req r)
    {
        if (r.Http.Request.Method == "GET")
            return new JArray(r.Own("fmcCommands").Where(c => T(c["startAt"]) <= (r.Date("activeBefore") ?? DateTime.MaxValue)
                    && T(c["startAt"]).Value.AddMinutes((int?)c["duration"] ?? 0) >= (r.Date("activeAfter") ?? DateTime.MinValue))
                .Select(c => new JObject(c.Properties().Where(p => p.Name != "company"))));
        var next = r.A("fmcCommands").Select(c => (int?)c["commandId"] ?? 0).DefaultIfEmpty().Max();
        foreach (JObject c in (r.Body as JArray ?? throw new ApiError(400, "List expected")).ToList())
        {
            if (!r.Own("devices").Any(d => string.Equals((string)d["macAddress"], (string)c["macAddress"], StringComparison.OrdinalIgnoreCase)))
                throw new ApiError(400, $"Unknown sensor {c["macAddress"]}");
            c["commandId"] = ++next;
            c["company"] = r.Cid;
            c["confirmedAt"] = null;
            c["error"] = null;
            r.A("fmcCommands").Add(c);
        }
        return null;
    }

    public JToken FmcActionLog(Req r)
    {
        foreach (JObject e in (r.Body as JArray ?? throw new ApiError(400, "List expected")).ToList())
        {
            var c = r.Own("fmcCommands").FirstOrDefault(x => (int?)x["commandId"] == (int?)e["commandId"]) ?? throw new ApiError(400, $"Unknown command {e["commandId"]}");
            e["company"] = r.Cid;
            r.A("fmcActionLog").Add(e);
            c["confirmedAt"] = (string)e["action"] == "Undo" ? null : e["timeStamp"];
        }
        return null;
    }

    public JToken FmcReasons(Req r)
    {
        JObject Dto(JObject x) => Obj(("id", x["id"]), ("reason", x["reason"]));
        switch (r.Http.Request.Method)
        {
            case "GET": return new JArray(r.Own("fmcReasons").Select(Dto));
            case "DELETE": (r.Own("fmcReasons").FirstOrDefault(x => (long)x["id"] == r.Int("id")) ?? throw new ApiError(404, "Reason not found")).Remove(); return null;
        }
        var reason = r.Q("reason") ?? (string)r.Body?["reason"] ?? throw new ApiError(400, "reason expected");
        var o = Obj(("id", r.A("fmcReasons").Select(x => (long)x["id"]).DefaultIfEmpty().Max() + 1), ("reason", reason), ("company", r.Cid));
        r.A("fmcReasons").Add(o);
        return Dto(o);
    }
}
