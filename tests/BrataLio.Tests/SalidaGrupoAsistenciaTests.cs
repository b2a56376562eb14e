// Pruebas de los trabajos del docente por el anfitrión (stubs/Host, Sesion) contra el servidor
// sustituto: salida de grupo (SalidaGrupo) y asistencia (Asistencia, Abreviaturas).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BrataLio.UI;
using ResourceAPI.Entidades;
using ResourceAPI.Entidades.Utils;
using Stubs.Host;
using Xunit;
using Estado = Servidor.Estado;

namespace BrataLio.Tests
{
    public class SalidaGrupoAsistenciaTests : PruebaConDatos
    {
        static readonly FieldInfo reloj = typeof(SalidaGrupo).GetField("aTimer", BindingFlags.NonPublic | BindingFlags.Static);

        public SalidaGrupoAsistenciaTests() => ServidorPrueba.Instancia.Reiniciar();

        public override void Dispose()
        {
            // El temporizador de SalidaGrupo es estático: que no siga refrescando en otras pruebas.
            (reloj.GetValue(null) as System.Timers.Timer)?.Stop();
            base.Dispose();
        }

        static Sesion Docente()
        {
            var s = new Sesion();
            s.Iniciar();
            Assert.StartsWith("== InicioPage > MenuPage", InicioSesionTests.Entra(s, "docente", "docente123"));
            return s;
        }

        static void Entrega(string usuario, short estado, long? entrego = null) =>
            Assert.Equal(200, BioSafeServerUtils.AddUpdateProcesoEntrega(ServidorPrueba.Instancia.Entrar(usuario, usuario + "123"), new List<ProcesoEntrega>
            {
                new ProcesoEntrega { Portal = "demo", Alumno = 2001, Tutor = 1001, Fecha = DateTime.Today, Hora = DateTime.Now.TimeOfDay, PuntoEntrega = 1, Status = estado, Entrgo = entrego },
            }).StatusCode);

        /// <summary>Espera un tic del temporizador de la página y devuelve la pantalla que deja.</summary>
        static string Tic(Sesion s)
        {
            Thread.Sleep(1200);
            return s.Ejecutar("show");
        }

        [Fact]
        public void ElGrupoSeRefrescaConElTemporizadorYMoverAlAlumnoLoDejaEnLaSalida()
        {
            var s = Docente();
            string filtros = s.Ejecutar("tap Salida de grupo");
            Assert.Contains("Picker PGrupo: Primero A [0:Primero A | 1:Segundo A]", filtros);
            string vacio = s.Ejecutar("tap Aceptar");
            Assert.Contains("Label TitleGrupo: Ciclo - PRI 1A", vacio);
            Assert.Contains("No se han solicitado alumnos aún", vacio);
            // Cada 20 s en la app; aquí cada segundo, con el mismo temporizador y su mismo manejador.
            ((System.Timers.Timer)reloj.GetValue(null)).Interval = 1000;

            Entrega("padre", (short)ProcesoEntregaStatus.EnPerimetro);
            Assert.Contains("0. Ramírez Méndez Ana · Puerta principal [Toca: sigpunto.png]", Tic(s));

            Assert.DoesNotContain("[Error]", s.Ejecutar("tap sigpunto.png"));
            var e = Assert.Single(Estado.Entregas);
            Assert.Equal((short)ProcesoEntregaStatus.EnPerimetro, e.Status);
            Assert.Equal(4001L, e.GuardiaGrupo);

            // El guardia la entrega: en el siguiente tic sale de la lista.
            Entrega("guardia", (short)ProcesoEntregaStatus.Entregado, 3001);
            Assert.Contains("No se han solicitado alumnos aún", Tic(s));

            // Salir a la pantalla de cierre de sesión y volver con atrás: la lista sigue a la vista
            // y se refresca otra vez; al abrir la selección de grupo el refresco se detiene.
            var t = (System.Timers.Timer)reloj.GetValue(null);
            s.Ejecutar("tap menú");
            s.Ejecutar("tap Cerrar sesión");
            Assert.StartsWith("== LoginPage", s.Ejecutar("answer Cerrar sesión"));
            Assert.False(t.Enabled);
            Assert.StartsWith("== InicioPage > SalidaGrupo", s.Ejecutar("back"));
            Assert.True(t.Enabled);
            Assert.Contains("Picker PGrupo", s.Ejecutar("tap selecciongrupo.png"));
            Assert.False(t.Enabled);
        }

