// Pruebas de la entrega de alumnos (el guardia entrega alumnos a sus tutores: Entregar con su lista, voz, mapa e
// historia; EntregarQR por QR; BuscarPersonas y EntregarNombre por nombre; Entregar_det; DeshacerEntregas)
// por el anfitrión (Sesion) como guardia, contra el servidor sustituto.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ResourceAPI.Entidades;
using ResourceAPI.Entidades.Utils;
using Stubs.Host;
using Xunit;
using static Servidor.Estado;

namespace BrataLio.Tests
{
    /// <summary>
    /// Each test gets a fresh instance (xUnit creates one per test), so the constructor resets the
    /// substitute server before every test. The tests then drive a Sesion logged in as the guard.
    /// They check two things: the screen text it returns, and the server's shared lists, which are
    /// read under Cerrojo.
    /// </summary>
    public class EntregarTests : PruebaConDatos
    {
        /// <summary>
        /// Guardian QR in comma-separated form: portal, person id 1001, paternal surname, maternal
        /// surname, name, two empty fields, then the validation code, used exactly as given.
        /// </summary>
        const string QRPadre = "scan demo,1001,Ramírez,Soto,Jorge,,,B4523671";

        /// <summary>
        /// Without this reset, deliveries and ingress records added by one test would remain in the
        /// server state that the next test reads.
        /// </summary>
        public EntregarTests() => ServidorPrueba.Instancia.Reiniciar();

        /// <summary>Lo que escribe Recoger cuando el tutor entra al perímetro de la puerta del alumno.</summary>
        static void EnElArea(long alumno, long tutor) =>
            Assert.Equal(200, BrataLioServerUtils.AddUpdateProcesoEntrega(ServidorPrueba.Instancia.Entrar("padre", "padre123"), new List<ProcesoEntrega>
            {
                new ProcesoEntrega { Portal = "demo", Alumno = alumno, Tutor = tutor, Fecha = DateTime.Now, Hora = DateTime.Now.TimeOfDay, PuntoEntrega = 1,
                    Status = (short)ProcesoEntregaStatus.EnPerimetro, TutorPosicion = "19.4326 -99.1333", TutorDistancia = 10 },
            }).StatusCode);

        /// <summary>
        /// Single throws on zero or on more than one match, so each call also proves there is
        /// exactly one delivery record for that student. The lock is taken because the server side
        /// writes Entregas.
        /// </summary>
        static ProcesoEntrega EntregaDe(long alumno) { lock (Cerrojo) return Entregas.Single(e => e.Alumno == alumno); }

        /// <summary>El guardia entra a «Entregar alumnos» en la puerta principal.</summary>
        static Sesion Guardia()
        {
            // A new host session. Iniciar must run before any Ejecutar so the app is launched and
            // on the login page.
            var s = new Sesion();
            s.Iniciar();
            InicioSesionTests.Entra(s, "guardia", "guardia123");
            // The gate picker must appear right after the tap. Otherwise the answer on the next
            // line would not land on it, and every test using this helper would start without a
            // gate.
            Assert.Contains("[Opciones] Punto de control {Puerta principal | Puerta norte | Cancelar}", s.Ejecutar("tap Entregar alumnos"));
            s.Ejecutar("answer Puerta principal");
            return s;
        }

