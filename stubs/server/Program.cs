// Stand-in of the content service: sign-in, settings, mail, content in every format the client parses, search,
// presets, recently played, website history, playback positions, DRM documents and audio, from the JSON files beside it.
// What it records (tokens, presets, history, positions, removed items, download authorizations, mail) it keeps in the
// state file named by its second argument, written after each request that may change it and read at start.
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http.Extensions;

const string LL = "application/vnd.quadazo.linklist+json", Lib = "https://secure.content-library.example/content/api/";
var data = args.FirstOrDefault() ?? ".";
JsonObject Load(string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(data, file)), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip })!.AsObject();
string Key(string url) { var k = url.Contains("://") ? url[(url.IndexOf("://") + 3)..] : url; return k.Split('?')[0]; }

var users = Load("users.json");
var catalog = Load("catalog.json").ToDictionary(e => Key(e.Key), e => e.Value!.AsObject());
var items = new Dictionary<string, JsonObject>();
var played = new Dictionary<string, JsonObject>();
foreach (var (k, e) in catalog)
{
	if ((string?)(e["body"] as JsonObject)?["playback_position_url"] is string pp)
		played[Key(pp)] = new JsonObject { ["name"] = (string?)e["body"]!["name"], ["url"] = "https://" + k, ["type"] = "category" };
	foreach (var i in e["items"]?.AsArray() ?? new JsonArray())
	{
		var u = Key((string)i!["url"]!);
		if (!catalog.ContainsKey(u)) items[u] = i.AsObject();
		if ((string?)i["playback_position_url"] is string ip) played[Key(ip)] = i.AsObject();
	}
}

var gate = new object();
var stateFile = args.ElementAtOrDefault(1);
var fields = new JsonSerializerOptions { IncludeFields = true };
var (tokens, presets, history, positions, removed, grants, mail) = File.Exists(stateFile)
	? JsonSerializer.Deserialize<State>(File.ReadAllText(stateFile), fields)!
	: new State(new(), new(), new(), new(), new(), new(), Load("mail.json"));

string? UserOf(HttpRequest r) { var a = r.Headers.Authorization.ToString(); lock (gate) return a.StartsWith("Bearer ") && tokens.TryGetValue(a[7..], out var u) ? u : null; }
IResult Text(string body, string type, int status = 200) => Results.Text(body, type, Encoding.UTF8, status);
var relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
IResult Json(JsonNode body, string type = "application/json", int status = 200) => Text(body.ToJsonString(relaxed), type, status);
IResult Done() => Json(new JsonObject());
IResult Error(string message, int status = 400) => Json(new JsonObject { ["error"] = message }, status: status);
IResult Forbidden() => Text("Please sign in.", "text/plain", 403);
JsonObject List(string name, IEnumerable<JsonNode?> links) => new() { ["name"] = name, ["items"] = new JsonArray(links.Select(l => l!.DeepClone()).ToArray()) };
JsonArray Mine(Dictionary<string, JsonArray> d, string u) => d.TryGetValue(u, out var l) ? l : d[u] = new JsonArray();
void Drop(JsonArray l, string? url) { foreach (var x in l.Where(x => (string?)x!["url"] == url).ToList()) l.Remove(x); }
string E(JsonNode? v) => WebUtility.HtmlEncode((string?)v ?? "");
string Attr(string name, JsonNode? v) => v == null ? "" : $" {name}=\"{E(v)}\"";

IResult Audio(int size, string type)
{
	// Silent MPEG-1 layer III frames (128 kbit/s, 44.1 kHz, 417 bytes each), cut to the size.
	var b = new byte[size];
	for (int i = 0; i + 4 <= size; i += 417) { b[i] = 0xFF; b[i + 1] = 0xFB; b[i + 2] = 0x90; b[i + 3] = 0x64; }
	return Results.Bytes(b, type, enableRangeProcessing: true);
}

