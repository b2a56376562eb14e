/*
 * Holds one row of the authorised-person list: photo path, display name and the entry's position
 * as text.
 */
namespace BrataLio.ViewModel
{
    public class EntregarNombreModel
    {
        public string Foto { get; set; }
        public string Nombre { get; set; }
        public string Posicion { get; set; }
    }
}
