/*
 * Static helpers for the hand-over screen. They load the students to collect, extract distinct
 * door and student IDs, ask the server which students are at school, and move students between
 * available and unavailable collections. Server calls block on .Result, so callers wait on the
 * network. The move methods change the collections passed to them and return those same instances
 * in a dictionary under fixed keys: "Disponibles"/"NoDisponibles" from one method and
 * "Activos"/"Inactivos" from the others. Switch visibility, the school-presence list and
 * DentroDeHorario decide each move.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Xamarin.Forms;
using BrataLio.Core;
using ResourceAPI.Entidades;

namespace BrataLio.ViewModel
{
    public static class EntregarData
    {
        public static ObservableCollection<AlumnoARecoger> ObtenerAlumnos(DatosCuentaVPT DatosActuales)
        {
            // Blocks on the task's result. The school ID comes from the token payload held in
            // global state, and true is passed as the third argument.
            return DatosCuentaHelper.ListaAlumnosRecoger(DatosActuales, VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, true).Result;
        }

        public static List<string> ObtenerPuntosEntrega(ObservableCollection<AlumnoARecoger> alumnos)
        {
            List<string> ListaRetorno = new List<string>();

            // Duplicate door IDs collapse to one entry, so doors A, B, A yield a list of two.
            var alumnosnd = alumnos.Select(x => x.IDPuerta).Distinct();
            if (alumnosnd != null)
            {
                foreach (var itemnd in alumnosnd)
                {
                    ListaRetorno.Add(itemnd);
                }
            }

            return ListaRetorno;
        }

        public static List<long> ObtenerIdAlumnos(ObservableCollection<AlumnoARecoger> alumnos)
        {
            // IDs are deduplicated before conversion. Each ID goes through Convert.ToInt64, so a
            // value that cannot convert throws.
            var alumnosnd = alumnos.Select(nd => nd.ID).Distinct();

            List<long> IdAlumnos = new List<long>();

            foreach (var itemnd in alumnosnd)
            {
                IdAlumnos.Add(Convert.ToInt64(itemnd));
            }
            return IdAlumnos;
        }

        public static List<long> ObtenerFiltradoAlumnosEnColegio(List<long> idAlumnos)
        {
            // Sends the school, the current local time and the ID list. On a server error the
            // caller gets an empty list, which the filtering methods below read as "no student
            // present".
            var dctParametros = new Dictionary<string, object>();
            dctParametros.Add("Portal", VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio);
            dctParametros.Add("Fecha", DateTime.Now);
            dctParametros.Add("Alumnos", idAlumnos);

            var respuesta = ServidorRecursos.ObtenAlumnosEnColegio(VariablesGlobales.State.DatosGen.TokenServer, dctParametros).Result;
            if(respuesta.SinError)
            {
                return respuesta.Data;
            } else
            {
                return new List<long>();
            }
        }

        public static Dictionary<string, ObservableCollection<AlumnoARecoger>> ObtenerAlumnosNoDisponibles(ObservableCollection<AlumnoARecoger> AlumnosDisponibles, ObservableCollection<AlumnoARecoger> AlumnosNoDisponibles, List<long> AlumnosEnColegio, bool FiltraAlumnosColegio)
        {
            var dctLocal = new Dictionary<string, ObservableCollection<AlumnoARecoger>>();

            if(AlumnosDisponibles != null && AlumnosDisponibles.Count > 0)
            {
                // Walks backwards so that RemoveAt(i) only shifts items already visited. Moved
                // students are appended to the unavailable collection with a blank status.
                for (int i = AlumnosDisponibles.Count - 1; i >= 0; i--)
                {
                    // A student whose switch is hidden (exactly "False", compared
                    // case-sensitively) goes to unavailable without the school check.
                    if (AlumnosDisponibles[i].SwitchVisible.CompareTo("False") == 0)
                    {
                        AlumnosDisponibles[i].EstadoDescripcion = " ";
                        AlumnosNoDisponibles.Add(AlumnosDisponibles[i]);
                        AlumnosDisponibles.RemoveAt(i);
                        continue;
                    }

                    if(FiltraAlumnosColegio)
                    {
                        // Find returns 0, the default for long, when no ID matches. An ID missing
                        // from AlumnosEnColegio therefore equals 0L and the student is moved. With
                        // filtering on and an empty presence list, every remaining student moves.
                        var aEncontrar = AlumnosEnColegio.Find(x => x == Convert.ToInt64(AlumnosDisponibles[i].ID));

                        if(aEncontrar.Equals(0L))
                        {
                            AlumnosDisponibles[i].EstadoDescripcion = " ";
                            AlumnosNoDisponibles.Add(AlumnosDisponibles[i]);
                            AlumnosDisponibles.RemoveAt(i);
                            continue;
                        }
                    }
                }

                // Same collection instances as passed in, now reordered between the two.
                dctLocal.Add("Disponibles", AlumnosDisponibles);
                dctLocal.Add("NoDisponibles", AlumnosNoDisponibles);

                return dctLocal;
            } else
            {
                // A null or empty available collection yields a dictionary with neither key, and
                // the unavailable collection is left untouched.
                return new Dictionary<string, ObservableCollection<AlumnoARecoger>>();
            }
        }

        public static Dictionary<string, ObservableCollection<AlumnoARecoger>> AgregaAActivos(ListView lvNoDisponibles, ObservableCollection<AlumnoARecoger> listaAlumnos, ObservableCollection<AlumnoARecoger> listaAlumnosND, List<long> AlumnosEnColegio, bool FiltraAlumnosColegio)
        {
            var dct = new Dictionary<string, ObservableCollection<AlumnoARecoger>>();

            // Backwards loop so removals keep lower indexes valid. A student returns to active
            // only when DentroDeHorario holds and either filtering is off or the ID is found (Find
            // yields 0 when missing).
            for (int i = listaAlumnosND.Count - 1; i >=0 ; i--)
            {
                if (listaAlumnosND[i].DentroDeHorario())
                {
                    var aEncontrar = AlumnosEnColegio.Find(x => x == Convert.ToInt64(listaAlumnosND[i].ID));

                    if (!aEncontrar.Equals(0L) || !FiltraAlumnosColegio)
                    {
                        // Resets the student to waiting: status 0, the waiting text from the
                        // language resource, and the switch shown but off, so it can be switched
                        // on again.
                        listaAlumnosND[i].Status = 0;
                        listaAlumnosND[i].EstadoDescripcion = Lenguaje.AppIdioma.EnEspera;
                        listaAlumnosND[i].SwitchActivado = false;
                        listaAlumnosND[i].SwitchVisible = "True";
                        listaAlumnos.Add(listaAlumnosND[i]);
                        listaAlumnosND.RemoveAt(i);
                    }
                }
            }

            dct.Add("Activos", listaAlumnos);
            dct.Add("Inactivos", listaAlumnosND);
            return dct;
        }

        public static Dictionary<string, ObservableCollection<AlumnoARecoger>> QuitaActivos(ListView lvDisponibles, ObservableCollection<AlumnoARecoger> listaAlumnos, ObservableCollection<AlumnoARecoger> listaAlumnosND, List<long> alumnosEnColegio, bool filtraAlumnosColegio)
        {
            var dct = new Dictionary<string, ObservableCollection<AlumnoARecoger>>();

            for (int i = listaAlumnos.Count - 1; i >= 0; i--)
            {
                // Moves a student out only when outside the time window and not switched on. A
                // student who is already activated stays active after hours.
                if (!listaAlumnos[i].DentroDeHorario() && !listaAlumnos[i].SwitchActivado)
                {
                    listaAlumnos[i].EstadoDescripcion = " ";
                    listaAlumnos[i].SwitchActivado = false;
                    listaAlumnos[i].SwitchVisible = "False";
                    // Also drops the student from the app-wide activated list. The student is
                    // located with IndexOf, which relies on how AlumnoARecoger defines equality.
                    if (App.lAlumnosActivados.Count > 0)
                    {
                        int IndexAlumno = App.lAlumnosActivados.IndexOf(listaAlumnos[i]);
                        if (IndexAlumno > -1)
                        {
                            App.lAlumnosActivados.RemoveAt(IndexAlumno);
                        }
                    }
                    listaAlumnosND.Add(listaAlumnos[i]);
                    listaAlumnos.RemoveAt(i);
                }
            }

            dct.Add("Activos", listaAlumnos);
            dct.Add("Inactivos", listaAlumnosND);
            return dct;
        }

        public static ObservableCollection<AlumnoARecoger> VerificarEstadoProcesoEntrega(ObservableCollection<AlumnoARecoger> lstAlumnos, List<AlumnoAEntregar> lstAlumnosPantalla)
        {
            // Compares every on-screen entry with every student, giving screen count × list count
            // checks. Each match gets its switch turned on, and none are turned off. The same
            // collection is returned.
            for (int i = 0; i < lstAlumnosPantalla.Count; i++)
            {
                for (int j = 0; j < lstAlumnos.Count; j++)
                {
                    if (lstAlumnosPantalla[i].ID == lstAlumnos[j].ID)
                    {
                        lstAlumnos[j].SwitchActivado = true;
                    }
                }
            }

            return lstAlumnos;
        }
    }
}