string Html(JsonObject l)
{
	var s = new StringBuilder($"<html><head><title>{E(l["name"])}</title></head><body class=\"linkListPage\"{Attr("data-quadazo-popup-message", l["popup_message"])}{Attr("data-quadazo-item-delete-url", l["item_delete_url"])}><h1>{E(l["name"])}</h1><ul id=\"mainLinks\">");
	foreach (var i in l["items"]!.AsArray())
		s.Append($"<li><a{Attr("href", i!["url"])}{((string?)i["type"] == "search" ? " rel=\"search\"" : Attr("data-quadazo-type", i["type"]))}{Attr("data-quadazo-standalone-name", i["standalone_name"])}>{E(i["name"])}</a></li>");
	return s.Append("</ul></body></html>").ToString();
}

IResult Serve(HttpContext c, JsonObject e, string? user)
{
	if (e["public"] == null && user == null) return Forbidden();
	var type = (string?)e["type"] ?? (e["items"] != null ? LL : "application/json");
	if (type.StartsWith("audio/") && type != "audio/x-scpls") return Audio((int?)e["size"] ?? 120000, type);
	var body = e["body"]?.DeepClone() ?? new JsonObject();
	if (e["items"] is JsonArray all)
	{
		var list = body.AsObject();
		var del = Key((string?)list["item_delete_url"] ?? "");
		List<JsonNode> shown;
		lock (gate) shown = all.Where(i => !removed.Contains($"{user}|{del}|{i!["url"]}")).ToList()!;
		int per = (int?)e["per_page"] ?? 1000, page = int.TryParse(c.Request.Query["page"], out var p) ? p : 1, count = Math.Max(1, (shown.Count + per - 1) / per);
		string At(int n) => $"{c.Request.Scheme}://{c.Request.Host}{c.Request.Path}?page={n}";
		list["items"] = new JsonArray(shown.Skip((page - 1) * per).Take(per).Select(i => i.DeepClone()).ToArray());
		if (e["per_page"] != null)
		{
			list["page_number"] = page;
			list["page_count"] = count;
			list["previous_page_url"] = page > 1 ? At(page - 1) : null;
			list["next_page_url"] = page < count ? At(page + 1) : null;
		}
		if ((string?)list["playback_position_url"] is string pp)
			lock (gate) list["has_playback_position"] = positions.ContainsKey($"{user}|{Key(pp)}");
		if (type == "text/html") return Text(Html(list), type);
	}
	if (type.Contains("teamtalk"))
	{
		body["user_display_name"] = (string?)users[user!]!["display_name"];
		body["username"] = user;
	}
	int status = (int?)e["status"] ?? 200;
	return body is JsonValue v ? Text((string)v!, type, status) : Json(body, type, status);
}

var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
var cert = X509Certificate2.CreateFromPemFile("/etc/ssl/service-stand-in/server.crt", "/etc/ssl/service-stand-in/server.key");
builder.WebHost.ConfigureKestrel(k =>
{
	k.Listen(IPAddress.Loopback, 80);
	k.Listen(IPAddress.Loopback, 443, l => l.UseHttps(cert));
});
var app = builder.Build();
app.Use(async (c, next) =>
{
	await next();
	if (stateFile != null && c.Request.Method != "GET")
		lock (gate) File.WriteAllText(stateFile, JsonSerializer.Serialize(new State(tokens, presets, history, positions, removed, grants, mail), fields));
	Console.WriteLine($"{c.Request.Method} {c.Request.GetDisplayUrl()} {c.Response.StatusCode}");
});

app.MapPost("/oauth/token/", async (HttpRequest r) =>
{
	var f = await r.ReadFormAsync();
	if (f["grant_type"] != "password" || f["client_id"] != "YOUR_OAUTH_CLIENT_ID") return Error("This application may not sign in.");
	string name = f["username"].ToString();
	if ((string?)users[name]?["password"] != f["password"]) return Error("The username or password is incorrect.");
	var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(20));
	lock (gate) tokens[token] = name;
	return Json(new JsonObject { ["access_token"] = token, ["token_type"] = "bearer" });
}).RequireHost("secure.auth-service.example");

app.MapGet("/profile/sa.cfg", (HttpRequest r) => UserOf(r) is string u ? Text((string)users[u]!["settings"]!, "text/plain") : Forbidden()).RequireHost("secure.example");

app.MapGet("/mail/new_message_ids", (HttpRequest r) => UserOf(r) is string u
	? Json(new JsonObject { ["ids"] = new JsonArray((mail[u]?.AsArray() ?? new JsonArray()).Select(m => m!["id"]!.DeepClone()).ToArray()) })
	: Forbidden()).RequireHost("secure.mailservice.example");
