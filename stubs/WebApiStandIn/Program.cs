// STAND-IN, not the maker's web service: a small in-memory web API that answers every path the
// service tool calls over http:// (sign-in, accounts, firmware catalogue and files, beta codes,
// update log, fault reports with feedback and complaints, FAQ, order log, Pelnenix records,
// product lookups). It keeps its state in memory, seeded from seed.json, and routes by path only,
// so the program reaches it unchanged through http_proxy=http://127.0.0.1:5080.
// Start: dotnet run --project stubs/WebApiStandIn -- --urls http://127.0.0.1:5080
// The e-mail codes it would send are kept in an outbox: GET /outbox/{email}.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")))!;
var gate = new object();
const string FileHost = "http://files.dalvofen.example/files/";

static string Md5(string text) =>
    Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));

// A node's member by name, whatever its case.
static JsonNode Get(JsonNode node, string name) =>
    node is JsonObject o ? o.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value : null;
static string Str(JsonNode node, string name) => Get(node, name)?.ToString();

static async Task<JsonNode> Body(HttpRequest request) =>
    JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()) ?? new JsonObject();

// A small firmware image computed from its name, so a download can be checked against it.
static byte[] Image(string name, int size) =>
    Enumerable.Range(0, size).Select(i => (byte)(name[i % name.Length] + i)).ToArray();

static DateTime Day(string text) => DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture);

var companies = seed["companies"]!.AsArray().Select(c => c!.AsObject()).ToList();
var accounts = seed["accounts"]!.AsArray().Select(a => new Account
{
    Id = Guid.NewGuid(),
    UserName = Str(a, "userName"),
    PasswordMd5 = Md5(Str(a, "password")),
    Category = Str(a, "category"),
    CompanyId = Guid.Parse(Str(companies[(int)a!["company"]!], "id")),
    State = (int)a["state"]!,
    RealName = Str(a, "realName"),
}).ToList();
var tokens = new Dictionary<string, Account>();
var outbox = new Dictionary<string, string>();
var updateLog = new List<(Guid company, JsonNode entry)>();
var reports = new List<JsonObject>();
var feedback = new List<JsonObject>();
var bikeModels = new List<JsonObject>();
var productionLogs = new List<JsonObject>();

Account Caller(HttpRequest request)
{
    var header = request.Headers.Authorization.ToString();
    lock (gate)
        return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) && tokens.TryGetValue(header[7..].Trim(), out var a) ? a : null;
}

object UserData(Account a)
{
    var company = companies.First(c => Str(c, "id") == a.CompanyId.ToString());
    return new
    {
        id = a.Id, userName = a.UserName, name = a.RealName, passWord = a.PasswordMd5,
        userCategoryId = Guid.Empty, userPermissionId = Guid.Empty, companyId = a.CompanyId, state = a.State,
        userAddTime = a.Added, addUserId = Guid.Empty, userCategoryName = a.Category,
        companyName = Str(company, "companyName"), companySn = Str(company, "companySn"),
        userCategory = new { id = Guid.Empty, userCategoryName = a.Category, addTime = a.Added },
        company = new { id = a.CompanyId, companyName = Str(company, "companyName"), companySn = Str(company, "companySn") },
    };
}

var unauthorized = Results.Json(new { success = false, message = "unauthorized" }, statusCode: 401);
var notFound = (string message) => Results.Json(new { success = false, message }, statusCode: 404);

// ---- accounts ----
app.MapPost("/api/desktopapp/user", async (HttpRequest request) =>
{
    var body = await Body(request);
    string user = Str(body, "UserName"), pass = Str(body, "Password");
    lock (gate)
    {
        if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pass) || accounts.Any(a => a.UserName == user))
            return Results.Json(new { success = false, data = (object)null, message = "user exists" });
        var account = new Account
        {
            Id = Guid.NewGuid(), UserName = user, PasswordMd5 = Md5(pass), Category = "saleAfter",
            CompanyId = Guid.Parse(Str(companies[0], "id")), State = 1, RealName = Str(body, "RealName"),
        };
        accounts.Add(account);
        return Results.Json(new { success = true, data = new { account.Id, account.UserName }, message = "under review" });
    }
});

app.MapPost("/api/login/accounts", async (HttpRequest request) =>
{
    var body = await Body(request);
    string user = Str(body, "UserName"), pass = Str(body, "Password") ?? "";
    lock (gate)
    {
        var account = accounts.FirstOrDefault(a => a.UserName == user && a.PasswordMd5 == Md5(pass));
        if (account == null) return notFound("用户名或密码错误");
        if (account.State == 1) return notFound("账户正在审核中");
        if (account.State == 2) return notFound("账户已被禁用");
        if (account.State == 3)
            return Results.Json(new { success = false, message = "没有完成学习考核", data = new { userid = account.Id } }, statusCode: 404);
        var token = Guid.NewGuid().ToString("N");
        tokens[token] = account;
        return Results.Json(new { success = true, token });
    }
});

