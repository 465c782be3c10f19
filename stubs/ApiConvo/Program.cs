// Stand-in for apiconvo, the HTTP API behind convoview, which is not part of this repo and can't be
// reached from here. It keeps its data in memory, loaded at start from seed.json, and writes the
// mails it would send (the sign-in codes) to its console.
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.IdentityModel.Tokens;

var builder = WebApplication.CreateBuilder(args);
var clave = RandomNumberGenerator.GetBytes(32);
var firma = new SymmetricSecurityKey(clave);

builder.Services.AddCors();
builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(o =>
{
    o.MapInboundClaims = false;
    o.TokenValidationParameters = new TokenValidationParameters
    {
        ValidateIssuer = false,
        ValidateAudience = false,
        IssuerSigningKey = firma
    };
    o.Events = new JwtBearerEvents
    {
        OnChallenge = c =>
        {
            c.HandleResponse();
            c.Response.StatusCode = 401;
            return c.Response.WriteAsync("Debe iniciar sesión");
        },
        OnForbidden = c =>
        {
            c.Response.StatusCode = 403;
            return c.Response.WriteAsync("No tiene permiso para esta operación");
        }
    };
});
builder.Services.AddAuthorization();

var app = builder.Build();
app.UseCors(p => p.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod());
app.UseAuthentication();
app.UseAuthorization();

var d = JsonSerializer.Deserialize<Datos>(File.ReadAllText(Path.Combine(app.Environment.ContentRootPath, "seed.json")),
    new JsonSerializerOptions(JsonSerializerDefaults.Web));
var archivos = new Dictionary<string, byte[]>();
foreach (var u in d.Usuarios.Where(u => u.Curriculo != null))
{
    archivos[u.Curriculo] = File.ReadAllBytes(Path.Combine(app.Environment.ContentRootPath, u.Curriculo));
}

// One request at a time, so the lists are never read while another request changes them.
var cerrojo = new SemaphoreSlim(1);
var api = app.MapGroup("/apiconvo/api").AddEndpointFilter(async (c, next) =>
{
    await cerrojo.WaitAsync();
    try { return await next(c); } finally { cerrojo.Release(); }
});
var auth = api.MapGroup("").RequireAuthorization();
var admin = api.MapGroup("").RequireAuthorization(p => p.RequireRole("Administrador"));
var gestor = api.MapGroup("").RequireAuthorization(p => p.RequireRole("Gestor", "Administrador"));

/* Sign-in and the applicant's data */

api.MapPost("auth/login", (Login l) =>
{
    if (string.IsNullOrWhiteSpace(l.correo)) return Error("Ingrese su correo electrónico");
    var codigo = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
    Console.WriteLine($"Correo para {l.correo}: su código de validación es {codigo}");
    return Results.Ok(new { data = new { register = UsuarioDe(l.correo) == null ? "1" : "0", otp = Hash(l.correo, codigo) } });
});

api.MapPost("auth/valotp", (ValOtp v) =>
{
    if (v.correo == null || v.otp == null || Hash(v.correo, v.otp) != v.hotp) return Error("Código de validación incorrecto");
    var u = UsuarioDe(v.correo);
    return Results.Ok(new { token = u == null ? "" : Token(u) });
});

api.MapPost("auth/register", (Registro r) =>
{
    if (new[] { r.dni, r.nombres, r.apellidos, r.correo, r.celular }.Any(string.IsNullOrWhiteSpace)) return Error("Complete todos los campos");
    if (UsuarioDe(r.correo) != null || d.Usuarios.Any(u => u.Dni == r.dni)) return Error("Ya existe un usuario con ese correo o número de identificación");
    d.Usuarios.Add(new Usuario { Dni = r.dni, Nombres = r.nombres, Apellidos = r.apellidos, Correo = r.correo, Celular = r.celular, Roles = [] });
    return Results.Ok(new { data = "1" });
});

auth.MapGet("auth/mydata", (ClaimsPrincipal user) =>
{
    var u = UsuarioDe(Correo(user));
    return Results.Ok(new { data = new { Dni_part = u.Dni, Nomb_part = u.Nombres, Apel_part = u.Apellidos, Email_part = u.Correo, Tele_part = u.Celular } });
});

