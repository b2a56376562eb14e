/*
 * A selectable option made of a key and its description text.
 */
namespace ResourceAPI.Entidades.Reporteador
{
    public class cOpcion
    {
        public string Clave { get; set; }
        public string Descripcion { get; set; }
    }
}