app.MapGet("/api/user", (HttpRequest request) =>
    Caller(request) is { } a ? Results.Json(new { success = true, data = UserData(a) }) : unauthorized);

app.MapMethods("/api/usersPassword/{id}", new[] { "PATCH" }, async (HttpRequest request, Guid id) =>
{
    var caller = Caller(request);
    if (caller == null || caller.Id != id) return unauthorized;
    var value = Str((await Body(request)).AsArray().FirstOrDefault(), "value");
    if (string.IsNullOrEmpty(value)) return Results.BadRequest();
    lock (gate) caller.PasswordMd5 = Md5(value);
    return Results.NoContent();
});

app.MapPost("/api/emailCode/{email}", (string email) =>
{
    lock (gate)
    {
        if (!accounts.Any(a => a.UserName == email)) return notFound("email not found");
        outbox[email] = Random.Shared.Next(100000, 999999).ToString();
        Console.WriteLine($"mail to {email}: code {outbox[email]}");
        return Results.Json(new { success = true, data = (object)null });
    }
});

app.MapGet("/outbox/{email}", (string email) =>
{
    lock (gate) return outbox.TryGetValue(email, out var code) ? Results.Text(code) : Results.NotFound();
});

app.MapMethods("/api/findChangeMyPassword/{code}/{email}", new[] { "PATCH" }, async (HttpRequest request, string code, string email) =>
{
    var value = Str((await Body(request)).AsArray().FirstOrDefault(), "value");
    lock (gate)
    {
        var account = accounts.FirstOrDefault(a => a.UserName == email);
        if (account == null || !outbox.TryGetValue(email, out var sent) || sent != code || string.IsNullOrEmpty(value))
            return notFound("invalid verify code");
        outbox.Remove(email);
        account.PasswordMd5 = Md5(value);
        return Results.Json(new { success = true, data = (object)null, message = "changed" });
    }
});

// ---- firmware ----
app.MapGet("/api/firmwares/{model}/{customer}/{bike}", (HttpRequest request, string model, string customer, string bike) =>
{
    if (Caller(request) == null) return unauthorized;
    static bool Lists(JsonNode f, string name, string value) => Str(f, name).Split(',').Contains(value);
    var list = seed["firmwares"]!.AsArray()
        .Select((f, i) => (f, i))
        .Where(x => Str(x.f, "models").Replace("&", "_").Replace(" ", "") == model && Lists(x.f, "customerCodes", customer) && Lists(x.f, "bikeCodes", bike))
        .Select(x => new
        {
            id = $"fw{x.i}", models = Str(x.f, "models"), customerCodes = Str(x.f, "customerCodes"), bikeCodes = Str(x.f, "bikeCodes"),
            firmwareVer = Str(x.f, "firmwareVer"), firmwareUrl = $"{FileHost}fw{x.i}.bin",
            productCategoryName = Str(x.f, "productCategoryName"), productCategoryId = Str(x.f, "productCategoryName"), stingOne = "",
        });
    return Results.Json(new { success = true, data = list });
});

app.MapGet("/files/{name}", (string name) =>
{
    var stem = Path.GetFileNameWithoutExtension(name);
    var firmwares = seed["firmwares"]!.AsArray();
    var betas = seed["betaCodes"]!.AsArray();
    if (stem.StartsWith("fw") && int.TryParse(stem[2..], out int i) && i < firmwares.Count)
        return Results.Bytes(Image(stem, (int)firmwares[i]!["size"]!), "application/octet-stream");
    if (betas.FirstOrDefault(b => Str(b, "code") == stem) is { } beta)
        return Results.Bytes(Image(stem, (int)beta["size"]!), "application/octet-stream");
    if (seed["motorConfigFiles"]!.AsArray().FirstOrDefault(c => Str(c, "sn") == stem) is { } config)
        return Results.Text(Str(config, "text"));
    return Results.NotFound();
});

app.MapGet("/api/firTest/motorConfigFile/{sn}", (HttpRequest request, string sn) =>
{
    if (Caller(request) == null) return unauthorized;
    var config = seed["motorConfigFiles"]!.AsArray().FirstOrDefault(c => Str(c, "sn") == sn);
    if (config == null) return notFound("configuration file not found");
    return Results.Json(new { success = true, data = new { id = sn, firTestName = sn, firNumber = sn, addTime = DateTime.Now, timeOut = DateTime.Now, reserveOne = $"{FileHost}{sn}.txt" } });
});

