// La API de recursos y el servidor de entregas sustitutos: los servicios que la app llama, cada uno
// calculado con la petición y el estado. Los demás servicios de 001 están en Genericos.cs.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResourceAPI.Entidades;
using static Servidor.Estado;

namespace Servidor
{
    public static class Recursos
    {
        static Manejador S(Func<Peticion, object> f) => new(f);
        static Manejador Desnudo(Func<Peticion, object> f) => new(f, Forma.Desnudo);

        public static readonly Dictionary<string, Manejador> Tabla = new()
        {
            ["biosafe/datoscuenta"] = S(DatosCuenta),
            ["resources/bratalio/datoscuenta"] = S(DatosCuenta),
            ["biosafe/datosalumnosarecoger"] = S(q => DatosVPT(PersonaPermitida(q, q.Texto("IdPersona")), false, true, false)),
            ["biosafe/datosrecogerconqr"] = S(q => DatosVPT(PersonaPermitida(q, q.Texto("IdPersona")), false, q.Bool("TraerFotos"), true)),
            ["resources/datoscuenta"] = S(DatosCuentaCompleta),
            ["resources/datoscuentainiciales"] = S(DatosCuentaCompleta),
            ["resources/datoscuentaminimos"] = S(DatosCuentaCompleta),
            ["resources/datosfinancierosalumno"] = S(DatosCuentaCompleta),
            ["resources/tienedoblefactoractivo"] = S(q => CuentaPropia(q)?.DobleFactor == true),
            ["resources/aplicatofadec"] = S(AplicaTofa),
            ["resources/validarcodigotfa"] = S(ValidarTfa),
            ["resources/desactivardoblefactor"] = S(DesactivarTfa),
            ["biosafe/obtenconfiguracionbse"] = S(Configuracion),
            ["biosafe/obtenflujo"] = S(q => Flujo(PersonaPermitida(q, q.Texto("Persona")))),
            ["biosafe/guardacuestionario"] = S(GuardaCuestionario),
            ["biosafe/guardapersonaingreso"] = S(GuardaIngreso),
            ["biosafe/guardapersonaingresosimple"] = S(GuardaIngresoSimple),
            ["biosafe/historialingreso"] = S(Historial),
            ["biosafe/enviarqr"] = S(EnviarQR),
            ["resources/obtenjsonpersona"] = S(JsonPersona),
            ["resources/busquedapersonas"] = S(q => Buscar(q).ToList()),
            ["resources/bratalio/busquedapersonas"] = S(q => Buscar(q).Select(p => Vpt(p, true)).ToList()),
            ["resources/guardapersona"] = S(GuardaPersona),
            ["resources/datosfiltrosbase"] = S(q => D.Filtros),
            ["resources/profesorclases"] = S(q => ClasesDe(q.Texto("IdPersona"), q.Texto("Plantel"))),
            ["resources/gruposdeasistencia"] = S(GruposDeAsistencia),
            ["resources/registrodeasistencia"] = S(RegistroAsistencia),
            ["resources/guardaregistrodeasistencia"] = S(GuardaAsistencia),
            ["biosafe/procesoentrega/get"] = Desnudo(q => FiltraEntregas(q).ToList()),
            ["biosafe/procesoentrega/getalumnosentregados"] = Desnudo(q => FiltraEntregas(q).Where(e => e.Status == (short)ProcesoEntregaStatus.Entregado).Select(e => e.Alumno).Distinct().ToList()),
            ["biosafe/procesoentrega/getalumnosencolegio"] = Desnudo(AlumnosEnColegio),
            ["biosafe/procesoentrega/addupdate"] = Desnudo(AgregaEntregas),
        };

        static Recursos() => Genericos.Agregar(Tabla);

        #region Cuenta

        static object DatosCuenta(Peticion q) => DatosVPT(PersonaPermitida(q, q.Texto("IdPersona") ?? q.Sesion.sub), q.Bool("IncluirBanner"), true, false);