app.MapPost("/mail/send", async (HttpRequest r) =>
{
	if (UserOf(r) is not string u) return Forbidden();
	var f = await r.ReadFormAsync();
	lock (gate)
	{
		if (users[f["to"].ToString()] == null) return Error("There is no such user.");
		int id = mail.SelectMany(b => b.Value!.AsArray()).Select(m => (int)m!["id"]!).DefaultIfEmpty().Max() + 1;
		var box = mail[f["to"].ToString()] ??= new JsonArray();
		box.AsArray().Add(new JsonObject { ["id"] = id, ["from"] = u, ["subject"] = f["subject"].ToString(), ["body"] = f["body"].ToString() });
	}
	return Done();
}).RequireHost("secure.mailservice.example");

app.MapGet("/content/api/presets/", (HttpRequest r) =>
{
	if (UserOf(r) is not string u) return Forbidden();
	lock (gate) return Json(List("Presets", Mine(presets, u).Select(p => items.GetValueOrDefault(Key((string)p!["url"]!)) ?? p)), LL);
}).RequireHost("secure.presets.example");
app.MapPost("/content/api/presets/", async (HttpRequest r) =>
{
	if (UserOf(r) is not string u) return Forbidden();
	var f = await r.ReadFormAsync();
	lock (gate)
	{
		Drop(Mine(presets, u), f["url"]);
		Mine(presets, u).Add(new JsonObject { ["name"] = f["name"].ToString(), ["url"] = f["url"].ToString() });
	}
	return Done();
}).RequireHost("secure.presets.example");
app.MapPost("/content/api/presets/delete/", async (HttpRequest r) =>
{
	if (UserOf(r) is not string u) return Forbidden();
	var f = await r.ReadFormAsync();
	lock (gate) Drop(Mine(presets, u), f["url"]);
	return Done();
}).RequireHost("secure.presets.example");

app.MapPost("/history/add", async (HttpRequest r) =>
{
	if (UserOf(r) is not string u) return Forbidden();
	var f = await r.ReadFormAsync();
	lock (gate) Mine(history, u).Insert(0, new JsonObject { ["name"] = f["title"].ToString(), ["url"] = f["url"].ToString(), ["type"] = "web_link" });
	return Done();
}).RequireHost("secure.service.example");
app.MapGet("/history/", (HttpRequest r) =>
{
	if (UserOf(r) is not string u) return Forbidden();
	lock (gate) return Json(List("Website History", Mine(history, u)), LL);
}).RequireHost("secure.service.example");

app.MapGet("/content/api/recently_played/", (HttpRequest r) =>
{
	if (UserOf(r) is not string u) return Forbidden();
	lock (gate) return Json(List("Recently Played", positions.Where(p => p.Key.StartsWith(u + "|")).OrderByDescending(p => p.Value.At)
		.Select(p => played.GetValueOrDefault(p.Key[(u.Length + 1)..])).Where(l => l != null).Take(10)), LL);
}).RequireHost("member.content.example");

app.MapMethods("/content/api/positions/{**id}", ["GET", "PUT", "DELETE"], async (HttpContext c) =>
{
	var u = UserOf(c.Request);
	var k = c.Request.Host.Host + c.Request.Path;
	if (catalog.TryGetValue(k, out var e)) return Serve(c, e, u);
	if (u == null) return Forbidden();
	if (c.Request.Method == "PUT")
	{
		var body = await new StreamReader(c.Request.Body).ReadToEndAsync();
		lock (gate) positions[$"{u}|{k}"] = (body, DateTime.UtcNow);
		return Done();
	}
	lock (gate)
	{
		if (c.Request.Method == "DELETE") return positions.Remove($"{u}|{k}") ? Done() : Error("There is no saved position.", 404);
		return positions.TryGetValue($"{u}|{k}", out var p) ? Text(p.Body, "application/json") : Error("There is no saved position.", 404);
	}
}).RequireHost("member.content.example");