app.MapGet("/api/firTest/{code}/{model}", (HttpRequest request, string code, string model) =>
{
    if (Caller(request) == null) return unauthorized;
    var beta = seed["betaCodes"]!.AsArray().FirstOrDefault(b => Str(b, "code") == code && Str(b, "model") == model);
    if (beta == null)
        return Results.Json(new { success = false, data = new { errormessage = "Firmware not found", ec = 1 }, message = "not found" });
    var timeOut = DateTime.Parse(Str(beta, "timeOut"));
    if (timeOut < DateTime.Now)
        return Results.Json(new { success = false, data = new { errormessage = "Invitation code expired", ec = 2, timeOut }, message = "expired" });
    return Results.Json(new
    {
        success = true,
        data = new { id = code, firTestName = code, firNumber = Str(beta, "firNumber"), autoModel = model, addTime = DateTime.Now.Date, timeOut, reserveOne = $"{FileHost}{code}.bin", ec = 0 },
    });
});

app.MapPost("/api/unitUpHistory/company/{companyId}", async (HttpRequest request, Guid companyId) =>
{
    if (Caller(request) == null) return unauthorized;
    var entry = await Body(request);
    lock (gate) updateLog.Add((companyId, entry));
    return Results.Json(new { success = true });
});

app.MapGet("/api/unitUpHistory/company/{companyId}/startTime/{start}/endTime/{end}", (HttpRequest request, Guid companyId, string start, string end) =>
{
    if (Caller(request) == null) return unauthorized;
    DateTime from = Day(start), to = Day(end);
    lock (gate)
    {
        var list = updateLog.Where(x => x.company == companyId)
            .Select(x => x.entry)
            .Where(e => DateTime.TryParse(Str(e, "addTime"), out var t) && t >= from && t < to)
            .ToList();
        return Results.Json(new { success = true, data = list });
    }
});

// ---- fault reports ----
app.MapPost("/api/oemErrorReports", async (HttpRequest request) =>
{
    var caller = Caller(request);
    if (caller == null) return unauthorized;
    var report = (await Body(request)).AsObject();
    var id = Guid.NewGuid();
    report["id"] = id.ToString();
    report["addTime"] = DateTime.Now;
    report["addUserId"] ??= caller.Id.ToString();
    report["errorReportSn"] ??= $"R{DateTime.Now:yyyyMMddHHmmss}{reports.Count:D3}";
    lock (gate)
    {
        reports.Add(report);
        feedback.Add(new JsonObject
        {
            ["id"] = Guid.NewGuid().ToString(), ["oemErrorReportId"] = id.ToString(), ["state"] = 0,
            ["oemFeedback"] = $"Received report {Str(report, "errorReportSn")} for {Str(report, "model")} {Str(report, "motorSn")}",
            ["addtime"] = DateTime.Now, ["addUser"] = "service", ["realName"] = "Service desk",
        });
    }
    return Results.Json(new { success = true, data = new { id } });
});

app.MapGet("/api/oemErrorReports/addUser/{userId}", (HttpRequest request, string userId, int current, int pageSize) =>
{
    if (Caller(request) == null) return unauthorized;
    current = Math.Max(1, current);
    pageSize = pageSize <= 0 ? 10 : pageSize;
    lock (gate)
    {
        var mine = reports.Where(r => string.Equals(Str(r, "addUserId"), userId, StringComparison.OrdinalIgnoreCase)).Reverse().ToList();
        var page = mine.Skip((current - 1) * pageSize).Take(pageSize)
            .Select(r => { var copy = r.DeepClone().AsObject(); copy["oemErrorFeedbacks"] = new JsonArray(feedback.Where(f => Str(f, "oemErrorReportId") == Str(r, "id")).Select(f => f.DeepClone()).ToArray()); return copy; })
            .ToList();
        return Results.Json(new { success = true, data = new { list = page, total = mine.Count, pageSize, current } });
    }
});

app.MapGet("/api/oemErrorFeedback/oemErrorReport/{reportId}", (HttpRequest request, string reportId) =>
{
    if (Caller(request) == null) return unauthorized;
    lock (gate) return Results.Json(new { success = true, data = feedback.Where(f => Str(f, "oemErrorReportId") == reportId).ToList() });
});

app.MapPost("/api/complaints", async (HttpRequest request) =>
{
    if (Caller(request) == null) return unauthorized;
    var body = (await Body(request)).AsObject();
    var reportId = Str(body, "OemErrorReportId");
    lock (gate)
    {
        if (!reports.Any(r => Str(r, "id") == reportId)) return notFound("report not found");
        feedback.Add(new JsonObject
        {
            ["id"] = Guid.NewGuid().ToString(), ["oemErrorReportId"] = reportId, ["state"] = 2,
            ["oemFeedback"] = $"Complaint: {Str(body, "ComplaintContent")}", ["addtime"] = DateTime.Now,
            ["addUser"] = Str(body, "UserAccount"), ["realName"] = Str(body, "UserAccount"),
        });
    }
    return Results.Json(new { success = true, data = true });
});