        [Fact]
        public void PorQRElTutorQueLlegaRecogeALosAlumnosQueEstanEnElColegio()
        {
            lock (Cerrojo)
            {
                // With FiltrarAlumnosConIngreso on, a student counts as available only with an
                // admitted ingress today. Ana gets one here and Luis does not, which is what later
                // splits the QR screen into her checked row and his "No disponibles" row.
                D.ConfiguracionBSE.FiltrarAlumnosConIngreso = true;
                Ingresos.Add(new PersonaIngreso { Persona = 2001, PuntoControl = 1, Fecha = DateTime.Now, Hora = DateTime.Now, Admitido = true });
            }
            // Puts Ana's delivery process in EnPerimetro with tutor 1001, as the tutor's app
            // would, so she appears in the guard's list.
            EnElArea(2001, 1001);
            var s = Guardia();
            // The list loads asynchronously, so the test polls with Hasta instead of reading the
            // first screen.
            Assert.Contains("0. Ramírez Méndez Ana [toca] · 1A · Ramírez Soto Jorge", IngresoEnrolamientoTests.Hasta(s, p => p.Contains("0. Ramírez")));
            s.Ejecutar("tap Iniciar");
            Assert.Contains("[Voz] Ramírez Méndez Ana", IngresoEnrolamientoTests.Hasta(s, p => p.Contains("[Voz]")));
            // Voice reading is stopped before switching to the scanner.
            s.Ejecutar("tap Detener");

            Assert.Contains("[Espera escaneo]", s.Ejecutar("tap Código QR"));
            string qr = s.Ejecutar(QRPadre);
            Assert.StartsWith("== EntregarQR \"Entregar por QR\" ==", qr);
            Assert.Contains("Label Nombre: Jorge Ramírez Soto", qr);
            // A valid guardian QR closes the scanner and opens EntregarQR, so the waiting marker
            // must be gone.
            Assert.DoesNotContain("[Espera escaneo]", qr);
            // Ana (en el colegio y ya en pantalla) viene marcada; Luis no ha entrado hoy.
            Assert.Contains("0. Ramírez Méndez Ana · 12:00 AM a 11:59 PM ·  [Switch: sí]", qr);
            Assert.Contains("Label lblNoDisponibles: No disponibles\n  Lista lvNoDisponibles\n    0. Ramírez Méndez Luis", qr);

            // Sending returns to the delivery list. Luis was only listed as unavailable, so he
            // must not appear there.
            s.Ejecutar("tap Enviar");
            string lista = IngresoEnrolamientoTests.Hasta(s, p => p.Contains("0. Ramírez"));
            Assert.StartsWith("== InicioPage > Entregar", lista);
            Assert.DoesNotContain("Luis", lista);

            // Delivering from the list changes the same record created by EnElArea to Entregado,
            // with guard 3001 stored as Entrgo.
            s.Ejecutar("tap entregar.png#1");
            var e = EntregaDe(2001);
            Assert.Equal(((short)ProcesoEntregaStatus.Entregado, 3001L), (e.Status.Value, e.Entrgo.Value));
            Assert.Contains("0. Ramírez Méndez Ana · Tutor: Jorge Ramírez Soto · Entregado", s.Ejecutar("tap Historia"));
            // The history detail loads separately, so it is polled until the name of the guard who
            // delivered appears.
            Assert.Contains("Entregó: Pedro Castillo Ruiz", IngresoEnrolamientoTests.Hasta(s, p => p.Contains("Entregó")));

            // En la puerta norte, el QR de Ana (alumna) lleva a quienes pueden recogerla; vino Laura.
            s.Ejecutar("tap Alumnos");
            s.Ejecutar("tap Punto");
            s.Ejecutar("answer Puerta norte");
            s.Ejecutar("gps 19.43400 -99.13300");
            s.Ejecutar("tap Código QR");
            // Scanning a student's QR (id 2001) instead of a tutor's leads to choosing which of
            // her authorized people came.
            string alumna = s.Ejecutar("scan demo,2001,Ramírez,Méndez,Ana,,,79F81C2D");
            Assert.Contains("Label: Seleccione el tutor\n  Lista lvTutores\n    0. Ramírez Soto Jorge\n    1. Méndez Ortiz Laura\n    2. Soto Vega Rosa", alumna);
            s.Ejecutar("tap Méndez Ortiz Laura");
            e = EntregaDe(2001);
            // Picking Laura rewrites the existing record: tutor 1002, gate 2 and the new position.
            // No second record is created, since EntregaDe would fail on two.
            Assert.Equal((1002L, 2, "19.43400,-99.13300"), (e.Tutor, e.PuntoEntrega.Value, e.TutorPosicion));
        }