app.MapGet("/content/api/search/", (HttpContext c) =>
{
	var u = UserOf(c.Request);
	var q = c.Request.Query;
	string text = q["search_text"].ToString(), scope = q["scope"].ToString();
	var words = q["keywords"].ToString().Split(' ', StringSplitOptions.RemoveEmptyEntries);
	var found = catalog.Where(e => (u != null || e.Value["public"] != null) && (scope == "" || e.Key == c.Request.Host.Host + scope))
		.SelectMany(e => e.Value["items"]?.AsArray() ?? new JsonArray())
		.Where(i => words.All(w => $" {i!["name"]} {i["description"]}".Contains(" " + w, StringComparison.OrdinalIgnoreCase)))
		.DistinctBy(i => (string?)i!["url"]).Take(q["instant"] == "true" ? 5 : 100);
	return Json(List($"Search: {text}", found), LL);
}).RequireHost("member.content.example");

string KeyName(string u) => "us-quadazo.user." + u;
// Secret stands in for the encryption that XML Encryption asks of a CipherValue: it returns the
// Base64 of a SHA-512 digest of its text. The CipherValue elements in the key exchange and book
// authorization below therefore hold 64 bytes that depend only on that text, with no key inside.
// Under that standard, a CipherValue holds data encrypted to the named key.
string Secret(string s) => Convert.ToBase64String(SHA512.HashData(Encoding.UTF8.GetBytes(s)));
bool IsBook(string id) => items.Values.Any(i => (string?)i["daisy_content_id"] == id);
JsonObject Grant(string id, string? expiration) => new()
{
	["url"] = $"{Lib}download_authorizations/{id}/",
	["pdtb_authorization_url"] = $"{Lib}book_authorization/{id}/",
	["encrypted_file_url"] = $"http://audio.content.example/books/{id}.mp3",
	["expiration"] = expiration
};
async Task<IResult?> Refused(HttpRequest r, string u, string id) =>
	!IsBook(id) ? Error("There is no such book.", 404)
	: (await r.ReadFormAsync())["user_key"] != KeyName(u) ? Error("This player's key is not registered. Please sign in again.", 403) : null;

app.MapPost("/content/api/user_key/", async (HttpRequest r) =>
{
	if (UserOf(r) is not string u) return Forbidden();
	var device = (await r.ReadFormAsync())["device_key"].ToString();
	return Text("<?xml version=\"1.0\" encoding=\"utf-8\"?><KeyExchange xmlns=\"http://www.daisy.org/DRM/2005/KeyExchange\" xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\" xmlns:xenc=\"http://www.w3.org/2001/04/xmlenc#\"><KeyPair>"
		+ $"<ds:KeyInfo><ds:KeyName>{WebUtility.HtmlEncode(device)}</ds:KeyName></ds:KeyInfo><ds:KeyInfo><ds:KeyName>{KeyName(u)}</ds:KeyName></ds:KeyInfo>"
		+ $"<xenc:EncryptedKey><xenc:CipherData><xenc:CipherValue>{Secret($"user {u} {device}")}</xenc:CipherValue></xenc:CipherData></xenc:EncryptedKey></KeyPair></KeyExchange>", "application/x-pdtbkxo+xml");
}).RequireHost("secure.content-library.example");
app.MapPost("/content/api/stream_authorization/{id}/", async (HttpRequest r, string id) =>
{
	if (UserOf(r) is not string u) return Forbidden();
	if (await Refused(r, u, id) is IResult refusal) return refusal;
	var a = Grant(id, null);
	a["url"] = $"{Lib}stream_authorization/{id}/";
	return Json(a);
}).RequireHost("secure.content-library.example");
app.MapGet("/content/api/book_authorization/{id}/", (HttpRequest r, string id) => UserOf(r) is not string u ? Forbidden() : !IsBook(id) ? Error("There is no such book.", 404)
	: Text("<?xml version=\"1.0\" encoding=\"utf-8\"?><BookAuthorization xmlns=\"http://www.daisy.org/DRM/2005/BookAuthorization\" xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\" xmlns:xenc=\"http://www.w3.org/2001/04/xmlenc#\">"
		+ $"<Book uid=\"{id}\"/><ds:KeyInfo><ds:KeyName>{KeyName(u)}</ds:KeyName></ds:KeyInfo><ContentKey><xenc:EncryptedKey><xenc:CipherData><xenc:CipherValue>{Secret($"book {id} {u}")}</xenc:CipherValue></xenc:CipherData></xenc:EncryptedKey></ContentKey></BookAuthorization>", "application/x-pdtbao+xml"))
	.RequireHost("secure.content-library.example");