auth.MapPost("auth/update", (ClaimsPrincipal user, Actualizacion a) =>
{
    if (string.IsNullOrWhiteSpace(a.nombres) || string.IsNullOrWhiteSpace(a.apellidos)) return Error("Ingrese sus nombres y apellidos");
    var u = UsuarioDe(Correo(user));
    (u.Nombres, u.Apellidos, u.Celular) = (a.nombres, a.apellidos, a.celular);
    return Results.Ok(new { data = "1" });
});

/* Calls and positions */

api.MapGet("convocatoria", () => Results.Ok(new { data = d.Convocatorias.Where(Abierta).Select(VistaConvo) }));
api.MapGet("convocatoria/all", () => Results.Ok(new { data = d.Convocatorias.Select(VistaConvo) }));
api.MapGet("convocatoria/plazas/{id}", (string id, ClaimsPrincipal user) => PlazasPorCategoria(id, Correo(user), true));
api.MapGet("convocatoria/all/plazas/{id}", (string id, ClaimsPrincipal user) => PlazasPorCategoria(id, Correo(user), false));

// The enabled positions with that id: an empty list for an unknown one.
api.MapGet("plaza/view/{id}", (string id, ClaimsPrincipal user) =>
    Results.Json(d.Plazas.Where(p => p.Id == id && p.Enabled).Select(p => PlazaVista(p, Correo(user)))));

/* The applicant's CV and applications */

auth.MapGet("curriculum", (ClaimsPrincipal user, HttpRequest req) =>
{
    var u = UsuarioDe(Correo(user));
    return Results.Ok(new { data = new { FileURL = u.Curriculo == null ? null : Url(req, u.Curriculo), MarcTemp = u.FechaCurriculo } });
});

auth.MapPost("curriculum/upload", async (ClaimsPrincipal user, HttpRequest req) =>
{
    var archivo = req.HasFormContentType ? (await req.ReadFormAsync()).Files["Archivos"] : null;
    if (archivo == null || archivo.ContentType != "application/pdf") return Error("Formato de archivo incorrecto");
    var u = UsuarioDe(Correo(user));
    using var contenido = new MemoryStream();
    await archivo.CopyToAsync(contenido);
    u.Curriculo = Guid.NewGuid().ToString("N") + ".pdf";
    u.FechaCurriculo = Ahora();
    archivos[u.Curriculo] = contenido.ToArray();
    return Results.Ok(new { data = Url(req, u.Curriculo) });
});

// Served without a token: the link and the embed open it in the browser.
api.MapGet("curriculum/archivo/{nombre}", (string nombre) =>
    archivos.TryGetValue(nombre, out var pdf) ? Results.File(pdf, "application/pdf") : Error("Archivo no encontrado", 404));

auth.MapPost("curriculum/postular", (ClaimsPrincipal user, Postular b) =>
{
    var u = UsuarioDe(Correo(user));
    var p = d.Plazas.Find(p => p.Id == b.idplaza && p.Enabled);
    if (p == null || !Abierta(Convo(p.IdConvo))) return Error("La plaza no está abierta a postulaciones");
    if (u.Curriculo == null) return Results.Ok(new { data = "0" });
    if (!d.Postulaciones.Any(x => x.Correo == u.Correo && x.IdPlaza == p.Id))
    {
        d.Postulaciones.Add(new Postulacion { Correo = u.Correo, IdPlaza = p.Id, Fecha = Ahora() });
    }
    return Results.Ok(new { data = "1" });
});

auth.MapGet("convocatoria/postulaciones", (ClaimsPrincipal user) =>
{
    var correo = Correo(user);
    var lista = d.Postulaciones.Where(x => x.Correo == correo).Select(x =>
    {
        var vista = PlazaVista(d.Plazas.Find(p => p.Id == x.IdPlaza), correo);
        vista["marc_temp"] = x.Fecha;
        return vista;
    }).ToList();
    return Results.Ok(new { data = lista.Count == 0 ? null : lista });
});

/* Management */

admin.MapGet("gestion/periodos", () => Tabla(d.Periodos.Select(p => new { periodo = p })));
admin.MapGet("gestion/categorias", () => Tabla(d.Categorias.Select(c => new { c.Id, c.Nombre })));
admin.MapGet("gestion/departamentos", () => Tabla(d.Departamentos.Select(c => new { c.Id, c.Nombre })));
admin.MapGet("gestion/dedicacion", () => Tabla(d.Dedicaciones.Select(c => new { c.Id, c.Nombre })));
admin.MapGet("gestion/contrato", () => Tabla(d.Contratos.Select(c => new { c.Id, c.Nombre })));
admin.MapGet("gestion/categoriasplazas", () => Tabla(d.CategoriasPlazas.Select(c => new { c.Id, c.Codigo, c.Nombre })));