        /// <summary>
        /// Datos de la cuenta para recoger alumnos: sus alumnos (con el estado de hoy), quiénes más
        /// pueden recogerlos, puertas, geocercas y horarios. Con paraEntregar (datosrecogerconqr), Alumnos
        /// es null si no tiene alumnos y Autorizados sólo va (con quienes pueden recogerlo) si es alumno.
        /// </summary>
        static DatosCuentaVPT DatosVPT(Persona p, bool banner, bool fotos, bool paraEntregar)
        {
            var ids = AlumnosDe(p.Id);
            var persona = Clonar(p);
            if (!fotos)
                persona.Foto = persona.FotoMicro = null;
            return new DatosCuentaVPT
            {
                Apariencia = new Apariencia { Color = D.Apariencia.Color, Banner = banner ? D.Apariencia.Banner : null },
                Persona = persona,
                PortalNombre = D.PortalNombre,
                Alumnos = paraEntregar && ids.Count == 0 ? null : ids.Select(Alumno).Where(a => a != null).Select(a => AlumnoRecoger(a, fotos)).ToList(),
                Autorizados = paraEntregar && Alumno(p.Id) == null ? null : ids.Concat(Alumno(p.Id) != null ? new[] { p.Id } : new string[0]).SelectMany(ResponsablesDe)
                    .Where(x => x.Id != p.Id).DistinctBy(x => x.Id).Select(x => Vpt(x, fotos)).ToList(),
                Geocercas = D.Geocercas,
                Puertas = D.Puertas,
                HorariosSalida = D.HorariosSalida,
                Configuracion = new VariablesConfiguracion { Variables = D.Variables },
            };
        }

        static AlumnoRecoger AlumnoRecoger(AlumnoDato a, bool fotos)
        {
            var p = Persona(a.Persona);
            var hoy = Entregas.LastOrDefault(e => e.Alumno.ToString() == a.Persona && e.Fecha.Date == DateTime.Today);
            return new AlumnoRecoger
            {
                ID = a.Persona, Grupo = a.Grupo, Matricula = a.Matricula, NombreCompleto = Nombre(p), IDGeocerca = a.IDGeocerca,
                IDPuerta = a.IDPuerta, IDHorario = a.IDHorario, Status = hoy?.Status ?? 0, Foto = fotos ? p.Foto : null,
            };
        }

        static PersonaVPT Vpt(Persona p, bool fotos) => new PersonaVPT
        {
            Id = p.Id, Nombre = p.Nombre, ApPaterno = p.ApellidoPaterno, ApMaterno = p.ApellidoMaterno, Foto = fotos ? p.Foto : null, Telefonos = p.Telefonos ?? new(),
        };

        static object DatosCuentaCompleta(Peticion q)
        {
            var p = PersonaPermitida(q, q.Texto("IdPersona") ?? q.Sesion.sub);
            var a = Alumno(p.Id);
            var clases = ClasesDe(p.Id, null);
            Plantel PlantelDe(string grupo) => D.Filtros.Planteles.Find(x => x.Clave == D.Filtros.Grupos.Find(g => g.Clave == grupo)?.Plantel);
            return new DatosCuenta
            {
                Persona = p,
                PortalNombre = D.PortalNombre,
                Asociados = AlumnosDe(p.Id).Select(Persona).ToList(),
                Familiares = AlumnosDe(p.Id).Select(x => new Familiar { Parentesco = "Hijo(a)", Persona = Persona(x) })
                    .Concat(ResponsablesDe(p.Id).Select(x => new Familiar { Parentesco = "Tutor", Persona = x })).ToList(),
                Alumno = a == null ? null : new ResourceAPI.Entidades.Alumno
                {
                    PlantelesAlumno = new() { new PlantelAlumno { PlantelId = PlantelDe(a.Grupo)?.Clave, PlantelDescripcion = PlantelDe(a.Grupo)?.Nombre, PeriodosEscolaresAlumno = a.Inscripciones } },
                },
                Profesor = clases.Count == 0 ? null : new Profesor
                {
                    PlantelesProfesor = D.Filtros.Planteles.Select(x => new PlantelProfesor { PlantelId = x.Clave, PlantelDescripcion = x.Nombre, PeriodoEscDepAcademicoProfesor = new(), Clases = ClasesDe(p.Id, x.Clave) }).ToList(),
                },
                PeriodosCobranzaEstadoCta = new(),
                PeriodosCobranzaComprobantes = new(),
                PeriodosCobranzaFichasDep = new(),
                Apariencia = D.Apariencia,
                Configuracion = new VariablesConfiguracion { Variables = D.Variables },
            };
        }

        #endregion

        #region Doble factor