        [Fact]
        public void ListaDelGrupoConSusMarcasSeGuardaYAlVolverAAbrirlaSeVe()
        {
            var s = Docente();
            s.Ejecutar("tap Asistencia");
            s.Ejecutar("pick pTipo Grupo");
            Assert.Contains("Label: Presencial", s.Ejecutar("pick PGrupo Primero A"));
            s.Ejecutar("toggle Check#1");
            // Con el grupo elegido, pasar a Clase sin elegir clase deja Capturar inactivo; al
            // volver a Grupo, con el grupo aún elegido, se activa otra vez.
            s.Ejecutar("pick pTipo Clase");
            string sinClase = s.Ejecutar("tap Capturar");
            Assert.Contains("«Capturar» está inactivo", sinClase);
            Assert.DoesNotContain("[Error]", sinClase);
            s.Ejecutar("pick pTipo Grupo");
            s.Ejecutar("pick PFecha 2025-10-01");
            s.Ejecutar("pick PSesion 2"); // índice 2: la sesión 3
            string lista = s.Ejecutar("tap Capturar");
            Assert.Contains("== Asistencia \"Asistencia\" ==", lista);
            Assert.Contains("Label lblGrupo: Primero A", lista);
            Assert.Contains("Label: Ramírez Méndez Ana", lista);
            Assert.Contains("Label: Torres Luna Sofía", lista);
            Assert.DoesNotContain("Luis", lista);
            Assert.Contains("Label: R = Retardo", s.Ejecutar("tap Abreviaturas"));
            s.Ejecutar("tap Cerrar");
            s.Ejecutar("pick Segmentos#1 R");
            s.Ejecutar("pick Segmentos#2 FI");
            Assert.Contains("[Alerta] Guardado: Lista de asistencia guardada con éxito {Entendido}", s.Ejecutar("tap Guardar"));
            Assert.StartsWith("== InicioPage > Asistencia", s.Ejecutar("answer Entendido"));

            var r = Assert.Single(Estado.Asistencias);
            Assert.Equal(("1A", new DateTime(2025, 10, 1), 3, 4001L), (r.Grupo, r.FechaHora.Date, r.Sesion, r.Profesor));
            Assert.Equal(new int?[] { 1, 3 }, r.Asistencia.Select(a => a.Asistencia));
            Assert.Equal(1, Assert.Single(r.SubGrupos).IdSubGrupo);

            string otraVez = s.Ejecutar("tap Capturar");
            Assert.Contains("Segmentos: 0:P | 1:R * | 2:FJ | 3:FI", otraVez);
            Assert.Contains("Segmentos segmented: 0:P | 1:R | 2:FJ | 3:FI *", otraVez);

            // En otra sesión sin marcas guardadas, la fila que no se toca muestra P y se guarda como P (0).
            s.Ejecutar("back");
            s.Ejecutar("pick PSesion 0");
            Assert.Contains("Segmentos: 0:P * | 1:R | 2:FJ | 3:FI", s.Ejecutar("tap Capturar"));
            s.Ejecutar("pick Segmentos#2 FI");
            Assert.Contains("[Alerta] Guardado:", s.Ejecutar("tap Guardar"));
            s.Ejecutar("answer Entendido");
            Assert.Equal(new int?[] { 0, 3 }, Estado.Asistencias.Single(a => a.Sesion == 1).Asistencia.Select(a => a.Asistencia));
        }

        [Fact]
        public void PorClaseConButacas_CapturarEsperaLaClaseYLaRevisionDetieneUnaFilaAMedias()
        {
            Estado.D.ConfiguracionBSE.PedirNumeroButaca = true;
            var s = Docente();
            s.Ejecutar("tap Asistencia");
            string clases = s.Ejecutar("pick pTipo Clase");
            Assert.Contains("[0:Matemáticas-1A | 1:Español-2A]", clases);
            Assert.Contains("«Capturar» está inactivo", s.Ejecutar("tap Capturar"));
            s.Ejecutar("pick PClase Matemáticas-1A");
            Assert.Contains("Label lblProfesor: Matemáticas-1A", s.Ejecutar("tap Capturar"));

            s.Ejecutar("pick Segmentos#1 R");
            s.Ejecutar("pick Segmentos#2 FI");
            s.Ejecutar("pick Picker#2 2");
            Assert.Contains("[Alerta] Atención: Hay alumnos faltantes de asignarle su asistencia o butaca {Entendido}", s.Ejecutar("tap Guardar"));
            s.Ejecutar("answer Entendido");
            Assert.Empty(Estado.Asistencias);

            s.Ejecutar("pick Picker#1 En línea");
            Assert.Contains("[Alerta] Guardado:", s.Ejecutar("tap Guardar"));
            var r = Assert.Single(Estado.Asistencias);
            Assert.Equal(("MAT-1A", ""), (r.Clase, r.Grupo));
            Assert.Equal(new int?[] { 0, 2 }, r.Asistencia.Select(a => a.Butaca));
        }
    }
}