// ---- FAQ, orders, products ----
app.MapGet("/api/troubleshooting/language/{language}", (string language) =>
    Results.Json(new
    {
        success = true,
        data = seed["faq"]!.AsArray().Select((f, i) => (f, i)).Where(x => Str(x.f, "language") == language).Select(x => new
        {
            id = $"faq{x.i}", tittle = Str(x.f, "tittle"), content = Str(x.f, "content"), keyWords = Str(x.f, "keyWords"),
            addTime = DateTime.Today, editTime = DateTime.Today, editUser = "service",
        }),
    }));

app.MapGet("/api/accessoryOrders", (HttpRequest request, string addedBy) =>
{
    if (Caller(request) == null) return unauthorized;
    return Results.Json(new
    {
        success = true,
        data = seed["orders"]!.AsArray().Where(o => Str(o, "addedBy") == addedBy).Select((o, i) =>
        {
            var copy = o!.DeepClone().AsObject();
            copy["id"] = $"order{i}";
            copy["accessoryOrderAddTime"] = DateTime.Today;
            return copy;
        }),
    });
});

app.MapGet("/api/productModels/{model}/{sn}", (HttpRequest request, string model, string sn) =>
{
    if (Caller(request) == null) return unauthorized;
    var product = seed["products"]!.AsArray().FirstOrDefault(p => Str(p, "productModel") == model);
    if (product == null || !product["sns"]!.AsArray().Any(s => s!.ToString() == sn)) return notFound("not authorized");
    return Results.Json(new { success = true, data = new { model, sn } });
});

app.MapGet("/api/productCategories/productModelName/{model}", (HttpRequest request, string model) =>
{
    if (Caller(request) == null) return unauthorized;
    var product = seed["products"]!.AsArray().FirstOrDefault(p => Str(p, "productModel") == model);
    if (product == null) return Results.Json(new { success = false, data = new { message = "not a Dalvofen product" } });
    return Results.Json(new
    {
        success = true,
        data = new
        {
            message = "ok", productCategoryName = Str(product, "productCategoryName"), keyNumName = Str(product, "keyNumName"),
            productModel = model, productBaudRate = (int)product["productBaudRate"]!, isReady = 1,
        },
    });
});

// ---- Pelnenix ----
app.MapPost("/api/thirdPartyEbikeModel/company/{companyId}", async (HttpRequest request, Guid companyId) =>
{
    if (Caller(request) == null) return unauthorized;
    var model = (await Body(request)).AsObject();
    model["id"] = Guid.NewGuid().ToString();
    model["companyId"] = companyId.ToString();
    lock (gate) bikeModels.Add(model);
    return Results.Json(new { success = true, data = model });
});

app.MapDelete("/api/thirdPartyEbikeModel/{id}", (HttpRequest request, string id) =>
{
    if (Caller(request) == null) return unauthorized;
    lock (gate) return bikeModels.RemoveAll(m => Str(m, "id") == id) > 0 ? Results.Json(new { success = true }) : notFound("model not found");
});

app.MapGet("/api/thirdPartyEbikeModel", (HttpRequest request) =>
{
    if (Caller(request) == null) return unauthorized;
    lock (gate) return Results.Json(new { success = true, data = bikeModels.ToList() });
});

app.MapPost("/api/thirdPartyProductionLogs/company/{companyId}", async (HttpRequest request, Guid companyId) =>
{
    if (Caller(request) == null) return unauthorized;
    var log = (await Body(request)).AsObject();
    log["id"] = Guid.NewGuid().ToString();
    log["companyId"] = companyId.ToString();
    lock (gate) productionLogs.Add(log);
    return Results.Json(new { success = true, data = log });
});

app.MapGet("/api/thirdPartyProductionLogs/company/{companyId}/startTime/{start}/endTime/{end}", (HttpRequest request, Guid companyId, string start, string end) =>
{
    if (Caller(request) == null) return unauthorized;
    DateTime from = Day(start), to = Day(end);
    lock (gate)
        return Results.Json(new
        {
            success = true,
            data = productionLogs.Where(l => Str(l, "companyId") == companyId.ToString()
                && DateTime.TryParse(Str(l, "addTime"), out var t) && t >= from && t < to).ToList(),
        });
});

app.Run();

class Account
{
    public Guid Id;
    public string UserName, PasswordMd5, Category, RealName;
    public Guid CompanyId;
    public int State;
    public DateTime Added = DateTime.Now;
}