        /// <summary>
        /// Código de 6 dígitos que cambia cada minuto, calculado del secreto de la persona (HMAC-SHA1
        /// del número de minuto, como un autenticador por tiempo). Vale el minuto actual y el anterior.
        /// </summary>
        public static string CodigoTfa(string secreto, long minuto = -1)
        {
            if (minuto < 0)
                minuto = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 60;
            byte[] h = HMACSHA1.HashData(Encoding.UTF8.GetBytes(secreto), BitConverter.GetBytes(minuto).Reverse().ToArray());
            int o = h[^1] & 0xF;
            return ((((h[o] & 0x7F) << 24) | (h[o + 1] << 16) | (h[o + 2] << 8) | h[o + 3]) % 1000000).ToString("D6");
        }

        /// <summary>
        /// La cuenta de la persona del parámetro "Persona", que debe ser quien llama.
        /// </summary>
        static Cuenta CuentaPropia(Peticion q)
        {
            if (q.Texto("Persona") != q.Sesion.sub)
                throw new Rechazo(403, "Sólo puede consultar el doble factor de su propia cuenta.");
            return D.Cuentas.Find(c => c.Persona == q.Sesion.sub);
        }

        static Cuenta CuentaConTfa(Peticion q) =>
            CuentaPropia(q) is { DobleFactor: true } c ? c : throw new Rechazo(404, "La cuenta no tiene activo el doble factor.");

        static void EnviarCodigo(Cuenta c) =>
            Console.WriteLine($"[doble factor] {c.Usuario}: código {CodigoTfa(c.SecretoTFA)} (vale este minuto y el siguiente); código de recuperación {c.SecretoTFA}");

        /// <summary>
        /// Devuelve el secreto de la cuenta (la app lo guarda, lo manda como Sk y lo usa como código de
        /// recuperación) y "envía" el código vigente a la consola.
        /// </summary>
        static object AplicaTofa(Peticion q)
        {
            var c = CuentaConTfa(q);
            EnviarCodigo(c);
            return c.SecretoTFA;
        }

        static object ValidarTfa(Peticion q)
        {
            var c = CuentaConTfa(q);
            long minuto = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 60;
            string cd = q.Texto("Cd")?.Trim();
            bool valido = q.Texto("Sk") == c.SecretoTFA && (cd == CodigoTfa(c.SecretoTFA, minuto) || cd == CodigoTfa(c.SecretoTFA, minuto - 1));
            if (!valido)
                EnviarCodigo(c);
            return valido;
        }

        static object DesactivarTfa(Peticion q)
        {
            CuentaConTfa(q).DobleFactor = false;
            return true;
        }

        #endregion

        #region Ingreso (cuestionario y temperatura)

        /// <summary>
        /// El horario de operación del archivo (sólo cuenta su hora) puesto en la fecha de hoy.
        /// </summary>
        static object Configuracion(Peticion q)
        {
            var c = Clonar(D.ConfiguracionBSE);
            c.OperacionInicio = DateTime.Today + c.OperacionInicio.TimeOfDay;
            c.OperacionFin = DateTime.Today + c.OperacionFin.TimeOfDay;
            return c;
        }

        /// <summary>
        /// Decide el ingreso de hoy: pide el cuestionario si no ha entrado ya; lleva el de hoy si lo
        /// respondió; no puede asistir si lo reprobó o si su último ingreso de hoy fue rechazado.
        /// </summary>
        static FlujoBSE Flujo(Persona p)
        {
            long id = long.Parse(p.Id);
            var f = Clonar(D.FlujoBSE);
            var contestado = Cuestionarios.LastOrDefault(c => c.Persona == id && c.FechayHora.Date == DateTime.Today);
            var ultimo = Ingresos.LastOrDefault(i => i.Persona == id && i.Fecha.Date == DateTime.Today);
            var responsables = ResponsablesDe(p.Id).Append(p);
            f.IdPersona = id;
            f.NombrePersona = Nombre(p);
            f.TipoUsuario = int.Parse(Rol(p));
            f.FotoMicro = p.FotoMicro ?? p.Foto;
            f.PedirCuestionario = f.PedirCuestionario == true && ultimo?.Admitido != true;
            f.Cuestionario = contestado != null ? Clonar(contestado) : new CuestionarioCOVID { Persona = id, Preguntas = f.Cuestionario.Preguntas };
            f.PuedeAsistir = contestado?.Valido != false && ultimo?.Admitido != false;
            f.Inscripciones = Alumno(p.Id)?.Inscripciones ?? new();
            f.DatosExtra ??= new();
            f.DestinatarioE = string.Join(";", responsables.SelectMany(x => x.CuentasWeb ?? new()).Where(x => x.Tipo == "EMAIL").Select(x => x.Cuenta));
            f.DestinatarioP = string.Join(";", responsables.SelectMany(x => x.Telefonos ?? new()).Select(x => x.Numero));
            return f;
        }

