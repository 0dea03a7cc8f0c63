// Stand-in for the game's backend server: the REST endpoints BestHTTPScript calls, on loopback only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Backend
{
    public sealed class BackendServer : IDisposable
    {
        public static Action<string> LogSink = s => Console.Error.WriteLine(s);

        WebApplication app;
        Store store;
        string dataDir;
        public string Url { get; private set; }

        sealed class Call
        {
            public HttpContext Http;
            public DeviceRec Device;
            public PlayerRec Player;
            public string Body;
            public JsonElement Json;
        }

        sealed class Reply
        {
            public int Status = 200;
            public object Body;
            public byte[] Bytes;
            public string Type = "application/json";
        }

        // The host must not take over Ctrl+C of the process it is embedded in.
        sealed class QuietLifetime : IHostLifetime
        {
            public Task WaitForStartAsync(CancellationToken c) { return Task.CompletedTask; }
            public Task StopAsync(CancellationToken c) { return Task.CompletedTask; }
        }

        // Without a URL the server takes the loopback port it had last for this data folder (kept in its
        // file "port"), so addresses the game saved (the Facebook photo) still answer after a restart;
        // a free port the first time or when that one is taken.
        public static BackendServer Start(string dataDir, string url = null)
        {
            if (url != null) return Open(dataDir, url);
            string portFile = Path.Combine(dataDir, "port");
            int.TryParse(File.Exists(portFile) ? File.ReadAllText(portFile) : "", out int port);
            BackendServer s;
            try { s = Open(dataDir, "http://127.0.0.1:" + port); }
            catch (IOException) when (port != 0) { s = Open(dataDir, "http://127.0.0.1:0"); }
            File.WriteAllText(portFile, new Uri(s.Url).Port.ToString());
            return s;
        }

        static BackendServer Open(string dataDir, string url)
        {
            var uri = new Uri(url);
            IPAddress ip = uri.Host == "localhost" ? IPAddress.Loopback : IPAddress.Parse(uri.Host.Trim('[', ']'));
            if (!IPAddress.IsLoopback(ip)) throw new ArgumentException("The backend listens on loopback only: " + url);

            var s = new BackendServer { dataDir = Path.GetFullPath(dataDir) };
            string seed = Path.Combine(Path.GetDirectoryName(typeof(BackendServer).Assembly.Location) ?? AppContext.BaseDirectory, "seed.json");
            if (!File.Exists(seed)) seed = Path.Combine(AppContext.BaseDirectory, "seed.json");
            s.store = new Store(s.dataDir, seed);

            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = new string[0], ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.Services.AddSingleton<IHostLifetime, QuietLifetime>();
            builder.WebHost.ConfigureKestrel(o => o.Listen(ip, uri.Port));
            s.app = builder.Build();
            s.Routes();
            try { s.app.StartAsync().GetAwaiter().GetResult(); }
            catch (IOException) { ((IDisposable)s.app).Dispose(); throw; }
            string bound = s.app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            s.Url = bound.TrimEnd('/') + "/";
            LogSink("[backend] listening on " + s.Url + " (data " + s.dataDir + ")");
            return s;
        }

        public void Dispose()
        {
            if (app == null) return;
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
            app = null;
        }

        void Map(string method, string pattern, bool auth, Func<Call, Reply> handler)
        {
            app.MapMethods(pattern, new[] { method }, async (HttpContext http) =>
            {
                string body = "";
                if (IsMultipart(http)) await http.Request.ReadFormAsync();
                else body = await new StreamReader(http.Request.Body, Encoding.UTF8).ReadToEndAsync();
                Reply r;
                lock (store)
                {
                    var c = new Call { Http = http, Body = body };
                    if (body.Trim().Length > 0)
                    {
                        try { c.Json = JsonDocument.Parse(body).RootElement; }
                        catch (JsonException) { c.Json = default; }
                    }
                    if (auth && !Authorize(c)) r = Unauthorized(http);
                    else r = handler(c);
                }
                http.Response.StatusCode = r.Status;
                http.Response.ContentType = r.Type;
                byte[] bytes = r.Bytes ?? Encoding.UTF8.GetBytes(JsonSerializer.Serialize(r.Body ?? new { }, JsonOut));
                await http.Response.Body.WriteAsync(bytes);
                LogSink("[backend] " + method + " " + http.Request.Path + " -> " + r.Status);
            });
        }

        static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        static bool IsMultipart(HttpContext http)
        {
            return (http.Request.ContentType ?? "").StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase);
        }

        static Reply Ok(object body) { return new Reply { Body = body }; }
        static Reply Error(int status, string detail) { return new Reply { Status = status, Body = new { detail } }; }

        static Reply Unauthorized(HttpContext http)
        {
            http.Response.Headers["WWW-Authenticate"] = "Basic realm=\"api\"";
            return Error(401, "Invalid username/password.");
        }

        // Basic token:secret of a known device; fills Device and Player.
        bool Authorize(Call c)
        {
            string h = c.Http.Request.Headers.Authorization;
            if (h == null || !h.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return false;
            string pair;
            try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(h.Substring(6).Trim())); }
            catch (FormatException) { return false; }
            int colon = pair.IndexOf(':');
            if (colon < 0) return false;
            c.Device = store.FindDevice(pair.Substring(0, colon), pair.Substring(colon + 1));
            if (c.Device == null) return false;
            c.Player = store.Player(c.Device.PlayerId);
            return c.Player != null;
        }

        static string Str(JsonElement e, string name)
        {
            return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out var v) && v.ValueKind != JsonValueKind.Null
                ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText()) : null;
        }

        static int? Int(JsonElement e, string name)
        {
            string s = Str(e, name);
            return int.TryParse(s, out int i) ? i : (int?)null;
        }

        static object Resources(PlayerRec p) { return new[] { new { name = "coin", amount = p.Coins } }; }

        static object States(PlayerRec p) { return p.States.Select(s => new { s.level, s.puzzle, s.lang }).ToList(); }

        object DailyJson(PlayerRec p)
        {
            var (step, remaining) = store.Daily(p, DateTime.UtcNow);
            var (names, amounts) = store.Streak();
            return new { remaining, step, amount = amounts[step], name = names[step] };
        }

        object LoginData(DeviceRec d, PlayerRec p)
        {
            var session = new SessionRec { Id = store.NewId(), DeviceId = d.Id, PlayerId = p.Id, Started = DateTime.UtcNow.ToString("o") };
            store.Data.Sessions.Add(session);
            store.Save();
            return new
            {
                id = session.Id,
                user = new { id = p.Id, email = p.Email, facebook_id = p.FacebookId, states = States(p) },
                device = new { id = d.Id, token = d.Token, secret = d.Secret, language = d.Language },
                resources = Resources(p),
                products = store.Seed.products,
                configuration = store.Seed.configuration.Select(c => new { c.name, c.value, c.group }).ToList(),
                daily = new[] { DailyJson(p) }
            };
        }

        static object FacebookLogin(PlayerRec p)
        {
            int level = p.States.Select(s => int.TryParse(s.level, out int l) ? l : 0).DefaultIfEmpty(0).Max();
            return new { id = p.Id, email = p.Email, facebook_id = p.FacebookId, resources = Resources(p), level, states = States(p) };
        }

        object Invited(PlayerRec p) { return new { invited_users = p.Invited }; }

        void Routes()
        {
            Map("POST", "/session/", false, c =>
            {
                if (!string.IsNullOrEmpty(c.Http.Request.Headers.Authorization))
                    return Authorize(c) ? Ok(LoginData(c.Device, c.Player)) : Unauthorized(c.Http);
                JsonElement dev = default;
                if (c.Json.ValueKind == JsonValueKind.Object) c.Json.TryGetProperty("device", out dev);
                string uid = Str(dev, "token");
                if (string.IsNullOrEmpty(uid)) return new Reply { Status = 400, Body = new { device = new { token = new[] { "This field is required." } } } };
                var d = store.Register(uid, Str(dev, "brand_model"), Str(dev, "platform_name"), Str(dev, "language"));
                return Ok(LoginData(d, store.Player(d.PlayerId)));
            });

            Map("GET", "/daily/", true, c => Ok(DailyJson(c.Player)));
            Map("POST", "/daily/", true, c =>
            {
                var (step, remaining) = store.Daily(c.Player, DateTime.UtcNow);
                if (remaining > 0) return Error(400, "The daily reward was already claimed today.");
                var (names, amounts) = store.Streak();
                c.Player.DailyStep = step;
                c.Player.DailyLast = DateTime.UtcNow.ToString("yyyy-MM-dd");
                c.Player.Coins += amounts[step];
                store.Save();
                return Ok(new { remaining = store.Daily(c.Player, DateTime.UtcNow).remaining, step, amount = amounts[step], name = names[step] });
            });

            Map("GET", "/sync/", true, c => Ok(store.Data.Gifts.Where(g => g.PlayerId == c.Player.Id && !g.Committed)
                .Select(g => new { id = g.Id, name = g.Name, amount = g.Amount, resource = "coin", reason = g.Reason }).ToList()));
            Map("POST", "/sync/", true, c =>
            {
                if (c.Json.ValueKind != JsonValueKind.Object || !c.Json.TryGetProperty("transactions", out var list) || list.ValueKind != JsonValueKind.Array)
                    return new Reply { Status = 400, Body = new { transactions = new[] { "This field is required." } } };
                foreach (var t in list.EnumerateArray())
                {
                    int? id = Int(t, "id");
                    if (id != null)
                    {
                        var gift = store.Data.Gifts.FirstOrDefault(g => g.Id == id && g.PlayerId == c.Player.Id);
                        if (gift != null && gift.Committed) continue;
                        // The game shows the waiting gifts as one sum and sends it with the last one's id:
                        // that entry stands for every uncommitted gift of the player up to it.
                        if (gift != null)
                            foreach (var g in store.Data.Gifts.Where(x => x.PlayerId == c.Player.Id && !x.Committed && x.Id <= gift.Id)) g.Committed = true;
                    }
                    c.Player.Coins += Int(t, "amount") ?? 0;
                }
                store.Save();
                return Ok(Resources(c.Player));
            });

            Map("GET", "/product/", true, c => Ok(store.Seed.products));
            Map("POST", "/order/", true, c =>
            {
                store.Record(c.Player.Id, "order", c.Body);
                store.Save();
                return Ok(new { id = store.Data.Records.Count, price = Str(c.Json, "price") });
            });

            Map("PATCH", "/user/{id}/", true, c =>
            {
                string fb = Str(c.Json, "facebook_id");
                if (string.IsNullOrEmpty(fb)) return new Reply { Status = 400, Body = new { facebook_id = new[] { "This field is required." } } };
                var holder = store.Data.Players.FirstOrDefault(p => p.FacebookId == fb);
                if (holder != null && holder != c.Player) return Ok(FacebookLogin(holder));
                c.Player.FacebookId = fb;
                store.Save();
                return Ok(FacebookLogin(c.Player));
            });

            Map("POST", "/sync_user/", true, c =>
            {
                string fb = Str(c.Json, "facebook_id");
                int? id = Int(c.Json, "id");
                var holder = store.Data.Players.FirstOrDefault(p => fb != null && p.FacebookId == fb);
                var chosen = id == null ? null : store.Player(id.Value);
                if (string.IsNullOrEmpty(fb) || chosen == null || (chosen != c.Player && chosen != holder))
                    return Error(400, "The chosen account must be this device's or the one linked to the Facebook id.");
                if (holder != null && holder != chosen) holder.FacebookId = null;
                chosen.FacebookId = fb;
                c.Device.PlayerId = chosen.Id;
                store.Save();
                return Ok(FacebookLogin(chosen));
            });

            Map("GET", "/fb_invite/", true, c => Ok(Invited(c.Player)));
            Map("POST", "/fb_invite/", true, c =>
            {
                if (c.Json.ValueKind == JsonValueKind.Object && c.Json.TryGetProperty("fb_invited_friends", out var friends) && friends.ValueKind == JsonValueKind.Array)
                    foreach (var f in friends.EnumerateArray())
                    {
                        string name = Str(f, "name");
                        if (!string.IsNullOrEmpty(name) && !c.Player.Invited.Contains(name)) c.Player.Invited.Add(name);
                    }
                store.Save();
                return Ok(Invited(c.Player));
            });

            Map("POST", "/share_image/", true, c =>
            {
                var file = IsMultipart(c.Http) ? c.Http.Request.Form.Files["image"] : null;
                if (file == null) return new Reply { Status = 400, Body = new { image = new[] { "No file was submitted." } } };
                string name = store.NewId() + ".png";
                Directory.CreateDirectory(Path.Combine(dataDir, "images"));
                using (var fs = File.Create(Path.Combine(dataDir, "images", name))) file.CopyTo(fs);
                var form = c.Http.Request.Form;
                store.Record(c.Player.Id, "share_image", JsonSerializer.Serialize(new { image = name, lang = (string)form["lang"], level = (string)form["level"], puzzle = (string)form["puzzle"] }));
                store.Save();
                return Ok(new { image = Url + "share_image/" + name });
            });
            Map("GET", "/share_image/{name}", false, c =>
            {
                string name = Path.GetFileName((string)c.Http.Request.RouteValues["name"]);
                string path = Path.Combine(dataDir, "images", name);
                return File.Exists(path) ? new Reply { Bytes = File.ReadAllBytes(path), Type = "image/png" } : Error(404, "Not found.");
            });

            Map("POST", "/user_progress/", true, c =>
            {
                int? level = Int(c.Json, "level"), puzzle = Int(c.Json, "puzzle");
                string lang = Str(c.Json, "lang");
                if (level == null || puzzle == null || lang == null) return Error(400, "level, puzzle and lang are required.");
                var st = c.Player.States.FirstOrDefault(s => s.lang == lang);
                if (st == null) c.Player.States.Add(st = new StateRec { level = "0", puzzle = "0", lang = lang });
                int.TryParse(st.level, out int l0);
                int.TryParse(st.puzzle, out int p0);
                if (level * 10 + puzzle >= l0 * 10 + p0) { st.level = level.ToString(); st.puzzle = puzzle.ToString(); }
                store.Record(c.Player.Id, "user_progress", c.Body);
                store.Save();
                return Ok(new { level, puzzle, lang });
            });
            Map("POST", "/source/", true, c =>
            {
                c.Player.Source = c.Body;
                store.Save();
                return Ok(new { });
            });
            Map("POST", "/duration/", true, c =>
            {
                int? sid = Int(c.Json, "session_id"), ms = Int(c.Json, "duration");
                var s = store.Data.Sessions.FirstOrDefault(x => x.Id == sid && x.DeviceId == c.Device.Id);
                if (s == null || ms == null) return Error(400, "Unknown session.");
                s.DurationMs = ms.Value;
                store.Save();
                return Ok(new { session_id = s.Id, duration = s.DurationMs });
            });

            // Returns a blank PNG of the requested width and height whatever the id is, unlike the
            // Facebook Graph API, whose /{id}/picture gives that user's profile picture. Sizes are
            // clamped to 1 to 512, and 50 is used when a value is missing or not a number.
            Map("GET", "/graph/{id}/picture", false, c =>
            {
                int w = int.TryParse(c.Http.Request.Query["width"], out int a) ? Math.Clamp(a, 1, 512) : 50;
                int h = int.TryParse(c.Http.Request.Query["height"], out int b) ? Math.Clamp(b, 1, 512) : 50;
                return new Reply { Bytes = Png.Blank(w, h), Type = "image/png" };
            });
        }
    }
}
