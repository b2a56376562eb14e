/*
 * Holds one student's entry in a handover history: the student and tutor ids and names, the
 * process state and date as strings, and the optional id and name of whoever delivered the
 * student.
 */
namespace BrataLio.Core
{
    public class AlumnoHistoria
    {
        public string IdAlumno { get; set; }
        public string NombreAlumno { get; set; }
        public long IdTutor { get; set; }
        public string NombreTutor { get; set; }
        public string EstadoProceso { get; set; }
        public string FechaProceso { get; set; }
        /// <summary>
        /// Nullable, so it is null when no delivering person is recorded.
        /// </summary>
        public long? IdEntrgo { get; set; }
        public string NombreEntrego { get; set; }

        public AlumnoHistoria(string elID, string elNombre, long elIdTutor, string elNombreTutor, string estado, string fecha,
                               long? entrgdo, string elnombreEntrgo)
        {
            IdAlumno = elID;
            NombreAlumno = elNombre;
            IdTutor = elIdTutor;
            NombreTutor = elNombreTutor;
            EstadoProceso = estado;
            FechaProceso = fecha;
            IdEntrgo = entrgdo;
            NombreEntrego = elnombreEntrgo;
        }
    }
}
