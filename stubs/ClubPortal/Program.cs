// ClubPortal stand-in: a small ASP.NET Core minimal API in place of the club's web portal, which is
// not rebuilt here. It answers the calls ClubManager makes on its API URL (api_url.txt) from what
// it has been given since it started, kept in memory only; it holds
// no canned data. Its licence/plan validation (/api/tenant/validate) always refuses, so the program
// keeps its local plan. The /api/admin/* calls are how one gives it announcements, releases, the
// club name and live notifications.
//
//   dotnet run --project stubs/ClubPortal --urls http://127.0.0.1:5113
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSignalR();
var app = builder.Build();

var estado = new Estado();
const string HeaderClave = "X-Tenant-Key";
string? Clave(HttpRequest r) => r.Headers.TryGetValue(HeaderClave, out var v) && !string.IsNullOrWhiteSpace(v) ? v.ToString() : null;

app.MapGet("/", () => Results.Ok(new
{
    stub = "ClubPortal stand-in",
    clubs = estado.Clubs.Count,
    anuncios = estado.Anuncios.Count,
    releases = estado.Releases.Count,
    solicitudesNotificadas = estado.Solicitudes.Count
}));

// ── Calls the program makes ─────────────────────────────────────────────────

// Licence/plan validation always refuses here.
app.MapGet("/api/tenant/validate", () =>
    Results.Ok(new { valid = false, error = "El portal de sustitución no valida licencias." }));

// The desktop tells the public web that a request changed state.
app.MapPost("/api/solicitudes/{token}/notificar", (string token) =>
{
    var veces = estado.Solicitudes.AddOrUpdate(token, _ => new List<DateTime> { DateTime.UtcNow },
        (_, l) => { lock (l) l.Add(DateTime.UtcNow); return l; });
    return Results.Ok(new { token, notificaciones = veces.Count });
});

// The web's public club config.
app.MapGet("/api/config/club", () =>
{
    var club = estado.Clubs.Values.OrderByDescending(c => c.Modificado).FirstOrDefault();
    return Results.Ok(new { nombreClub = club?.NombreClub ?? "", webConfig = club?.WebConfig });
});

// Web config per club key: what was last PUT, with the club name given through /api/admin/club.
app.MapGet("/api/tenant/my-web-config", (HttpRequest req) =>
{
    var clave = Clave(req);
    if (clave == null) return Results.Unauthorized();
    var club = estado.Clubs.GetValueOrDefault(clave);
    var respuesta = new JsonObject { ["nombreClub"] = club?.NombreClub ?? "" };
    if (club?.WebConfig != null) respuesta["webConfig"] = club.WebConfig.DeepClone();
    return Results.Ok(respuesta);
});
app.MapPut("/api/tenant/my-web-config", async (HttpRequest req) =>
{
    var clave = Clave(req);
    if (clave == null) return Results.Unauthorized();
    if (await JsonNode.ParseAsync(req.Body) is not JsonObject cfg) return Results.BadRequest(new { error = "Se esperaba un objeto JSON." });
    var club = estado.Clubs.GetOrAdd(clave, _ => new Club());
    club.WebConfig = cfg;
    club.Modificado = DateTime.UtcNow;
    return Results.Ok(new { ok = true });
});

// Announcements active now for the plan and club.
app.MapGet("/api/admin/anuncios/active", (string? plan, string? slug) =>
{
    var ahora = DateTime.UtcNow;
    lock (estado.Anuncios)
        return Results.Ok(estado.Anuncios
            .Where(a => a.FechaInicio <= ahora && (a.FechaFin == null || a.FechaFin >= ahora))
            .Where(a => string.IsNullOrEmpty(a.Plan) || string.Equals(a.Plan, plan, StringComparison.OrdinalIgnoreCase))
            .Where(a => string.IsNullOrEmpty(a.Slug) || string.Equals(a.Slug, slug, StringComparison.OrdinalIgnoreCase))
            .Select(a => new { a.Id, a.Titulo, a.Mensaje, a.Severidad, a.FechaInicio, a.FechaFin })
            .ToList());
});

// Update check: the highest release given that is newer than v.
app.MapGet("/api/updates/check", (string? v) =>
{
    Version.TryParse(v, out var actual);
    Release? ultima;
    lock (estado.Releases)
        ultima = estado.Releases.Where(r => actual == null || r.Ver > actual).OrderByDescending(r => r.Ver).FirstOrDefault();
    if (ultima == null) return Results.Ok(new { hayActualizacion = false });
    return Results.Ok(new
    {
        hayActualizacion = true,
        ultimaVersion = ultima.Version,
        esObligatoria = ultima.EsObligatoria,
        titulo = ultima.Titulo,
        changelog = ultima.Contenido,
        fechaPublicacion = ultima.FechaPublicacion
    });
});