        /// <summary>
        /// Guarda el cuestionario con las respuestas comparadas contra las preguntas vigentes; Data es
        /// si resultó válido (toda Respuesta igual a su ValorCorrecto).
        /// </summary>
        static object GuardaCuestionario(Peticion q)
        {
            var c = q.Obj<CuestionarioCOVID>("Cuestionario") ?? throw new Rechazo(400, "Falta el cuestionario.");
            var p = PersonaPermitida(q, c.Persona.ToString());
            var vigentes = D.FlujoBSE.Cuestionario.Preguntas;
            if (c.Preguntas == null || c.Preguntas.Count != vigentes.Count || c.Preguntas.Zip(vigentes).Any(x => x.First.Pregunta != x.Second.Pregunta))
                throw new Rechazo(400, "El cuestionario no corresponde al vigente.");
            c.Preguntas.Zip(vigentes).ToList().ForEach(x => x.First.ValorCorrecto = x.Second.ValorCorrecto);
            c.Valido = c.Preguntas.All(x => x.Respuesta == x.ValorCorrecto);
            c.FechayHora = DateTime.Now;
            if (c.AplicoCuestionario == 0)
                c.AplicoCuestionario = long.Parse(q.Sesion.sub);
            Cuestionarios.Add(c);
            Console.WriteLine($"[cuestionario] {Nombre(p)}: {(c.Valido == true ? "válido" : "no válido")}");
            return c.Valido.Value;
        }

        static PersonaIngreso Registrar(PersonaIngreso r, string descripcion)
        {
            var p = Persona(r.Persona.ToString()) ?? throw new Rechazo(404, $"No existe la persona {r.Persona}.");
            if (r.Temperatura > D.FlujoBSE.TemperaturaMaxima)
                r.Admitido = false;
            r.PuntoControlDescripcion ??= descripcion ?? D.Puertas.Find(x => x.ID == r.PuntoControl.ToString())?.Descripcion;
            if (r.Fecha == default)
                r.Fecha = r.Hora = DateTime.Now;
            Ingresos.Add(r);
            Console.WriteLine($"[ingreso] {Nombre(p)} en {r.PuntoControlDescripcion}: {(r.Admitido == true ? "admitido" : "no admitido")}{(r.Temperatura != null ? $", {r.Temperatura:0.0} °C" : "")}");
            return r;
        }

        static object GuardaIngreso(Peticion q)
        {
            Registrar(q.Obj<PersonaIngreso>("RegistroDeIngreso") ?? throw new Rechazo(400, "Falta el registro de ingreso."), q.Texto("DescripcionPuntoControl"));
            return true;
        }

        /// <summary>
        /// Registra el ingreso de "Persona" en "PuntoControl" según su flujo de hoy y devuelve el flujo
        /// resultante.
        /// </summary>
        static object GuardaIngresoSimple(Peticion q)
        {
            var p = PersonaPermitida(q, q.Texto("Persona"));
            var f = Flujo(p);
            Registrar(new PersonaIngreso
            {
                Persona = f.IdPersona, PuntoControl = long.TryParse(q.Texto("PuntoControl"), out long pc) ? pc : 0, Fecha = DateTime.Now, Hora = DateTime.Now,
                Admitido = f.PuedeAsistir && (f.PedirCuestionario != true || f.Cuestionario.Valido == true),
                Guardia = EsPersonal(q.Sesion.sub) ? long.Parse(q.Sesion.sub) : null,
            }, null);
            return Flujo(p);
        }

        static object Historial(Peticion q)
        {
            var p = PersonaPermitida(q, q.Texto("Persona"));
            DateTime desde = (q.Fecha("Fecha") ?? DateTime.Today.AddDays(-7)).Date;
            return Ingresos.Where(i => i.Persona.ToString() == p.Id && i.Fecha >= desde).OrderByDescending(i => i.Hora).ToList();
        }