admin.MapPost("convo", (FormConvo f) => GuardarConvo(new Convocatoria { Id = NuevoId(d.Convocatorias.Select(c => c.Id)) }, f, true));
admin.MapPut("convo/{id}", (string id, FormConvo f) => Convo(id) is { } c ? GuardarConvo(c, f, false) : Error("La convocatoria no existe", 404));
admin.MapDelete("convo/{id}", (string id) =>
{
    if (d.Plazas.Any(p => p.IdConvo == id)) return Error("No se puede borrar una convocatoria que tiene plazas");
    return d.Convocatorias.RemoveAll(c => c.Id == id) > 0 ? Results.Ok(new { data = id }) : Error("La convocatoria no existe", 404);
});

admin.MapPost("plaza", (FormPlaza f) => GuardarPlaza(new Plaza { Id = NuevoId(d.Plazas.Select(p => p.Id)) }, f, true));
admin.MapPut("plaza/{id}", (string id, FormPlaza f) => d.Plazas.Find(p => p.Id == id) is { } p ? GuardarPlaza(p, f, false) : Error("La plaza no existe", 404));
admin.MapDelete("plaza/{id}", (string id) =>
{
    if (d.Postulaciones.Any(x => x.IdPlaza == id)) return Error("No se puede borrar una plaza que tiene postulaciones");
    return d.Plazas.RemoveAll(p => p.Id == id) > 0 ? Results.Ok(new { data = id }) : Error("La plaza no existe", 404);
});

admin.MapGet("gestion/plazas/{id}", (string id) => Results.Ok(new { data = d.Plazas.Where(p => p.IdConvo == id).Select(p => PlazaVista(p, null)) }));

gestor.MapGet("gestion/convos/{email}", (string email) =>
    Results.Ok(new { data = d.Convocatorias.Where(c => Gestiona(UsuarioDe(email), c)).Select(VistaConvo) }));

gestor.MapGet("gestion/postulados/{id}/{email}", (string id, string email, HttpRequest req) =>
{
    if (!Gestiona(UsuarioDe(email), Convo(id))) return Error("No gestiona esta convocatoria", 403);
    var data = d.Plazas.Where(p => p.IdConvo == id).GroupBy(p => p.IdCatPlaza).Select(g => new
    {
        IdPlazaCat = g.Key,
        NombPlazaCat = Nombre(d.CategoriasPlazas, g.Key),
        PlazaPostulado = g.Select(p => new { IdPlaza = p.Id, NombPlaza = p.Nombre, PartPost = Postulados(p.Id, req) })
    });
    return Results.Ok(new { data });
});

app.Run();

/* Helpers */

IResult Error(string mensaje, int estado = 400) => Results.Text(mensaje, statusCode: estado);

string Ahora() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

string Hash(string correo, string codigo) =>
    Convert.ToHexString(HMACSHA256.HashData(clave, Encoding.UTF8.GetBytes(correo.Trim().ToLowerInvariant() + ":" + codigo.Trim())));

string Token(Usuario u)
{
    var claims = new List<Claim> { new Claim(ClaimTypes.UserData, u.Correo) };
    claims.AddRange(u.Roles.Select(r => new Claim(ClaimTypes.Role, r)));
    var jwt = new JwtSecurityToken(claims: claims, expires: DateTime.UtcNow.AddHours(8),
        signingCredentials: new SigningCredentials(firma, SecurityAlgorithms.HmacSha256));
    return new JwtSecurityTokenHandler().WriteToken(jwt);
}

string Correo(ClaimsPrincipal user) => user.FindFirstValue(ClaimTypes.UserData);

Usuario UsuarioDe(string correo) =>
    d.Usuarios.Find(u => string.Equals(u.Correo, correo?.Trim(), StringComparison.OrdinalIgnoreCase));

Convocatoria Convo(string id) => d.Convocatorias.Find(c => c.Id == id);

bool Abierta(Convocatoria c) => c != null && c.Enabled && c.Inicio <= DateTime.Today && DateTime.Today <= c.Fin;

