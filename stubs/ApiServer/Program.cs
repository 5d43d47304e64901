// Stand-in for the word-library/account/update server that 001_SelvaVia's HttpService calls (its
// address is ApiBaseUri in 001_SelvaVia/App.config). It answers the calls the program makes, keeps
// codes, users, private word libraries, texts and feedback in memory, reads the system word libraries
// from sampledata.json and the version and FTP host from appsettings.json, and serves update files from
// update/ beside it. SMS codes go to the console.
// Start: dotnet run --project stubs/ApiServer -- --urls http://127.0.0.1:5080
using System.Collections.Concurrent;
using System.Text.Encodings.Web;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
builder.Services.ConfigureHttpJsonOptions(o =>
{
    o.SerializerOptions.PropertyNamingPolicy = null;
    o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
});
var app = builder.Build();
var libraries = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "sampledata.json"))).AsArray();
var codes = new ConcurrentDictionary<string, string>();
var users = new ConcurrentDictionary<string, JsonObject>();
var userThesa = new ConcurrentDictionary<string, ConcurrentDictionary<string, string>>();
var texts = new ConcurrentDictionary<string, string>();
var feedback = new ConcurrentQueue<JsonObject>();
var api = app.MapGroup("/api");

// GET calls: answers in the FBHttp envelope; a status of HttpService.error_code_dict means an error.
object Envelope(int status, object data = null) => new { Status = status, Data = data };
object SendCode(string phone)
{
    codes[phone] = Random.Shared.Next(100000, 1000000).ToString();
    Console.WriteLine($"sms code for {phone}: {codes[phone]}");
    return Envelope(200);
}
bool TakeCode(string phone, string code) => codes.TryRemove(new KeyValuePair<string, string>(phone, code));
api.MapGet("/sms/sendlogincode", (string phone_number) => SendCode(phone_number));
api.MapGet("/sms/sendregistercode", (string phone_number) => SendCode(phone_number));
api.MapGet("/user/login", (string phone_number, string code) =>
    !users.TryGetValue(phone_number, out var u) ? Envelope(1008)
    : !TakeCode(phone_number, code) ? Envelope(1007)
    : Envelope(200, u));
api.MapGet("/user/register", (string phone_number, string code) =>
    users.ContainsKey(phone_number) ? Envelope(1010)
    : !TakeCode(phone_number, code) ? Envelope(1007)
    : Envelope(200, users.GetOrAdd(phone_number, p => new JsonObject
    {
        ["number"] = (10001 + users.Count).ToString(),
        ["phone_number"] = p,
        ["information"] = "",
    })));
api.MapGet("/oauth/token", () => Envelope(200, new { token = Guid.NewGuid().ToString("N"), expires_in = "7200", refresh_token = Guid.NewGuid().ToString("N") }));

// POST calls: a JSON body in, a JSON object out.
void Post(string path, Func<JsonObject, object> answer) =>
    api.MapPost(path, async (HttpRequest r) => answer(await JsonNode.ParseAsync(r.Body) as JsonObject ?? new JsonObject()));
Dictionary<string, string> Ok(string msg) => new() { ["resultCode"] = "0", ["msg"] = msg };
Dictionary<string, string> Section(string name) => app.Configuration.GetSection(name).GetChildren().ToDictionary(c => c.Key, c => c.Value);
JsonNode Library(JsonObject b) => libraries.First(l => (string)l["thesaID"] == (string)b["thesaID"]);
string Latest(JsonNode l) => l["entries"].AsArray().Max(e => (long)e["time"]).ToString();
ConcurrentDictionary<string, string> Thesa(JsonObject b) => userThesa.GetOrAdd((string)b["userID"], _ => new());