        #endregion

        #region Personas

        /// <summary>
        /// El texto del QR de la persona: DatosPersonaJSON en JSON; CodigoDeValidacion son los primeros
        /// 8 hexadecimales del SHA-256 de "portal,id".
        /// </summary>
        static object JsonPersona(Peticion q)
        {
            var p = PersonaPermitida(q, q.Texto("Id"));
            return JsonConvert.SerializeObject(new DatosPersonaJSON
            {
                Portal = D.Portal, Id = p.Id, ApPaterno = p.ApellidoPaterno, ApMaterno = p.ApellidoMaterno, Nombre = p.Nombre,
                Matricula = Alumno(p.Id)?.Matricula ?? "", ClavePersonal = p.IdPersonal ?? "",
                CodigoDeValidacion = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(D.Portal + "," + p.Id)))[..8],
            });
        }

        static string Normaliza(string s) => new string((s ?? "").Normalize(NormalizationForm.FormD)
            .Where(ch => CharUnicodeInfo.GetUnicodeCategory(ch) != UnicodeCategory.NonSpacingMark).ToArray()).ToLowerInvariant();

        /// <summary>
        /// Personas por "IdPersonas" y/o por "Filtro" (cada palabra debe estar en el nombre completo,
        /// sin distinguir mayúsculas ni acentos), y por "TipoUsuario" si se da; con "IdPersonas", en su orden.
        /// </summary>
        static IEnumerable<Persona> Buscar(Peticion q)
        {
            var ids = q.Obj<List<string>>("IdPersonas");
            string tipo = q.Texto("TipoUsuario");
            var palabras = Normaliza(q.Texto("Filtro")).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return D.Personas.Where(p => (ids == null || ids.Contains(p.Id)) && (string.IsNullOrEmpty(tipo) || p.Roles?.Contains(tipo) == true)
                && palabras.All(w => Normaliza(Nombre(p)).Contains(w))).OrderBy(p => ids?.IndexOf(p.Id) ?? 0);
        }

        /// <summary>
        /// Da de alta la persona (o la actualiza si trae un Id existente); sus Asociados la ligan a los
        /// alumnos como tutor o autorizado.
        /// </summary>
        static object GuardaPersona(Peticion q)
        {
            var p = q.Obj<Persona>("Persona");
            if (string.IsNullOrWhiteSpace(p?.Nombre) || string.IsNullOrWhiteSpace(p.ApellidoPaterno))
                throw new Rechazo(400, "Faltan el nombre o el apellido paterno de la persona.");
            int i = D.Personas.FindIndex(x => x.Id == p.Id);
            if (i >= 0)
                D.Personas[i] = p;
            else
            {
                p.Id = (D.Personas.Max(x => long.Parse(x.Id)) + 1).ToString();
                D.Personas.Add(p);
            }
            Console.WriteLine($"[personas] guardada {p.Id}: {Nombre(p)}{(q.Bool("EnviarQR") ? "; se envía su QR por correo" : "")}");
            return true;
        }

        /// <summary>
        /// El QR de cada persona va a su correo o, si se piden tutelados ("Tutoreado") o quien pide es
        /// su tutor, al de su tutor (quien pide, si es uno de ellos). Si a alguna no hay a quién
        /// enviarlo, no se envía nada.
        /// </summary>
        static object EnviarQR(Peticion q)
        {
            var envios = (q.Obj<List<string>>("Personas") ?? new()).Select(id => PersonaPermitida(q, id)).Select(p =>
            {
                var tutores = D.Personas.Where(t => (q.Bool("Tutoreado") || t.Id == q.Sesion.sub) && t.Asociados?.Any(a => a.EsTutor && a.Persona.ToString() == p.Id) == true)
                    .OrderBy(t => t.Id != q.Sesion.sub).ToList();
                string correo = (tutores.Count > 0 ? tutores : new List<Persona> { p }).Select(Correo).FirstOrDefault(c => !string.IsNullOrEmpty(c));
                return (p, correo ?? throw new Rechazo(400, $"No hay correo al cual enviar el código QR de {Nombre(p)}."));
            }).ToList();
            foreach (var (p, correo) in envios)
                Console.WriteLine($"[correo] código QR de {Nombre(p)} enviado a {correo}");
            return true;
        }

        static string Correo(Persona p) => p.CuentasWeb?.FirstOrDefault(c => c.Tipo?.Replace("-", "").ToUpperInvariant() == "EMAIL")?.Cuenta;

        #endregion

        #region Asistencia

        static List<Clase> ClasesDe(string profesor, string plantel) =>
            D.Filtros.Clases.Where(c => D.ClasesProfesor.GetValueOrDefault(profesor ?? "")?.Contains(c.IdClase) == true
                && (string.IsNullOrEmpty(plantel) || c.ClaseDetalles.Any(d => D.Filtros.Grupos.Any(g => g.Clave == d.Grupo && g.Plantel == plantel)))).ToList();

        static bool Coincide(string filtro, string valor) => string.IsNullOrEmpty(filtro) || filtro == valor;

        static object GruposDeAsistencia(Peticion q) => D.GruposDeAsistencia.Where(g => Coincide(q.Texto("Plantel"), g.Plantel)
            && Coincide(q.Texto("Ciclo"), g.CicloEscolar) && Coincide(q.Texto("Seccion"), g.Seccion) && Coincide(q.Texto("Grupo"), g.Grupo)).ToList();

        /// <summary>
        /// Mismo registro: plantel, ciclo, sección, fecha y sesión, y la clase (si la hay) o el grupo.
        /// </summary>
        static bool MismoRegistro(RegistroDeAsistencia r, RegistroDeAsistencia o) =>
            r.Plantel == o.Plantel && r.Ciclo == o.Ciclo && r.Seccion == o.Seccion && r.FechaHora.Date == o.FechaHora.Date && r.Sesion == o.Sesion
            && (string.IsNullOrEmpty(o.Clase) ? r.Grupo == o.Grupo : r.Clase == o.Clase);

        /// <summary>
        /// El registro guardado para ese grupo o clase, fecha y sesión; si no hay, uno nuevo (sin Id)
        /// con la lista de alumnos por apellido y sin marcas.
        /// </summary>
        static object RegistroAsistencia(Peticion q)
        {
            string clase = q.Texto("Clase");
            var pedido = new RegistroDeAsistencia
            {
                FechaHora = q.Fecha("FechaHora") ?? DateTime.Now, Plantel = q.Texto("Plantel"), Ciclo = q.Texto("Ciclo"), Seccion = q.Texto("Seccion"),
                Grupo = string.IsNullOrEmpty(clase) ? q.Texto("Grupo") : "", Clase = clase,
                Sesion = int.TryParse(q.Texto("Sesion"), out int s) ? s : null, Profesor = long.Parse(q.Sesion.sub), DatosExtras = new object[0],
            };
            var guardado = Asistencias.LastOrDefault(r => MismoRegistro(r, pedido));
            if (guardado != null)
                return guardado;
            var grupos = string.IsNullOrEmpty(clase) ? new List<string> { pedido.Grupo } : D.Filtros.Clases.Find(c => c.IdClase == clase)?.ClaseDetalles.Select(d => d.Grupo).ToList() ?? new();
            pedido.Asistencia = D.Alumnos.Where(a => grupos.Contains(a.Grupo)).Select(a => (a, p: Persona(a.Persona))).OrderBy(x => Nombre(x.p))
                .Select(x => new DetalleDeAsistencia { Persona = long.Parse(x.p.Id), Matricula = x.a.Matricula, ApPaterno = x.p.ApellidoPaterno, ApMaterno = x.p.ApellidoMaterno, Nombre = x.p.Nombre }).ToList();
            pedido.NumAlumnos = pedido.Asistencia.Count;
            pedido.SubGrupos = (q.Obj<List<GrupoDeAsistencia>>("GruposDeAsistencia") ?? new()).Select(g => new SubGrupo { IdCategoria = g.Id_Categoria, IdSubGrupo = g.Id_SubGrupo }).ToList();
            return pedido;
        }

        static object GuardaAsistencia(Peticion q)
        {
            var r = q.Obj<RegistroDeAsistencia>("RegistroDeAsistencia");
            if (r?.Asistencia == null)
                throw new Rechazo(400, "Falta la lista de asistencia.");
            r.Id ??= ++Consecutivo;
            Asistencias.RemoveAll(x => x.Id == r.Id || MismoRegistro(x, r));
            Asistencias.Add(r);
            return true;
        }

        #endregion

        #region Entregas

        /// <summary>
        /// Procesos de entrega por Portal, Fecha (día), PuntoEntrega, ProcesoStatus[], Grupo y Alumnos[]
        /// (cada filtro sólo si viene).
        /// </summary>
        static IEnumerable<ProcesoEntrega> FiltraEntregas(Peticion q)
        {
            string portal = q.Texto("Portal") ?? q.Sesion.colegio, punto = q.Texto("PuntoEntrega"), grupo = q.Texto("Grupo");
            DateTime? fecha = q.Fecha("Fecha");
            var estados = q.Obj<List<int>>("ProcesoStatus");
            var alumnos = q.Obj<List<long>>("Alumnos");
            return Entregas.Where(e => e.Portal == portal && (fecha == null || e.Fecha.Date == fecha.Value.Date) && Coincide(punto, e.PuntoEntrega?.ToString())
                && (estados == null || estados.Count == 0 || e.Status != null && estados.Contains(e.Status.Value)) && Coincide(grupo, e.Grupo)
                && (alumnos == null || alumnos.Contains(e.Alumno)));
        }

        /// <summary>
        /// Alumnos (de "Alumnos") cuyo último ingreso de la fecha fue admitido y que aún no se entregan.
        /// </summary>
        static object AlumnosEnColegio(Peticion q)
        {
            DateTime dia = (q.Fecha("Fecha") ?? DateTime.Today).Date;
            var entregados = FiltraEntregas(q).Where(e => e.Status == (short)ProcesoEntregaStatus.Entregado).Select(e => e.Alumno).ToList();
            return (q.Obj<List<long>>("Alumnos") ?? new()).Where(a => Ingresos.LastOrDefault(i => i.Persona == a && i.Fecha.Date == dia)?.Admitido == true && !entregados.Contains(a)).ToList();
        }

        /// <summary>
        /// Guarda o actualiza cada proceso (clave: portal, día y alumno; lo que llega en null no borra
        /// lo guardado; TutorNombre sigue a Tutor) y devuelve los procesos guardados.
        /// </summary>
        static object AgregaEntregas(Peticion q)
        {
            var guardados = new List<ProcesoEntrega>();
            foreach (var e in q.Cuerpo.ToObject<List<ProcesoEntrega>>() ?? new())
            {
                e.Portal ??= q.Sesion.colegio;
                if (e.Portal != q.Sesion.colegio)
                    throw new Rechazo(403, $"El portal {e.Portal} no es el de la sesión.");
                var alumno = Persona(e.Alumno.ToString()) ?? throw new Rechazo(404, $"No existe el alumno {e.Alumno}.");
                int i = Entregas.FindIndex(x => x.Portal == e.Portal && x.Fecha.Date == e.Fecha.Date && x.Alumno == e.Alumno);
                var nuevo = e;
                if (i >= 0)
                {
                    // El avance que sigue mandando la app del tutor no mueve un proceso ya entregado.
                    if (Entregas[i].Status == (short)ProcesoEntregaStatus.Entregado && q.Sesion.sub == Entregas[i].Tutor.ToString())
                        e.Status = null;
                    var junto = JObject.FromObject(Entregas[i]);
                    junto.Merge(JObject.FromObject(e), new JsonMergeSettings { MergeNullValueHandling = MergeNullValueHandling.Ignore });
                    nuevo = junto.ToObject<ProcesoEntrega>();
                    Entregas[i] = nuevo;
                }
                else
                    Entregas.Add(nuevo);
                nuevo.AlumnoNombre ??= Nombre(alumno);
                nuevo.Grupo ??= Alumno(alumno.Id)?.Grupo;
                if (Persona(nuevo.Tutor.ToString()) is { } tutor)
                    nuevo.TutorNombre = Nombre(tutor);
                guardados.Add(nuevo);
                Console.WriteLine($"[entrega] {nuevo.AlumnoNombre}: {(ProcesoEntregaStatus?)nuevo.Status} (tutor {nuevo.Tutor} en {nuevo.TutorPosicion}, a {nuevo.TutorDistancia} m)");
            }
            return guardados;
        }

        #endregion
    }
}