// Release notes, newest first.
app.MapGet("/api/admin/release-notes/latest", (int? count) =>
{
    lock (estado.Releases)
        return Results.Ok(estado.Releases.OrderByDescending(r => r.Ver).Take(Math.Max(1, count ?? 5))
            .Select(r => new { version = r.Version, titulo = r.Titulo, contenido = r.Contenido }).ToList());
});

// Live notifications: the program connects with its key and listens to "Notificacion".
app.MapHub<ClubHub>("/hubs/club");

// ── What the stand-in is given ──────────────────────────────────────────────

app.MapPut("/api/admin/club", async (HttpRequest req) =>
{
    var clave = Clave(req);
    if (clave == null) return Results.Unauthorized();
    var body = await JsonNode.ParseAsync(req.Body);
    var club = estado.Clubs.GetOrAdd(clave, _ => new Club());
    club.NombreClub = body?["nombreClub"]?.GetValue<string>() ?? "";
    club.Modificado = DateTime.UtcNow;
    return Results.Ok(new { ok = true });
});

app.MapPost("/api/admin/anuncios", (Anuncio anuncio) =>
{
    lock (estado.Anuncios)
    {
        anuncio.Id = estado.Anuncios.Count + 1;
        if (anuncio.FechaInicio == default) anuncio.FechaInicio = DateTime.UtcNow;
        estado.Anuncios.Add(anuncio);
    }
    return Results.Ok(anuncio);
});

app.MapPost("/api/admin/releases", (Release release) =>
{
    if (!Version.TryParse(release.Version, out _)) return Results.BadRequest(new { error = "version debe ser x.y.z" });
    release.FechaPublicacion ??= DateTime.UtcNow;
    lock (estado.Releases) estado.Releases.Add(release);
    return Results.Ok(release);
});

// Sends {tipo, datos} to the clients connected with the same key (all clients when none is given).
app.MapPost("/api/admin/notificaciones", async (HttpRequest req, IHubContext<ClubHub> hub) =>
{
    var body = await JsonSerializer.DeserializeAsync<JsonElement>(req.Body);
    if (body.ValueKind != JsonValueKind.Object || !body.TryGetProperty("tipo", out _))
        return Results.BadRequest(new { error = "Se esperaba {\"tipo\": ..., \"datos\": ...}." });
    var clave = Clave(req);
    var destino = clave == null ? hub.Clients.All : hub.Clients.Group(clave);
    await destino.SendAsync("Notificacion", body);
    return Results.Ok(new { enviado = true });
});

app.Run();

class ClubHub : Hub
{
    public override async Task OnConnectedAsync()
    {
        var clave = Context.GetHttpContext()?.Request.Headers["X-Tenant-Key"].ToString();
        if (!string.IsNullOrWhiteSpace(clave))
            await Groups.AddToGroupAsync(Context.ConnectionId, clave);
        await base.OnConnectedAsync();
    }
}

class Estado
{
    public ConcurrentDictionary<string, Club> Clubs { get; } = new();
    public ConcurrentDictionary<string, List<DateTime>> Solicitudes { get; } = new();
    public List<Anuncio> Anuncios { get; } = new();
    public List<Release> Releases { get; } = new();
}

class Club
{
    public string NombreClub { get; set; } = "";
    public JsonObject? WebConfig { get; set; }
    public DateTime Modificado { get; set; } = DateTime.UtcNow;
}

class Anuncio
{
    public int Id { get; set; }
    public string Titulo { get; set; } = "";
    public string Mensaje { get; set; } = "";
    public string Severidad { get; set; } = "info";
    public DateTime FechaInicio { get; set; }
    public DateTime? FechaFin { get; set; }
    /// <summary>Empty: every plan; otherwise only that plan.</summary>
    public string? Plan { get; set; }
    /// <summary>Empty: every club; otherwise only that slug.</summary>
    public string? Slug { get; set; }
}

class Release
{
    public string Version { get; set; } = "";
    public string Titulo { get; set; } = "";
    public string Contenido { get; set; } = "";
    public bool EsObligatoria { get; set; }
    public DateTime? FechaPublicacion { get; set; }
    internal Version Ver => System.Version.Parse(Version);
}
