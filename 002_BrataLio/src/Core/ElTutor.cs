/*
 * Holds a tutor's id, name and position from the constructor; the alumnos string stays null until
 * it is assigned separately.
 */
namespace BrataLio.Core
{
    public class ElTutor
    {
        public long IdTutor { get; set; }
        public string Nombre { get; set; }
        public string Posicion { get; set; }
        public string alumnos { get; set; }

        public ElTutor(long ElId, string ElNombre, string laPosicion)
        {
            IdTutor = ElId;
            Nombre = ElNombre;
            Posicion = laPosicion;
        }
    }
}
