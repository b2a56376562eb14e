// El servidor de autorización sustituto: registro del dispositivo con usuario y contraseña del
// portal, emisión del token y validación/baja del registro (lo que llama AuthServerUtils).
using System.Security.Cryptography;
using System.Text;
using ResourceAPI.Entidades;
using static Servidor.Estado;

namespace Servidor
{
    public static class Autorizacion
    {
        public const int Vigencia = 4 * 3600;

        public static readonly Dictionary<string, Manejador> Tabla = new()
        {
            ["mobilregistro/crear"] = new(Crear, Forma.Completo, false),
            ["auth/token"] = new(EmitirToken, Forma.Completo, false),
            ["mobilregistro/validar"] = new(Validar, Forma.Completo, false),
            ["mobilregistro/borrar"] = new(Borrar, Forma.Completo),
        };

        static object Crear(Peticion q)
        {
            var req = q.Cuerpo.ToObject<MobilRegistroRequest>();
            if (req?.Login == null)
                throw new Rechazo(400, "Faltan los datos de acceso.");
            if (!string.Equals(req.Login.Portal, D.Portal, StringComparison.OrdinalIgnoreCase))
                throw new Rechazo(404, "No existe la institución indicada.");
            var c = D.Cuentas.Find(x => string.Equals(x.Usuario, req.Login.UserName, StringComparison.OrdinalIgnoreCase) && x.Password == req.Login.Password)
                ?? throw new Rechazo(401, "Usuario o contraseña incorrectos.");
            string uid = IdRegistro(c.Persona);
            Registros[uid] = new Registro
            {
                Persona = c.Persona,
                Usuario = c.Usuario,
                Cuenta = new CuentaMobil { Id = uid, Fecha = DateTime.Now, Tecnologia = req.Tecnologia, NombreDispositivo = req.NombreDispositivo, NumeroSerie = req.NumeroSerie, RegistroPush = req.RegistroPush, Status = 1, Portal = D.Portal },
            };
            Console.WriteLine($"[registro] {c.Usuario}: dispositivo registrado, token push {(string.IsNullOrEmpty(req.RegistroPush) ? "(ninguno)" : req.RegistroPush)}");
            var p = Persona(c.Persona);
            return new MobilRegistroResponse
            {
                StatusCode = 200,
                Message = "",
                IdMobilRegistro = uid,
                Persona = p,
                Roles = D.Roles.Where(r => p.Roles.Contains(r.Id)).ToList(),
            };
        }

        /// <summary>
        /// El secreto de la app no se compara con ninguno (aquí no hay uno real): basta un UID vivo.
        /// </summary>
        static object EmitirToken(Peticion q)
        {
            string uid = q.Texto("UID") ?? "";
            if (string.IsNullOrEmpty(q.Texto("Secret")))
                throw new Rechazo(401, "Falta el secreto de la aplicación.");
            if (Buscar(uid) is not { } r || r.Cuenta.Status != 1)
                throw new Rechazo(401, "El registro móvil no es válido.");
            var p = Persona(r.Persona);
            long ahora = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string token = Fichas.Emitir(new TokenPayload
            {
                sub = p.Id, colegio = D.Portal, name = $"{p.Nombre} {p.ApellidoPaterno} {p.ApellidoMaterno}", role = Rol(p),
                iss = "Servidor", aud = "BrataLio", urlresources = q.Base, nbf = (int)ahora, exp = (int)(ahora + Vigencia),
            });
            return new TokenResponse { StatusCode = 200, Message = "", access_token = token, token_type = "bearer", expires_in = Vigencia.ToString() };
        }

        /// <summary>
        /// El id de registro es "persona.id.firma", firmado con LlaveRegistros de datos.json: vale aun
        /// después de reiniciar el servidor. Registros guarda los de este proceso (y sus bajas).
        /// </summary>
        static string IdRegistro(string persona)
        {
            string datos = persona + "." + Guid.NewGuid().ToString("N");
            return datos + "." + Firma(datos);
        }

        static string Firma(string datos) => Convert.ToHexString(HMACSHA256.HashData(Encoding.UTF8.GetBytes(D.LlaveRegistros), Encoding.UTF8.GetBytes(datos)));

        static Registro Buscar(string uid)
        {
            if (Registros.TryGetValue(uid, out var r)) return r;
            var p = uid.Split('.');
            var c = p.Length == 3 && p[2] == Firma(p[0] + "." + p[1]) ? D.Cuentas.Find(x => x.Persona == p[0]) : null;
            return c == null ? null : Registros[uid] = new Registro
            {
                Persona = c.Persona, Usuario = c.Usuario,
                Cuenta = new CuentaMobil { Id = uid, Fecha = DateTime.Now, Status = 1, Portal = D.Portal },
            };
        }

        static Registro RegistroVivo(Peticion q) =>
            Buscar(q.Texto("RegistroMobil") ?? "") is { } r && r.Cuenta.Status == 1 && r.Persona == q.Texto("Persona")
            && string.Equals(q.Texto("Portal"), D.Portal, StringComparison.OrdinalIgnoreCase) ? r : null;

        /// <summary>
        /// 203 si el registro ya no está vinculado (o nunca existió).
        /// </summary>
        static object Validar(Peticion q) => RegistroVivo(q) != null
            ? new ResponseBase { StatusCode = 200, Message = "Registro válido." }
            : new ResponseBase { StatusCode = 203, Message = "El registro móvil no está vinculado." };

        static object Borrar(Peticion q)
        {
            var r = RegistroVivo(q);
            if (r == null || r.Persona != q.Sesion.sub)
                throw new Rechazo(404, "No se encontró el registro móvil.");
            r.Cuenta.Status = 0;
            return new ResponseGenerico<CuentaMobil> { StatusCode = 200, Message = "", Data = r.Cuenta };
        }
    }
}