        [Fact]
        public void PorNombreDelAlumnoConSuDetalleYLlamada_YDeshacerLaEntregaLaRegresaALaPuerta()
        {
            // Luis (2002) is placed in the perimeter with Jorge (1001) as tutor.
            EnElArea(2002, 1001);
            var s = Guardia();
            Assert.Contains("0. Ramírez Méndez Luis [toca] · 2A · Ramírez Soto Jorge", IngresoEnrolamientoTests.Hasta(s, p => p.Contains("0. Ramírez")));
            s.Ejecutar("tap Buscar tutor");
            s.Ejecutar("type BuscaPersona luis");
            s.Ejecutar("enter BuscaPersona");
            // Un alumno lleva a EntregarNombre con quienes pueden recogerlo; vino Laura.
            string nombre = s.Ejecutar("pick lvBPersonas 0");
            Assert.StartsWith("== InicioPage > EntregarNombre", nombre);
            Assert.Contains("Label: Ramírez Soto Jorge\n  Button: done.png\n  Label: Méndez Ortiz Laura\n  Button: done.png\n  Label: Soto Vega Rosa", nombre);
            s.Ejecutar("tap done.png#2");
            var e = EntregaDe(2002);
            Assert.Equal(((short)ProcesoEntregaStatus.EnPerimetro, 1002L, 1), (e.Status.Value, e.Tutor, e.PuntoEntrega.Value));
            Assert.Contains("0. Ramírez Méndez Luis [toca] · 2A · Méndez Ortiz Laura", IngresoEnrolamientoTests.Hasta(s, p => p.Contains("Laura")));

            string detalle = s.Ejecutar("tap Ramírez Méndez Luis");
            Assert.Contains("Label AluNombre: Luis", detalle);
            Assert.Contains("Label lbllSTelefonoAlumno: No hay teléfonos registrados", detalle);
            Assert.Contains("Label TutNombre: Laura", detalle);
            // The top of the navigation path is cast to the detail page to check that both photo
            // files it references exist on disk.
            var det = (BrataLio.UI.Entregar_det)Pantalla.Camino().Last();
            Assert.True(File.Exists(det.RutaFotoAlumno) && File.Exists(det.RutaFotoTutor));
            // Tapping the phone label places a call to the number the test expects.
            Assert.Contains("[Llama] 5550001002", s.Ejecutar("tap lblTexto"));

            Assert.StartsWith("== InicioPage > Entregar", s.Ejecutar("tap ←"));
            IngresoEnrolamientoTests.Hasta(s, p => p.Contains("0. Ramírez"));
            s.Ejecutar("tap entregar.png#1");
            Assert.Equal((short)ProcesoEntregaStatus.Entregado, EntregaDe(2002).Status);
            // Deshacer lists students already delivered; Luis shows as delivered with a time.
            s.Ejecutar("tap Deshacer");
            Assert.Contains("0. Ramírez Méndez Luis · Entregado a las", IngresoEnrolamientoTests.Hasta(s, p => p.Contains("0. Ramírez")));
            // Confirming the undo restores EnPerimetro and records guard 3001 as GuardiaCancelo,
            // on the same record.
            Assert.Contains("[Aviso] Se deshizo la entrega de Ramírez Méndez Luis", s.Ejecutar("tap DESHACER"));
            e = EntregaDe(2002);
            Assert.Equal(((short)ProcesoEntregaStatus.EnPerimetro, 3001L), (e.Status.Value, e.GuardiaCancelo.Value));
            // After undoing, nothing delivered remains, so the undo screen reports an empty list.
            Assert.Contains("No hay alumnos entregados que deshacer", IngresoEnrolamientoTests.Hasta(s, p => p.Contains("No hay alumnos")));
        }

        [Fact]
        public void IniciarSinPuertaElegidaNiListaCargadaNoRompeLaPagina()
        {
            var s = new Sesion();
            s.Iniciar();
            InicioSesionTests.Entra(s, "guardia", "guardia123");
            s.Ejecutar("tap Entregar alumnos");
            // Cancelling the gate leaves the page with no gate and no loaded list, the state
            // Iniciar must tolerate.
            s.Ejecutar("answer Cancelar");
            string r = s.Ejecutar("tap Iniciar");
            Assert.StartsWith("== InicioPage > Entregar", r);
            Assert.DoesNotContain("[Error]", r);
        }

        [Fact]
        public void QRQueNoEsDeNadie_LoDiceYSigueEscaneando()
        {
            var s = Guardia();
            s.Ejecutar("tap Código QR");
            // Id 9999 matches no person. The alert is shown over the scanner page, so scanning can
            // resume after it is dismissed.
            string r = s.Ejecutar("scan demo,9999,Nadie,Nadie,Nadie,,,49C52409");
            Assert.Contains("ZXingScannerPage", r);
            Assert.Contains("[Alerta] Error: No existe la persona 9999. {Entendido}", r);
            Assert.Contains("[Espera escaneo]", s.Ejecutar("answer Entendido"));
            // The failed scan must not create any delivery.
            lock (Cerrojo) Assert.Empty(Entregas);
        }
    }
}