bool Gestiona(Usuario u, Convocatoria c) => u != null && c != null && (u.Roles.Contains("Administrador") || c.IdDepart == u.IdDepart);

string Nombre(List<Item> lista, string id) => lista.Find(i => i.Id == id)?.Nombre;

bool Existe(List<Item> lista, string id) => lista.Any(i => i.Id == id);

string NuevoId(IEnumerable<string> ids) => (ids.Select(int.Parse).DefaultIfEmpty().Max() + 1).ToString();

string Url(HttpRequest req, string archivo) => $"{req.Scheme}://{req.Host}/apiconvo/api/curriculum/archivo/{archivo}";

string Fecha(DateTime fecha) => fecha.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);

object Tabla(IEnumerable<object> filas) => new { data = new { Table = filas } };

object VistaConvo(Convocatoria c) => new
{
    Id_convo = c.Id,
    Nomb_convo = c.Nombre,
    Desc_convo = c.Descripcion,
    Fini_convo = Fecha(c.Inicio),
    Ffin_convo = Fecha(c.Fin),
    c.Periodo,
    Desc_cat = Nombre(d.Categorias, c.IdCategoria),
    CantPlazas = d.Plazas.Count(p => p.IdConvo == c.Id),
    c.Enabled,
    c.IdCategoria,
    c.IdDepart
};

// EsPostulado is null without a signed-in user.
Dictionary<string, object> PlazaVista(Plaza p, string correo)
{
    var c = Convo(p.IdConvo);
    return new Dictionary<string, object>
    {
        ["Id_plaza"] = p.Id,
        ["Nomb_plaza"] = p.Nombre,
        ["Desc_plaza"] = p.Descripcion,
        ["Sala_plaza"] = p.Salario,
        ["Desc_contrato"] = Nombre(d.Contratos, p.IdContrato),
        ["Desc_dedi"] = Nombre(d.Dedicaciones, p.IdDedi),
        ["Desc_pcat"] = Nombre(d.CategoriasPlazas, p.IdCatPlaza),
        ["Ciudad"] = d.Departamentos.Find(i => i.Id == c.IdDepart)?.Ciudad,
        ["Periodo"] = c.Periodo,
        ["Nomb_convo"] = c.Nombre,
        ["Desc_convo"] = c.Descripcion,
        ["EsPostulado"] = correo == null ? null : d.Postulaciones.Any(x => x.Correo == correo && x.IdPlaza == p.Id) ? "1" : "0",
        ["IdConvo"] = p.IdConvo,
        ["IdCatPlaza"] = p.IdCatPlaza,
        ["IdContrato"] = p.IdContrato,
        ["IdDedi"] = p.IdDedi,
        ["Enabled"] = p.Enabled
    };
}

// The enabled positions of an enabled call, by position category; from the open calls' list
// only while the call is open.
IResult PlazasPorCategoria(string id, string correo, bool soloAbierta)
{
    var c = Convo(id);
    if (c == null || !c.Enabled || (soloAbierta && !Abierta(c))) return Results.Ok(new { data = Array.Empty<object>() });
    var data = d.Plazas.Where(p => p.IdConvo == id && p.Enabled).GroupBy(p => p.IdCatPlaza).Select(g => new
    {
        IdCat = g.Key,
        NombCat = Nombre(d.CategoriasPlazas, g.Key),
        Plazas = g.Select(p => PlazaVista(p, correo))
    });
    return Results.Ok(new { data });
}

// Null when nobody applied to the position.
object[] Postulados(string idPlaza, HttpRequest req)
{
    var lista = d.Postulaciones.Where(x => x.IdPlaza == idPlaza).Select(x =>
    {
        var u = UsuarioDe(x.Correo);
        return (object)new
        {
            NombreParticipante = u.Nombres + " " + u.Apellidos,
            EmailParticipante = u.Correo,
            TeleParticipante = u.Celular,
            FechaPostula = x.Fecha,
            FileCurriculum = Url(req, u.Curriculo)
        };
    }).ToArray();
    return lista.Length == 0 ? null : lista;
}

