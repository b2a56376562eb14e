/*
 * Wraps a student pickup record, copied from an AlumnoRecoger, with the display state a
 * Xamarin.Forms list binds to: door, schedule text, status, switch visibility, geofence and photo
 * name. Most settable properties raise PropertyChanged so bound views refresh, while the two color
 * properties are recomputed from DentroDeHorario on every read. Both copying constructors do the
 * same steps: copy base fields, mark the status as waiting, set switch visibility from the pickup
 * window, set platform default photo paths, then block on Utils.ObtenFoto to replace the photo
 * name. Only the longer one also stores the schedule, door and geofence and formats the schedule
 * text.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using ResourceAPI.Entidades;
using Xamarin.Forms;

namespace BrataLio.Core
{
    public class AlumnoARecoger : AlumnoRecoger, INotifyPropertyChanged
    {
        #region Varibles

        private string _PuertaDescripcion;
        private string _HorarioDescripcion;
        private string _EstadoDescripcion;
        private Puerta _PuertaDeSalida =null;
        private HorarioSalida _HorarioSalida=null;
        private string _ColorFondoCelda;
        private string _ColorTextoHorario;
        private string _SwitchVisible;
        private bool _SwitchActivado;
        private Geocerca _MiGeocerca;
        private string _NombreFoto;
        private bool _ProcesoIniciado;

        #endregion

        #region Propiedades

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no view subscribes; the literal names passed by the setters must match
        /// the property names exactly or bindings won't refresh.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string PuertaDescripcion
        {
            get { return _PuertaDescripcion; }
            set
            {
                _PuertaDescripcion = value;
                OnPropertyChanged("PuertaDescripcion");
            }
        }

        public string HorarioDescripcion
        {
            get { return _HorarioDescripcion; }
            set
            {
                _HorarioDescripcion = value;
                OnPropertyChanged("HorarioDescripcion");
            }
        }

        public string EstadoDescripcion
        {
            get { return _EstadoDescripcion; }
            set
            {
                _EstadoDescripcion = value;
                OnPropertyChanged("EstadoDescripcion");
            }
        }

        public Puerta PuertaDeSalida
        {
            get { return _PuertaDeSalida; }
            set
            {
                _PuertaDeSalida = value;
                OnPropertyChanged("PuertaDeSalida");
            }
        }

        public HorarioSalida HorarioSalida
        {
            get { return _HorarioSalida; }
            set
            {
                _HorarioSalida = value;
                OnPropertyChanged("HorarioSalida");
            }
        }

        public string ColorFondoCelda
        {
            // Computed on each read: PaleGreen inside the pickup window, Honeydew outside. No
            // notification is raised, so a view shows the new color only when it reads the
            // property again.
            get { return (this.DentroDeHorario()) ? "PaleGreen" : "Honeydew"; }
            set
            {
                _ColorFondoCelda = value;
            }
        }
        public string ColorTextoHorario
        {
            // Same rule as ColorFondoCelda: Green inside the window, Red outside or when no
            // schedule is set.
            get { return (this.DentroDeHorario()) ? "Green" : "Red"; }
            set
            {
                _ColorTextoHorario = value;
            }
        }
        /// <summary>
        /// The constructors store the text "True" or "False" here, from DentroDeHorario at
        /// construction time; it is not re-evaluated later.
        /// </summary>
        public string SwitchVisible
        {
            get { return _SwitchVisible; }
            set
            {
                _SwitchVisible = value;
                OnPropertyChanged("SwitchVisible");
            }
        }
        public bool SwitchActivado
        {
            get { return _SwitchActivado; }
            set
            {
                _SwitchActivado = value;
                OnPropertyChanged("SwitchActivado");
            }
        }

        public Geocerca MiGeocerca
        {
            get { return _MiGeocerca; }
            set
            {
                _MiGeocerca = value;
                OnPropertyChanged("MiGeocerca");
            }
        }

        public string NombreFoto
        {
            get { return _NombreFoto; }
            set
            {
                _NombreFoto = value;
                OnPropertyChanged("NombreFoto");
            }
        }

        public bool ProcesoIniciado
        {
            get { return _ProcesoIniciado; }
            set
            {
                _ProcesoIniciado = value;
                OnPropertyChanged("ProcesoIniciado");
            }
        }
        #endregion

        #region Constructores

        public AlumnoARecoger() : base()
        {
        }
        /// <summary>
        /// Blocks until the photo lookup finishes, so constructing many students runs one remote
        /// lookup per student in sequence.
        /// </summary>
        public AlumnoARecoger(AlumnoRecoger UnAlumno,Geocerca laGeocerca, Puerta laPuerta, HorarioSalida elHorario,string Colegio) : base()
        {
            // Must be assigned before the DentroDeHorario call below, which returns false while
            // HorarioSalida is null.
            HorarioSalida = elHorario;
            PuertaDeSalida = laPuerta;
            // Only these base members are copied from UnAlumno; Foto is overwritten further down
            // with a default path.
            this.Status = UnAlumno.Status;
            this.Foto = UnAlumno.Foto;
            this.Grupo = UnAlumno.Grupo;
            this.ID = UnAlumno.ID;
            this.IDGeocerca = UnAlumno.IDGeocerca;
            this.IDHorario = UnAlumno.IDHorario;
            this.IDPuerta = UnAlumno.IDPuerta;
            this.Matricula = UnAlumno.Matricula;
            this.NombreCompleto = UnAlumno.NombreCompleto;
            this.EstadoDescripcion = "En espera";
            if (this.DentroDeHorario())
                this.SwitchVisible = "True";
            else
                this.SwitchVisible = "False";
            string Inicio = "";
            string Final = "";
            if (this.HorarioSalida != null)
            {
                // Inicia is compared with TimeOfDay, so its text is like "14:30:00";
                // DateTime.Parse reads that as a time today and "hh:mm tt" gives "02:30 PM" (the
                // AM/PM marker follows the current culture). If parsing fails, the raw text is
                // kept.
                Inicio = this.HorarioSalida.Inicia.ToString();
                try
                {
                    DateTime x = DateTime.Parse(Inicio);
                    Inicio = x.ToString("hh:mm tt");
                }
                catch (Exception ex)
                {
                    Inicio = this.HorarioSalida.Inicia.ToString();
                }

                Final = this.HorarioSalida.Termina.ToString();

                try
                {
                    DateTime x = DateTime.Parse(Final);
                    Final = x.ToString("hh:mm tt");
                }
                catch (Exception ex)
                {
                    Final = this.HorarioSalida.Termina.ToString();
                }
            }
            // With no schedule, both parts stay empty and the text is just " a ".
            this.HorarioDescripcion = Inicio + " a " + Final;

            this.MiGeocerca = laGeocerca;

            #region Cargar Foto por defecto que guardare en nuestros recursos
            // UWP keeps the image under a Recursos folder; iOS and all other platforms use the
            // bare file name.
            if (Device.RuntimePlatform.Equals("UWP"))
            {
                Foto = "Recursos/cuentasusuario.png";
            }
            else if (Device.RuntimePlatform.Equals("iOS"))
            {
                Foto = "cuentasusuario.png";
            }
            else
            {
                Foto = "cuentasusuario.png";
            }

            NombreFoto = "cuentasusuario.png";
            #endregion
            #region Realizar busqueda de foto de manera asincrona

            // An ID that can't be converted leaves 0, and 0 skips the photo lookup entirely.
            var idInterno = 0;
            try
            {
                idInterno= Convert.ToInt32(UnAlumno.ID);
            }
            catch(Exception ex)
            {
                idInterno = 0;
            }

            string NombreDeLaFoto = "";
            try
            {
                if (idInterno != 0)
                {
                    // The awaited call runs on a pool thread and .Result blocks this thread until
                    // it completes; any failure, wrapped in an AggregateException, is swallowed by
                    // the empty catch, leaving the default photo.
                    NombreDeLaFoto = Task.Run(async () => await Utils.ObtenFoto(idInterno, Colegio)).Result;
                }
            }
            catch
            {
            }
            // Only a null or empty result falls back to the platform default path.
            if (!string.IsNullOrEmpty(NombreDeLaFoto))
            {
                // NombreFoto is assigned twice in total (default first, then this), so subscribers
                // see two change notifications.
                this.NombreFoto = NombreDeLaFoto;
            }
            else
            {
                //Verificamos que que plataforma llamo
                if (Device.RuntimePlatform.Equals("UWP"))
                {
                    this.NombreFoto = "Recursos/cuentasusuario.png";
                }
                else
                {
                    this.NombreFoto = "cuentasusuario.png";
                }
            }

            #endregion


        }
        /// <summary>
        /// Sets no HorarioSalida, door, geofence or schedule text, so DentroDeHorario is false
        /// here: SwitchVisible becomes "False" and the colors stay Honeydew and Red until a
        /// schedule is assigned.
        /// </summary>
        public AlumnoARecoger(AlumnoRecoger UnAlumno, string Colegio) : base()
        {
            this.Status = UnAlumno.Status;
            this.Foto = UnAlumno.Foto;
            this.Grupo = UnAlumno.Grupo;
            this.ID = UnAlumno.ID;
            this.IDGeocerca = UnAlumno.IDGeocerca;
            this.IDHorario = UnAlumno.IDHorario;
            this.IDPuerta = UnAlumno.IDPuerta;
            this.Matricula = UnAlumno.Matricula;
            this.NombreCompleto = UnAlumno.NombreCompleto;
            // Same initial status as the longer constructor.
            this.EstadoDescripcion = "En espera";
            if (this.DentroDeHorario())
                this.SwitchVisible = "True";
            else
                this.SwitchVisible = "False";

            #region Cargar Foto por defecto que guardare en nuestros recursos
            if (Device.RuntimePlatform.Equals("UWP"))
            {
                Foto = "Recursos/cuentasusuario.png";
            }
            else if (Device.RuntimePlatform.Equals("iOS"))
            {
                Foto = "cuentasusuario.png";
            }
            else
            {
                Foto = "cuentasusuario.png";
            }

            NombreFoto = "cuentasusuario.png";
            #endregion
            #region Realizar busqueda de foto de manera asincrona

            // Same conversion rule as above: a failure gives 0 and no lookup.
            var idInterno = 0;
            try
            {
                idInterno = Convert.ToInt32(UnAlumno.ID);
            }
            catch (Exception ex)
            {
                idInterno = 0;
            }

            string NombreDeLaFoto = "";
            try
            {
                if (idInterno != 0)
                {
                    // Same blocking lookup as the longer constructor; errors fall through to the
                    // platform default.
                    NombreDeLaFoto = Task.Run(async () => await Utils.ObtenFoto(idInterno, Colegio)).Result;
                }
            }
            catch
            {
            }
            // An empty or null result falls back to the platform default path, the same as before
            // the lookup.
            if (!string.IsNullOrEmpty(NombreDeLaFoto))
            {
                this.NombreFoto = NombreDeLaFoto;
            }
            else
            {
                //Verificamos que que plataforma llamo
                if (Device.RuntimePlatform.Equals("UWP"))
                {
                    this.NombreFoto = "Recursos/cuentasusuario.png";
                }
                else
                {
                    this.NombreFoto = "cuentasusuario.png";
                }
            }

            #endregion
        }
        #endregion

        #region Metodos
        /// <summary>
        /// Permite consultar si en la hora actual el alumno puede iniciar el proceso de recoger digital
        /// </summary>
        /// <returns></returns>
        public bool DentroDeHorario()
        {
            // Both bounds are inclusive. For a window of 13:00–14:00, 13:00:00 and 14:00:00 return
            // true and 14:00:01 returns false. A window whose start is later than its end, such as
            // one crossing midnight, never returns true.
            if (this.HorarioSalida != null)
            {
                if (DateTime.Now.TimeOfDay >= this.HorarioSalida.Inicia)
                {
                    return (DateTime.Now.TimeOfDay <= this.HorarioSalida.Termina) ? true : false;
                }
                return false;
            }
            return false;
        }

        #endregion
    }
}
