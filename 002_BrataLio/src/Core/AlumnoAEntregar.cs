/*
 * Wraps a student record awaiting handover in settable fields that raise PropertyChanged on every
 * assignment, so a bound view refreshes. Two constructors build an instance from another such
 * record or from a ProcesoEntrega, mark it as being delivered and take the announce flag and image
 * from the caller.
 */
using ResourceAPI.Entidades;
using System.ComponentModel;

namespace BrataLio.Core
{
    public class AlumnoAEntregar : AlumnoEntregar, INotifyPropertyChanged
    {

        private bool _bVocear;
        private string _sImagenSonido;
        private bool _IsBusyVisible;
        private bool _Entregando;
        private long? _GuardiaGrupo;
        private string _TutorNombre;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns when no handler is attached; otherwise it passes this object and the given name,
        /// which must match the property name for bindings to update.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool bVocear
        {
            get { return _bVocear; }
            set { _bVocear = value; OnPropertyChanged("bVocear"); }
        }

        public string sImagenSonido
        {
            get { return _sImagenSonido; }
            set { _sImagenSonido = value; OnPropertyChanged("sImagenSonido"); }
        }

        /// <summary>
        /// Neither copying constructor sets this, so instances built by them start with it false.
        /// </summary>
        public bool IsBusyVisible
        {
            get { return _IsBusyVisible; }
            set { _IsBusyVisible = value; OnPropertyChanged("IsBusyVisible"); }
        }

        public bool Entregando
        {
            get { return _Entregando; }
            set { _Entregando = value; OnPropertyChanged("Entregando"); }
        }

        public long? GuardiaGrupo
        {
            get { return _GuardiaGrupo; }
            set { _GuardiaGrupo = value; OnPropertyChanged("GuardiaGrupo"); }
        }

        public string TutorNombre
        {
            get { return _TutorNombre; }
            set { _TutorNombre = value; OnPropertyChanged("TutorNombre"); }
        }

        public AlumnoAEntregar()
        {

        }

        /// <summary>
        /// Copies identity, group, guard group and tutor name from the source, but replaces its
        /// Entregando, bVocear and image with true and the arguments; a null source throws on the
        /// first read.
        /// </summary>
        public AlumnoAEntregar(AlumnoAEntregar alumno, bool vocear, string imagen)
        {
            this.ID = alumno.ID;
            this.IDTutor = alumno.IDTutor;
            this.Matricula = alumno.Matricula;
            this.NombreCompleto = alumno.NombreCompleto;
            this.Grupo = alumno.Grupo;
            this.bVocear = vocear;
            this.sImagenSonido = imagen;
            this.Entregando = true;
            this.GuardiaGrupo = alumno.GuardiaGrupo;
            this.TutorNombre = alumno.TutorNombre;
        }

        public AlumnoAEntregar(ProcesoEntrega alumno, bool vocear, string imagen)
        {
            // ID and Matricula both come from the same Alumno value as text, so they are equal for
            // records built here.
            this.ID = alumno.Alumno.ToString();
            this.Matricula = alumno.Alumno.ToString();
            this.NombreCompleto = alumno.AlumnoNombre;
            this.IDTutor = alumno.Tutor.ToString();
            this.Grupo = alumno.Grupo;
            this.bVocear = vocear;
            this.sImagenSonido = imagen;
            this.Entregando = true;
            this.GuardiaGrupo = alumno.GuardiaGrupo;
            this.TutorNombre = alumno.TutorNombre;
        }

    }
}
