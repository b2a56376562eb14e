/*
 * Servidor: sustituto local (stand-in) de los tres servidores que la app usa y que aquí no existen:
 *  - el servidor de autorización (AuthServerUtils): {base}/AuthorizationServer/api/auth/token y
 *    .../api/mobilregistro/{crear,validar,borrar};
 *  - la API de recursos (todos los *ServerUtils menos BrataLioServerUtils):
 *    {urlresources}/Mobil/SEWResourcesApi/api/...;
 *  - el servidor de entregas (BrataLioServerUtils): {base}/bratalioserver/api/procesoentrega/...
 * Escucha sólo en 127.0.0.1, en el puerto de --urls (5080 si no se da; 0 = uno libre). Todo es POST
 * con JSON y las respuestas tienen la forma exacta que deserializa cada método de 001.
 * Los datos salen de datos.json (un colegio pequeño) y viven en memoria mientras dura el proceso:
 * las lecturas reflejan las escrituras anteriores. El token es de tres partes (HMAC-SHA256 con una
 * llave que se genera al arrancar) y su urlresources es la dirección de este mismo servidor tal como
 * la ve la petición. Como aquí no hay autenticador en el teléfono, el código de doble factor vigente
 * (y el de recuperación) se escriben en la consola, como un mensaje enviado al usuario.
 */
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResourceAPI.Entidades;

namespace Servidor
{
    public static class Programa
    {
        public static void Main(string[] args)
        {
            var app = Crear(args);
            app.Start();
            Console.WriteLine("Servidor sustituto escuchando en " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }

        /// <summary>
        /// Arma el servidor (sin arrancarlo) y carga el estado desde datos.json.
        /// </summary>
        public static WebApplication Crear(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            string urls = builder.Configuration["urls"];
            int puerto = string.IsNullOrEmpty(urls) ? 5080 : int.Parse(urls.Split(';')[0].TrimEnd('/').Split(':').Last());
            builder.WebHost.UseUrls($"http://127.0.0.1:{puerto}");
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            Estado.Reiniciar();
            app.MapPost("/AuthorizationServer/api/{**ruta}", (HttpContext c, string ruta) => Atender(c, Autorizacion.Tabla, ruta));
            app.MapPost("/Mobil/SEWResourcesApi/api/{**ruta}", (HttpContext c, string ruta) => Atender(c, Recursos.Tabla, ruta));
            app.MapPost("/bratalioserver/api/{**ruta}", (HttpContext c, string ruta) =>
                ruta.StartsWith("procesoentrega/") ? Atender(c, Recursos.Tabla, "biosafe/" + ruta) : Task.FromResult(Results.NotFound()));
            return app;
        }

        static async Task<IResult> Atender(HttpContext c, Dictionary<string, Manejador> tabla, string ruta)
        {
            if (!tabla.TryGetValue(ruta.ToLowerInvariant(), out var m))
                return Results.NotFound();
            string cuerpo = await new StreamReader(c.Request.Body).ReadToEndAsync();
            TokenPayload sesion = Fichas.Validar(c.Request.Headers.Authorization.ToString());
            if (m.ConToken && sesion == null)
                return Results.Unauthorized();
            var q = new Peticion
            {
                Sesion = sesion,
                Base = $"{c.Request.Scheme}://{c.Request.Host}",
            };
            object respuesta;
            int http = 200;
            lock (Estado.Cerrojo)
            {
                try
                {
                    q.Cuerpo = string.IsNullOrWhiteSpace(cuerpo) ? new JObject() : JToken.Parse(cuerpo);
                    object datos = m.Funcion(q);
                    respuesta = m.Forma == Forma.Sobre ? new ResponseGenerico<object> { StatusCode = 200, Message = "", Data = datos } : datos;
                }
                catch (Exception e)
                {
                    var r = e as Rechazo ?? new Rechazo(400, "Petición no válida: " + e.Message);
                    Console.WriteLine($"[{ruta}] {r.Codigo}: {r.Message}");
                    respuesta = new ResponseBase { StatusCode = r.Codigo, Message = r.Message };
                    if (m.Forma == Forma.Desnudo) { http = r.Codigo; respuesta = r.Message; }
                }
            }
            return Results.Content(JsonConvert.SerializeObject(respuesta, m.Ajustes), "application/json", Encoding.UTF8, http);
        }
    }

    /// <summary>
    /// Sobre: ResponseGenerico&lt;T&gt; con StatusCode/Message/Data; Desnudo: el T solo (los errores van
    /// como estado HTTP); Completo: la función ya devuelve la respuesta entera (servidor de autorización).
    /// </summary>
    public enum Forma { Sobre, Desnudo, Completo }

    public sealed record Manejador(Func<Peticion, object> Funcion, Forma Forma = Forma.Sobre, bool ConToken = true, JsonSerializerSettings Ajustes = null);

    /// <summary>
    /// Respuesta negada: StatusCode y mensaje (en español) dentro del sobre.
    /// </summary>
    public sealed class Rechazo(int codigo, string mensaje) : Exception(mensaje)
    {
        public int Codigo => codigo;
    }

    /// <summary>
    /// Una petición: el cuerpo JSON, la sesión del token (null si no trae uno válido) y la dirección
    /// base con que llegó.
    /// </summary>
    public sealed class Peticion
    {
        public JToken Cuerpo;
        public TokenPayload Sesion;
        public string Base;

        public JObject P => Cuerpo as JObject ?? new JObject();
        JToken Valor(string k) => P[k] is { Type: not JTokenType.Null } t ? t : null;
        public string Texto(string k) => Valor(k) is JValue v ? Convert.ToString(v.Value, System.Globalization.CultureInfo.InvariantCulture) : null;
        public bool Bool(string k) => Valor(k)?.ToObject<bool>() ?? false;
        public DateTime? Fecha(string k) => Valor(k)?.ToObject<DateTime>();
        public T Obj<T>(string k) => Valor(k) is { } t ? t.ToObject<T>() : default;
    }

    /// <summary>
    /// Tokens de tres partes firmados con HMAC-SHA256 y una llave propia de este proceso.
    /// </summary>
    public static class Fichas
    {
        static readonly byte[] Llave = RandomNumberGenerator.GetBytes(32);

        static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        static string Firma(string datos) => B64(HMACSHA256.HashData(Llave, Encoding.UTF8.GetBytes(datos)));

        public static string Emitir(TokenPayload carga)
        {
            string datos = B64(Encoding.UTF8.GetBytes("{\"typ\":\"JWT\",\"alg\":\"HS256\"}")) + "." + B64(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(carga)));
            return datos + "." + Firma(datos);
        }

        /// <summary>
        /// La carga del token "Bearer ..." si lo emitió este servidor y no ha vencido; si no, null.
        /// </summary>
        public static TokenPayload Validar(string autorizacion)
        {
            if (autorizacion == null || !autorizacion.StartsWith("Bearer "))
                return null;
            string[] partes = autorizacion.Substring(7).Trim().Split('.');
            if (partes.Length != 3 || !CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(Firma(partes[0] + "." + partes[1])), Encoding.ASCII.GetBytes(partes[2])))
                return null;
            var carga = JsonConvert.DeserializeObject<TokenPayload>(Encoding.UTF8.GetString(ResourceAPI.Entidades.Utils.AuthServerUtils.base64urldecode(partes[1])));
            return carga.exp > DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? carga : null;
        }
    }
}