Post("/BaseInfoApi/getWinVersion", b => Section("WinVersion"));
Post("/BaseInfoApi/getThesaInfo", b => new
{
    thesaInfo = libraries.Where(l => ((string)b["language"]).Split(',').Contains((string)l["thesaLanguage"]) && (int)l["type"] == (int)b["type"])
        .Select(l =>
        {
            var c = l.DeepClone().AsObject();
            c.Remove("entries");
            c.Remove("type");
            c["updateTimespan"] = Latest(l);
            return c;
        }),
});
Post("/BaseInfoApi/getSystemEntry", b => new
{
    entryList = Library(b)["entries"].AsArray().Where(e => (int)e["modifyType"] != 2),
    updateTimespan = Latest(Library(b)),
});
Post("/BaseInfoApi/getUpdateEntry", b => new
{
    entryList = Library(b)["entries"].AsArray().Where(e => (long)e["time"] > (long.TryParse((string)b["updateTimespan"], out var t) ? t : 0)),
    updateTimespan = Latest(Library(b)),
});
Post("/ThesaurusApi/getFtpInfo", b => Section("Ftp"));
Post("/ThesaurusApi/uploadUserThesa", b =>
{
    foreach (var t in b["thesaList"].AsArray())
        Thesa(b)[(string)t["thesaName"]] = (string)t["thesaInfo"];
    return Ok($"{Thesa(b).Count} private word libraries kept");
});
Post("/ThesaurusApi/deleteUserThesa", b =>
{
    foreach (var t in b["thesaList"].AsArray())
        Thesa(b).TryRemove((string)t["thesaName"], out _);
    return Ok($"{Thesa(b).Count} private word libraries kept");
});
Post("/ThesaurusApi/downloadUserThesa", b => new Dictionary<string, string>
{
    ["userThesaurus"] = new JsonObject
    {
        ["thesaInfo"] = "[" + string.Join(",", Thesa(b).Values) + "]",
        ["thesaAddress"] = $"ftp://{Section("Ftp")["ipAddress"]}/upload/",
    }.ToJsonString(),
});
Post("/ThesaurusApi/uploadFeedback", b =>
{
    feedback.Enqueue(b);
    Console.WriteLine($"feedback from {b["userID"]}: {b["title"]} | {b["content"]} | {b["contact"]}");
    return Ok($"感谢反馈（第 {feedback.Count} 条）");
});
Post("/UserApi/logout", b => Ok($"{b["userID"]} signed out"));
Post("/UserApi/updateUserInfo", b =>
{
    var u = users.Values.FirstOrDefault(x => (string)x["number"] == (string)b["userID"]);
    if (u == null) return new Dictionary<string, string> { ["resultCode"] = "1", ["msg"] = "账号无效" };
    u["information"] = b.ToJsonString();
    return Ok("user info saved");
});
Post("/UserApi/uploadTextInfo", b =>
{
    texts[(string)b["userID"]] = b["txtList"]?.ToJsonString() ?? "[]";
    return Ok("texts saved");
});
Post("/UserApi/downloadTextInfo", b => new Dictionary<string, string> { ["txtList"] = texts.GetValueOrDefault((string)b["userID"], "[]") });

// The update popup's check (Server.GetUpdateData): data only when WinVersion's version is newer than the query's.
app.MapGet("/api/input/update", (string version) =>
{
    var v = Section("WinVersion");
    var newer = Version.Parse(v["version"]) > (Version.TryParse(version, out var asked) ? asked : new Version());
    return new
    {
        status = true,
        message = newer ? $"version {v["version"]} is released" : "no newer version",
        code = 200,
        data = newer ? new { UpdateFile = v["updateAddr"], Version = v["version"], Introduction = $"SelvaVia {v["version"]}", InstallFile = Path.GetFileName(v["updateAddr"]) } : null,
    };
});
// The files that both update paths download (WinVersion's updateAddr), from the folder update/ beside the stand-in.
app.MapGet("/update/{name}", (string name) =>
{
    var path = Path.Combine(AppContext.BaseDirectory, "update", name);
    return File.Exists(path) ? Results.File(path, "application/octet-stream") : Results.NotFound();
});

app.Run();
