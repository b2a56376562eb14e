/*
 * Runs each ServerUtils client library against the app server that ServidorPrueba starts inside
 * the test process, and checks both status codes and returned data. xUnit creates a new class
 * instance for each test, and the constructor resets the server's in-memory state, so tests never
 * see each other's writes. Each test logs in with Entrar as one of the seeded users (padre, madre,
 * guardia, docente) to get a token, and builds request parameters with P. Many tests write with
 * one call or role and then read back with another, so the order of steps inside a test matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ResourceAPI.Entidades;
using ResourceAPI.Entidades.Cuaderno;
using ResourceAPI.Entidades.RedSocial;
using ResourceAPI.Entidades.Utils;
using Xunit;

namespace BrataLio.Tests
{
    /// <summary>
    /// Cada propósito de la biblioteca a través de sus *ServerUtils contra el servidor sustituto.
    /// </summary>
    public class ServidorTests
    {
        /// <summary>
        /// All instances share one server, and test parallelization is turned off for the assembly.
        /// Together with the reset in the constructor, each test therefore starts from the seeded
        /// data.
        /// </summary>
        readonly ServidorPrueba servidor = ServidorPrueba.Instancia;

        public ServidorTests() => servidor.Reiniciar();

        /// <summary>
        /// Turns name/value pairs into the parameter dictionary the clients take. Null values are
        /// allowed, as the two-factor test shows with Sk and Cd. A repeated name makes ToDictionary
        /// throw.
        /// </summary>
        static Dictionary<string, object> P(params (string, object)[] pares) => pares.ToDictionary(x => x.Item1, x => x.Item2);

        [Fact]
        public void Registro_Token_DatosCuenta_YBaja()
        {
            // Registers without App or Tecnologia, unlike Entrar. The seeded login padre/padre123
            // must resolve to person 1001, who has exactly one role.
            var registro = AuthServerUtils.MobilRegistroCrear(new MobilRegistroRequest { Login = new Login { Portal = "demo", UserName = "padre", Password = "padre123" } }, ServidorPrueba.Autorizacion);
            Assert.Equal(200, registro.StatusCode);
            Assert.Equal("1001", registro.Persona.Id);
            Assert.Equal("Padre de familia", registro.Roles.Single().Descripcion);
            var token = new Token(AuthServerUtils.Auth(registro.IdMobilRegistro, "YOUR_APP_SECRET", ServidorPrueba.Autorizacion).access_token);
            // The token's urlresources claim must carry the test server's own Url. This is how the
            // resource calls below end up at the same server.
            Assert.Equal(servidor.Url, token.Payload.urlresources);
            Assert.True(token.esValido());

            // Colegio and IdPersona come from the token's claims (colegio, sub), not literals.
            // IncluirBanner true is what makes Apariencia.Banner non-null at the check below.
            var datos = BioSafeServerUtils.GetDatosCuentaBSE(token, P(("Colegio", token.Payload.colegio), ("IdPersona", token.Payload.sub), ("IncluirBanner", true)));
            Assert.Equal(200, datos.StatusCode);
            Assert.Equal(new[] { "2001", "2002" }, datos.Data.Alumnos.Select(a => a.ID));
            Assert.Contains(datos.Data.Autorizados, a => a.Id == "1003" && a.Telefonos.Count == 2);
            Assert.NotNull(datos.Data.Apariencia.Banner);
            // The async variant, with only IdPersona, must return the same student IDs in the same
            // order. Result blocks until the task finishes.
            Assert.Equal(datos.Data.Alumnos.Select(a => a.ID), BioSafeServerUtils.GetDatosCuentaBSEAsync(token, P(("IdPersona", "1001"))).Result.Data.Alumnos.Select(a => a.ID));

            // Validate, delete, validate again, then Auth. The order shows a registration goes
            // from 200 to 203 once deleted, and can no longer obtain a token. Borrar takes the
            // person as a number, while Validar takes it as a string.
            Assert.Equal(200, AuthServerUtils.MobilRegistroValidar("demo", "1001", registro.IdMobilRegistro, ServidorPrueba.Autorizacion).StatusCode);
            Assert.Equal(200, AuthServerUtils.MobilRegistroBorrar("demo", 1001, registro.IdMobilRegistro, token, ServidorPrueba.Autorizacion).StatusCode);
            Assert.Equal(203, AuthServerUtils.MobilRegistroValidar("demo", "1001", registro.IdMobilRegistro, ServidorPrueba.Autorizacion).StatusCode);
            Assert.NotEqual(200, AuthServerUtils.Auth(registro.IdMobilRegistro, "YOUR_APP_SECRET", ServidorPrueba.Autorizacion).StatusCode);
        }

        [Fact]
        public void Registro_ContrasenaIncorrectaSeRechaza()
        {
            // A wrong password returns a non-200 code, no registration id, and this exact message
            // text.
            var r = AuthServerUtils.MobilRegistroCrear(new MobilRegistroRequest { Login = new Login { Portal = "demo", UserName = "padre", Password = "otra" } }, ServidorPrueba.Autorizacion);
            Assert.NotEqual(200, r.StatusCode);
            Assert.Null(r.IdMobilRegistro);
            Assert.Equal("Usuario o contraseña incorrectos.", r.Message);
        }

        [Fact]
        public void Recursos_SinTokenValidoSeRechazan()
        {
            var bueno = servidor.Entrar("padre", "padre123");
            var partes = bueno.access_token.Split('.');
            // Drops the first signature character and appends "A", so the signature keeps its
            // length but no longer matches. The client reports the rejection as StatusCode 400
            // with "401" in the message and no data, and the same happens for a
            // BrataLioServerUtils call.
            var alterado = new Token(partes[0] + "." + partes[1] + "." + partes[2].Substring(1) + "A");
            var r = BioSafeServerUtils.GetDatosCuentaBSE(alterado, P(("IdPersona", "1001")));
            Assert.Equal(400, r.StatusCode);
            Assert.Contains("401", r.Message);
            Assert.Null(r.Data);
            Assert.Equal(400, BrataLioServerUtils.GetProcesoEntrega(alterado, P(("Portal", "demo"))).StatusCode);
        }

        [Fact]
        public void Entrega_AddUpdateYGet()
        {
            var tutor = servidor.Entrar("padre", "padre123");
            var guardia = servidor.Entrar("guardia", "guardia123");
            // The tutor reports student 2001 as EnPerimetro at point 1, with a position. The
            // server adds TutorNombre from its seed data.
            var pe = new ProcesoEntrega { Portal = "demo", Alumno = 2001, Tutor = 1001, Fecha = DateTime.Now, Hora = DateTime.Now.TimeOfDay, PuntoEntrega = 1, Grupo = "1A", TutorPosicion = "19.43260,-99.13320", Status = (short)ProcesoEntregaStatus.EnPerimetro };
            var alta = BioSafeServerUtils.AddUpdateProcesoEntrega(tutor, new List<ProcesoEntrega> { pe });
            Assert.Equal("Ramírez Soto Jorge", alta.Data.Single().TutorNombre);

            // The guard lists today's processes at point 1 with status filter 1. Single proves the
            // tutor's new record is the only match. That record is then marked Entregado by guard
            // 3001.
            var enPerimetro = BrataLioServerUtils.GetProcesoEntrega(guardia, P(("Portal", "demo"), ("Fecha", DateTime.Now), ("PuntoEntrega", "1"), ("ProcesoStatus", new[] { 1 })));
            var recibido = Assert.Single(enPerimetro.Data);
            recibido.Status = (short)ProcesoEntregaStatus.Entregado;
            recibido.Entrgo = 3001;
            // The update is sent without a position. The later read still returns the original
            // coordinates, so a null TutorPosicion in an update leaves the stored value in place.
            recibido.TutorPosicion = null;
            BrataLioServerUtils.AddUpdateProcesoEntrega(guardia, new List<ProcesoEntrega> { recibido });

            var entregados = BioSafeServerUtils.GetProcesoEntrega(tutor, P(("Portal", "demo"), ("Fecha", DateTime.Now), ("ProcesoStatus", new[] { 2 })));
            Assert.Equal("19.43260,-99.13320", Assert.Single(entregados.Data).TutorPosicion);
            // After delivery, nothing remains under filter 1. Of students 2001 and 2002, only 2001
            // is reported as delivered.
            Assert.Empty(BioSafeServerUtils.GetProcesoEntrega(tutor, P(("Portal", "demo"), ("Fecha", DateTime.Now), ("ProcesoStatus", new[] { 1 }))).Data);
            Assert.Equal(new long[] { 2001 }, BioSafeServerUtils.GetAlumnosEntregados(tutor, P(("Portal", "demo"), ("Fecha", DateTime.Now), ("Alumnos", new[] { 2001L, 2002L }))).Data);
            // A process for the unknown student 9999, with no Portal, is refused with 400.
            Assert.Equal(400, BioSafeServerUtils.AddUpdateProcesoEntrega(tutor, new List<ProcesoEntrega> { new ProcesoEntrega { Alumno = 9999, Fecha = DateTime.Now } }).StatusCode);
        }

        [Fact]
        public void DobleFactor_CodigoCorrectoEIncorrecto()
        {
            var madre = servidor.Entrar("madre", "madre123");
            // The same dictionary serves both the status check and the secret request. Sk and Cd
            // are present as keys but set to null.
            var sinCodigo = P(("Colegio", "demo"), ("Persona", "1002"), ("Sk", null), ("Cd", null));
            Assert.True(ResoursesServerUtils.TieneDobleFactorActivo(madre, sinCodigo).Data);
            // AplicaTofaDec returns the secret that the next steps use to derive the current code.
            string sk = ResoursesServerUtils.AplicaTofaDec(madre, sinCodigo).Data;

            // Computes the expected code from the secret in this process. Adding one modulo
            // 1000000 and padding to six digits always gives a different code. For example, 123456
            // becomes 123457 and 999999 becomes 000000.
            string codigo = Servidor.Recursos.CodigoTfa(sk);
            string otro = ((int.Parse(codigo) + 1) % 1000000).ToString("D6");
            Assert.False(ResoursesServerUtils.ValidarCodigoTfa(madre, P(("Colegio", "demo"), ("Persona", "1002"), ("Sk", sk), ("Cd", otro))).Data);
            // A correct code paired with the wrong secret "0" fails too, so both Sk and Cd must
            // match.
            Assert.False(ResoursesServerUtils.ValidarCodigoTfa(madre, P(("Colegio", "demo"), ("Persona", "1002"), ("Sk", "0"), ("Cd", codigo))).Data);
            Assert.True(ResoursesServerUtils.ValidarCodigoTfa(madre, P(("Colegio", "demo"), ("Persona", "1002"), ("Sk", sk), ("Cd", codigo))).Data);

            // After deactivation, madre reports no active second factor. Padre (1001) has none
            // from the start.
            Assert.True(ResoursesServerUtils.DesactivarDobleFactor(madre, P(("Colegio", "demo"), ("Persona", "1002"))).Data);
            Assert.False(ResoursesServerUtils.TieneDobleFactorActivo(madre, sinCodigo).Data);
            Assert.False(ResoursesServerUtils.TieneDobleFactorActivo(servidor.Entrar("padre", "padre123"), P(("Persona", "1001"))).Data);
        }

        [Fact]
        public void Cuestionario_PasaYFalla()
        {
            var tutor = servidor.Entrar("padre", "padre123");
            // Flujo reads the current flow of one person for today. Responder fills every question
            // through the callback, saves the whole questionnaire with TipoUsuario 50, and returns
            // the server's verdict.
            FlujoBSE Flujo(string persona) => ResoursesServerUtils.GetFlujoBSE(tutor, P(("Colegio", "demo"), ("Fecha", DateTime.Now), ("Persona", persona))).Data;
            bool Responder(string persona, Func<CuestionarioCOVIDPregunta, bool?> respuesta)
            {
                var c = Flujo(persona).Cuestionario;
                c.Preguntas.ForEach(x => x.Respuesta = respuesta(x));
                return ResoursesServerUtils.GetGuardaCuestionario(tutor, P(("Colegio", "demo"), ("Cuestionario", c), ("TipoUsuario", 50))).Data;
            }

            // Before any answers are saved, the flow asks for the questionnaire, Valido is null,
            // and the user type is 50.
            var antes = Flujo("2001");
            Assert.True(antes.PedirCuestionario);
            Assert.Null(antes.Cuestionario.Valido);
            Assert.Equal(50, antes.TipoUsuario);

            // Answering every question with its ValorCorrecto makes the questionnaire valid and
            // lets 2001 attend. Answering the opposite for 2002 does neither.
            Assert.True(Responder("2001", x => x.ValorCorrecto));
            Assert.True(Flujo("2001").Cuestionario.Valido);
            Assert.True(Flujo("2001").PuedeAsistir);

            Assert.False(Responder("2002", x => !x.ValorCorrecto));
            Assert.False(Flujo("2002").Cuestionario.Valido);
            Assert.False(Flujo("2002").PuedeAsistir);

            // Student 2003 is not one of padre's children (those are 2001 and 2002), so the flow
            // for 2003 returns 403.
            Assert.Equal(403, ResoursesServerUtils.GetFlujoBSE(tutor, P(("Persona", "2003"))).StatusCode);
        }

        [Fact]
        public void Ingreso_RegistradoYListado()
        {
            var guardia = servidor.Entrar("guardia", "guardia123");
            // Student 2001 enters at 36.5 with guard 3001 and a point description. Student 2002
            // enters at 38.2 with no guard and no description. Both have Admitido true.
            var ingreso = new PersonaIngreso { Persona = 2001, PuntoControl = 1, Temperatura = 36.5f, Admitido = true, Fecha = DateTime.Now, Hora = DateTime.Now, Guardia = 3001 };
            Assert.True(ResoursesServerUtils.GetGuardaPersonaIngreso(guardia, P(("Colegio", "demo"), ("RegistroDeIngreso", ingreso), ("DescripcionPuntoControl", "Puerta principal"))).Data);
            ingreso = new PersonaIngreso { Persona = 2002, PuntoControl = 1, Temperatura = 38.2f, Admitido = true, Fecha = DateTime.Now, Hora = DateTime.Now };
            ResoursesServerUtils.GetGuardaPersonaIngreso(guardia, P(("Colegio", "demo"), ("RegistroDeIngreso", ingreso)));

            // The history from the last seven days holds one entry for 2001, carrying the
            // description saved with it.
            var historial = BioSafeServerUtils.GetHistorialIngreso(guardia, P(("Colegio", "demo"), ("Fecha", DateTime.Now.AddDays(-7)), ("Persona", "2001"))).Data;
            Assert.Equal("Puerta principal", Assert.Single(historial).PuntoControlDescripcion);
            // Only 2001 is reported as in school. Student 2002, recorded at 38.2, is left out and
            // may not attend, even though Admitido was true.
            Assert.Equal(new long[] { 2001 }, BioSafeServerUtils.GetAlumnosEnColegio(guardia, P(("Portal", "demo"), ("Fecha", DateTime.Now), ("Alumnos", new[] { 2001L, 2002L }))).Data);
            Assert.False(ResoursesServerUtils.GetFlujoBSE(guardia, P(("Persona", "2002"))).Data.PuedeAsistir);
        }

        [Fact]
        public void Asistencia_GuardadaYLeida()
        {
            var docente = servidor.Entrar("docente", "docente123");
            var filtros = ResoursesServerUtils.GetDatosFiltrosBase(docente, P(("Colegio", "demo"))).Data;
            // The plantel comes from the first filter option. Teacher 4001 has exactly two classes
            // there.
            var clases = ResoursesServerUtils.GetProfesorClases(docente, P(("Colegio", "demo"), ("IdPersona", "4001"), ("Plantel", filtros.Planteles[0].Clave))).Data;
            Assert.Equal(2, clases.Count);
            // One request dictionary is reused for both reads. It is later changed in place to ask
            // for another session.
            var pedir = P(("Colegio", "demo"), ("Plantel", "P1"), ("Ciclo", "2025"), ("Seccion", "PRI"), ("Grupo", "1A"), ("GruposDeAsistencia", new List<GrupoDeAsistencia>()),
                ("FechaHora", DateTime.Today.AddHours(8)), ("Clase", ""), ("Sesion", "1"));

            var registro = ResoursesServerUtils.GetRegistroDeAsistencia(docente, pedir).Data;
            // With nothing saved yet, the record has no Id. Its roster is students 2001 and 2003,
            // in that order, with no attendance set.
            Assert.Null(registro.Id);
            Assert.Equal(new long[] { 2001, 2003 }, registro.Asistencia.Select(a => a.Persona));
            Assert.All(registro.Asistencia, a => Assert.Null(a.Asistencia));
            registro.Asistencia[0].Asistencia = 1;
            registro.Asistencia[1].Asistencia = 0;
            Assert.True(ResoursesServerUtils.GetGuardaRegistroDeAsistencia(docente, P(("Colegio", "demo"), ("RegistroDeAsistencia", registro))).Data);

            // The same request now returns the saved record, with an Id and the values 1 and 0 in
            // roster order.
            var leido = ResoursesServerUtils.GetRegistroDeAsistencia(docente, pedir).Data;
            Assert.NotNull(leido.Id);
            Assert.Equal(new int?[] { 1, 0 }, leido.Asistencia.Select(a => a.Asistencia));
            // Session 2 returns a new unsaved record, so attendance is kept separately for each
            // session.
            pedir["Sesion"] = "2";
            Assert.Null(ResoursesServerUtils.GetRegistroDeAsistencia(docente, pedir).Data.Id);
        }

        [Fact]
        public void Calificaciones_EvaluacionesYCapturaPorClase()
        {
            var docente = servidor.Entrar("docente", "docente123");
            // Evaluations are kept per class. HIS-3A has none and returns an empty list.
            Assert.Equal("Examen", ResoursesServerUtils.GetEvaluaciones(docente, P(("Colegio", "demo"), ("Clase", "MAT-1A"))).Data.Single().Detalles[0].Evaluacion);
            Assert.Equal("Lectura", ResoursesServerUtils.GetEvaluaciones(docente, P(("Colegio", "demo"), ("Clase", "ESP-2A"))).Data.Single().Detalles[0].Evaluacion);
            Assert.Empty(ResoursesServerUtils.GetEvaluaciones(docente, P(("Colegio", "demo"), ("Clase", "HIS-3A"))).Data);

            // Saves one grade of 9.5 for A-2001 in MAT-1A only. Reading ESP-2A afterward returns
            // Alumnos as null rather than an empty list.
            var captura = new CapCalifDatosClase { Alumnos = new[] { new CapCalifAlumno { Matricula = "A-2001", Resultados = new[] { new CapCalifResultado { Valor = 9.5 } } } } };
            Assert.True(ResoursesServerUtils.GetGuardaCalificaciones(docente, P(("Colegio", "demo"), ("Clase", "MAT-1A"), ("Calificaciones", captura))).Data);
            Assert.Equal("A-2001", ResoursesServerUtils.GetCapturaCalificaciones(docente, P(("Colegio", "demo"), ("Clase", "MAT-1A"))).Data.Alumnos.Single().Matricula);
            Assert.Null(ResoursesServerUtils.GetCapturaCalificaciones(docente, P(("Colegio", "demo"), ("Clase", "ESP-2A"))).Data.Alumnos);
        }

        [Fact]
        public void Cuaderno_CapturasPorClase()
        {
            var docente = servidor.Entrar("docente", "docente123");
            // Adds one capture to each of two classes, and each must come back with an Id. Each
            // class's list then shows only its own capture.
            foreach (var (clase, titulo) in new[] { ("MAT-1A", "Tarea 1"), ("ESP-2A", "Lectura 1") })
                Assert.NotNull(CuadernoServerUtils.GetAgregarCaptura(docente, P(("Plantel", "P1"), ("Ciclo", "2025"), ("IdClase", clase), ("Periodo", "1"), ("Captura", new CapturaCuaderno { Titulo = titulo }))).Data.Id);
            Assert.Equal("Tarea 1", CuadernoServerUtils.GetCapturas(docente, P(("IdClase", "MAT-1A"), ("Periodo", "1"))).Data.Single().Titulo);
            Assert.Equal("Lectura 1", CuadernoServerUtils.GetCapturas(docente, P(("IdClase", "ESP-2A"), ("Periodo", "1"))).Data.Single().Titulo);
        }

        [Fact]
        public void RedSocial_MiembrosPorGrupo()
        {
            var docente = servidor.Entrar("docente", "docente123");
            // Adds one member to each of two groups. Both read calls return only the member of the
            // group asked for.
            Assert.True(RedSocialServerUtils.GetSincronizarMiembro(docente, P(("IdGrupo", "1"), ("Miembro", new MobilRSMiembro { Persona = 2001, Nombre = "Ana", Rol = "Alumno" }))).Data);
            Assert.True(RedSocialServerUtils.GetSincronizarMiembro(docente, P(("IdGrupo", "2"), ("Miembro", new MobilRSMiembro { Persona = 2002, Nombre = "Luis", Rol = "Alumno" }))).Data);
            Assert.Equal(2001, RedSocialServerUtils.GetRedSocialMiembrosGrupo(docente, P(("IdGrupo", "1"))).Data.Single().Persona);
            Assert.Equal(2002, RedSocialServerUtils.GetMiembrosGrupoRS(docente, P(("IdGrupo", "2"))).Data.Single().Persona);
        }

        [Fact]
        public void Conversaciones_PorTipoYPorId()
        {
            var docente = servidor.Entrar("docente", "docente123");
            // Two conversations with different participant types get different Ids. The type query
            // and the lookup by Id each find only the matching one.
            var grupo = ResoursesServerUtils.GetCrearConversacion(docente, P(("Colegio", "demo"), ("Conversacion", new Mobil_Conversacion { Nombre = "Primero A", Autor = 4001, TipoParticipantes = 1 }))).Data;
            var padres = ResoursesServerUtils.GetCrearConversacion(docente, P(("Colegio", "demo"), ("Conversacion", new Mobil_Conversacion { Nombre = "Padres de 2° A", Autor = 4001, TipoParticipantes = 2 }))).Data;
            Assert.NotEqual(grupo.Id, padres.Id);
            Assert.Equal("Primero A", ResoursesServerUtils.GetConversacionesTipo(docente, P(("TipoParticipantes", 1))).Data.Single().Nombre);
            Assert.Equal("Padres de 2° A", ResoursesServerUtils.GetConversacion(docente, P(("Id", padres.Id))).Data.Nombre);
        }

        [Fact]
        public void Reportes_PorTipoDeUsuario()
        {
            var docente = servidor.Entrar("docente", "docente123");
            // TipoUsuario is passed as a string. The categories are flattened into one report
            // list, and its order matters because reportes[0] and reportes[1] are used below.
            var reportes = ReporteadorServerUtils.GetReportesPorTipoUsuario(docente, P(("Colegio", "demo"), ("TipoUsuario", "20"))).Data.SelectMany(c => c.Reportes).ToList();
            Assert.Equal(new[] { "Asistencia por clase", "Calificaciones por clase" }, reportes.Select(r => r.Descripcion));
            // Type 70 has one category with one report. Type 100 has none.
            Assert.Equal("Asistencia de mis hijos", ReporteadorServerUtils.GetReportesPorTipoUsuario(docente, P(("TipoUsuario", "70"))).Data.Single().Reportes.Single().Descripcion);
            Assert.Empty(ReporteadorServerUtils.GetReportesPorTipoUsuario(docente, P(("TipoUsuario", "100"))).Data);

            // The Clase filter offers the teacher's two classes in this order. Generating each
            // report returns its CSV file name.
            Assert.Equal(new[] { "MAT-1A", "ESP-2A" }, ReporteadorServerUtils.GetFiltroOpciones(docente, P(("Reporte", reportes[0].Id), ("Filtro", "Clase"))).Data.Select(o => o.Clave));
            Assert.Equal("AsistenciaPorClase.csv", ReporteadorServerUtils.GenerarReporte(docente, P(("Reporte", reportes[0].Id))).Data.Nombre);
            Assert.Equal("CalificacionesPorClase.csv", ReporteadorServerUtils.GenerarReporte(docente, P(("Reporte", reportes[1].Id))).Data.Nombre);
        }

        [Fact]
        public void Notificaciones_CategoriasPorPersonaYEventosPorCategoria()
        {
            var padre = servidor.Entrar("padre", "padre123");
            // These calls use lowercase parameter names. The category order matters, because
            // categorias[0] and categorias[1] are used for the event lists.
            var categorias = ResoursesServerUtils.GetNotificacionesCategorias(padre, P(("portal", "demo"), ("persona", 1001))).Data;
            Assert.Equal(new[] { "Entregas", "Ingreso" }, categorias.Select(c => c.nombre));
            // With padre's token, asking for person 4001 returns 4001's categories. The result
            // follows the persona parameter, not the user who logged in.
            Assert.Equal("Asistencia", ResoursesServerUtils.GetNotificacionesCategorias(padre, P(("portal", "demo"), ("persona", 4001))).Data.Single().nombre);
            Assert.Equal(new[] { "Tutor en el perímetro", "Alumno entregado" }, ResoursesServerUtils.GetNotificacionesEventos(padre, P(("categoria", categorias[0].id))).Data.Select(e => e.nombre));
            Assert.Equal(new[] { "Ingreso registrado", "Temperatura alta" }, ResoursesServerUtils.GetNotificacionesEventos(padre, P(("categoria", categorias[1].id))).Data.Select(e => e.nombre));
        }

        [Fact]
        public void DocumentosYEstadoDeCuenta_PorAlumno()
        {
            var padre = servidor.Entrar("padre", "padre123");
            // Archivo.Data is Base64 text. Texto decodes it as UTF-8 so the student's name and
            // matrícula can be searched.
            string Texto(Archivo a) => System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(a.Data));
            Assert.Contains("Ramírez Méndez Ana", Texto(ResoursesServerUtils.GetAlumnoCredencial(padre, P(("Colegio", "demo"), ("IdPersona", "2001"))).Data));
            Assert.Contains("Ramírez Méndez Luis", Texto(ResoursesServerUtils.GetAlumnoCredencial(padre, P(("Colegio", "demo"), ("IdPersona", "2002"))).Data));
            Assert.Contains("(A-2001)", Texto(ResoursesServerUtils.GetAlumnoBoleta(padre, P(("IdPersona", "2001"))).Data));
            // For the unknown student 9999, the call still returns an Archivo, but its Data is
            // null.
            Assert.Null(ResoursesServerUtils.GetAlumnoBoleta(padre, P(("IdPersona", "9999"))).Data.Data);

            // Student 2001 owes 2800. For 2002 the saldo is 0 and the descuento is 560. For an
            // unknown student, Detalles is null.
            Assert.Equal(2800, ResoursesServerUtils.GetEstadoCuentaDetalle(padre, P(("Colegio", "demo"), ("IdPersona", "2001"))).Data.TotalSaldo);
            var luis = ResoursesServerUtils.GetEstadoCuentaDetalle(padre, P(("Colegio", "demo"), ("IdPersona", "2002"))).Data;
            Assert.Equal((0, 560), (luis.TotalSaldo, luis.TotalDescuento));
            Assert.Null(ResoursesServerUtils.GetEstadoCuentaDetalle(padre, P(("IdPersona", "9999"))).Data.Detalles);
        }
    }
}