IResult GuardarConvo(Convocatoria c, FormConvo f, bool nueva)
{
    if (string.IsNullOrWhiteSpace(f.nomb_convo)) return Error("Ingrese el nombre de la convocatoria");
    if (!d.Periodos.Contains(f.periodo) || !Existe(d.Categorias, f.idcategoria) || !Existe(d.Departamentos, f.iddepart))
    {
        return Error("Seleccione el periodo, la categoría y el departamento");
    }
    if (!DateTime.TryParseExact(f.fini_convo, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var inicio)
        || !DateTime.TryParseExact(f.ffin_convo, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var fin)
        || fin < inicio)
    {
        return Error("La fecha de fin no puede ser anterior a la de inicio");
    }
    (c.Nombre, c.Descripcion, c.Inicio, c.Fin) = (f.nomb_convo, f.desc_convo, inicio, fin);
    (c.Periodo, c.IdCategoria, c.IdDepart, c.Enabled) = (f.periodo, f.idcategoria, f.iddepart, f.enable == "1");
    if (nueva) d.Convocatorias.Add(c);
    return Results.Ok(new { data = c.Id });
}

IResult GuardarPlaza(Plaza p, FormPlaza f, bool nueva)
{
    if (string.IsNullOrWhiteSpace(f.nomb_plaza)) return Error("Ingrese el nombre de la plaza");
    if (Convo(f.idconvo) == null) return Error("La convocatoria no existe");
    if (!Existe(d.CategoriasPlazas, f.idcatplaza) || !Existe(d.Contratos, f.idcontrato) || !Existe(d.Dedicaciones, f.iddedic))
    {
        return Error("Seleccione la categoría, el contrato y la dedicación");
    }
    (p.Nombre, p.Descripcion, p.Salario, p.IdConvo) = (f.nomb_plaza, f.desc_plaza, f.sala_plaza, f.idconvo);
    (p.IdCatPlaza, p.IdContrato, p.IdDedi, p.Enabled) = (f.idcatplaza, f.idcontrato, f.iddedic, f.enable == "1");
    if (nueva) d.Plazas.Add(p);
    return Results.Ok(new { data = p.Id });
}

/* Request bodies, named as the app sends them */

record Login(string correo);
record ValOtp(string correo, string otp, string hotp);
record Registro(string dni, string nombres, string apellidos, string correo, string celular);
record Actualizacion(string nombres, string apellidos, string celular);
record Postular(string idplaza);
record FormConvo(string nomb_convo, string desc_convo, string fini_convo, string ffin_convo, string periodo, string idcategoria, string iddepart, string enable);
record FormPlaza(string nomb_plaza, string desc_plaza, string sala_plaza, string idcatplaza, string idcontrato, string iddedic, string idconvo, string enable);

/* The data, as seed.json holds it */

class Datos
{
    public List<string> Periodos { get; set; }
    public List<Item> Categorias { get; set; }
    public List<Item> Departamentos { get; set; }
    public List<Item> Dedicaciones { get; set; }
    public List<Item> Contratos { get; set; }
    public List<Item> CategoriasPlazas { get; set; }
    public List<Usuario> Usuarios { get; set; }
    public List<Convocatoria> Convocatorias { get; set; }
    public List<Plaza> Plazas { get; set; }
    public List<Postulacion> Postulaciones { get; set; }
}

class Item
{
    public string Id { get; set; }
    public string Codigo { get; set; }
    public string Nombre { get; set; }
    public string Ciudad { get; set; }
}

class Usuario
{
    public string Dni { get; set; }
    public string Nombres { get; set; }
    public string Apellidos { get; set; }
    public string Correo { get; set; }
    public string Celular { get; set; }
    public List<string> Roles { get; set; }
    public string IdDepart { get; set; }
    public string Curriculo { get; set; }
    public string FechaCurriculo { get; set; }
}

class Convocatoria
{
    public string Id { get; set; }
    public string Nombre { get; set; }
    public string Descripcion { get; set; }
    public DateTime Inicio { get; set; }
    public DateTime Fin { get; set; }
    public string Periodo { get; set; }
    public string IdCategoria { get; set; }
    public string IdDepart { get; set; }
    public bool Enabled { get; set; }
}

class Plaza
{
    public string Id { get; set; }
    public string IdConvo { get; set; }
    public string Nombre { get; set; }
    public string Descripcion { get; set; }
    public string Salario { get; set; }
    public string IdCatPlaza { get; set; }
    public string IdContrato { get; set; }
    public string IdDedi { get; set; }
    public bool Enabled { get; set; }
}

class Postulacion
{
    public string Correo { get; set; }
    public string IdPlaza { get; set; }
    public string Fecha { get; set; }
}