app.MapPost("/content/api/download_authorization/{id}/", async (HttpRequest r, string id) =>
{
	if (UserOf(r) is not string u) return Forbidden();
	if (await Refused(r, u, id) is IResult refusal) return refusal;
	var expiration = DateTime.UtcNow.AddDays(30).ToString("yyyy-MM-dd'T'HH:mm:ss'+00:00'");
	lock (gate) grants[$"{u}|{id}"] = expiration;
	return Json(Grant(id, expiration));
}).RequireHost("secure.content-library.example");
app.MapPost("/content/api/download_authorizations/", async (HttpRequest r) =>
{
	if (UserOf(r) is not string u) return Forbidden();
	var set = (await JsonNode.ParseAsync(r.Body))!;
	if ((string?)set["user_key"] is string k && k != KeyName(u)) return Error("This player's key is not registered. Please sign in again.", 403);
	var ids = set["urls"]!.AsArray().Select(x => ((string)x!).TrimEnd('/').Split('/')[^1]);
	lock (gate) return Json(new JsonObject { ["items"] = new JsonArray(ids.Where(id => grants.ContainsKey($"{u}|{id}")).Select(id => Grant(id, grants[$"{u}|{id}"])).ToArray()) });
}).RequireHost("secure.content-library.example");
app.MapDelete("/content/api/download_authorizations/{id}/", (HttpRequest r, string id) =>
{
	if (UserOf(r) is not string u) return Forbidden();
	lock (gate) grants.Remove($"{u}|{id}");
	return Done();
}).RequireHost("secure.content-library.example");
app.MapGet("/content/api/download_index/{key}/", (HttpRequest r, string key) =>
{
	if (UserOf(r) is not string u) return Forbidden();
	if (key != KeyName(u)) return Error("This player's key is not registered. Please sign in again.", 403);
	lock (gate) return Json(List("Download Index", grants.Where(g => g.Key.StartsWith(u + "|")).Select(g =>
	{
		var id = g.Key[(u.Length + 1)..];
		var link = items.Values.First(i => (string?)i["daisy_content_id"] == id).DeepClone();
		link["download_authorization"] = Grant(id, g.Value);
		return link;
	})), LL);
}).RequireHost("secure.content-library.example");

app.MapFallback("{**path}", async (HttpContext c) =>
{
	var u = UserOf(c.Request);
	var k = c.Request.Host.Host + c.Request.Path;
	if (k == "member.content.example/home.html" && u != null && users[u]!["home_detour"] is JsonObject d) return Json(d.DeepClone(), status: 403);
	if (catalog.TryGetValue(k, out var e)) return Serve(c, e, u);
	if (c.Request.Method == "POST" && catalog.Values.Any(l => Key((string?)(l["body"] as JsonObject)?["item_delete_url"] ?? "") == k))
	{
		if (u == null) return Forbidden();
		var f = await c.Request.ReadFormAsync();
		lock (gate) removed.Add($"{u}|{k}|{f["url"]}");
		return Done();
	}
	if (items.TryGetValue(k, out var item)) return u != null ? Json(item.DeepClone()) : Forbidden();
	var types = new Dictionary<string, string> { [".mp3"] = "audio/mpeg", [".m4a"] = "audio/mp4", [".aac"] = "audio/aac", [".ogg"] = "audio/ogg" };
	if (c.Request.Host.Host == "audio.content.example" && types.TryGetValue(Path.GetExtension(k), out var t)) return Audio(120000, t);
	return Text("Not found.", "text/plain", 404);
});

Console.WriteLine("Content service stand-in listening on 127.0.0.1:80 and :443");
app.Run();

record State(Dictionary<string, string> Tokens, Dictionary<string, JsonArray> Presets, Dictionary<string, JsonArray> History,
	Dictionary<string, (string Body, DateTime At)> Positions, HashSet<string> Removed, Dictionary<string, string> Grants, JsonObject Mail);
