/*
 * One sort choice for a report: id, name and order position.
 */
namespace ResourceAPI.Entidades.Reporteador
{
    public class cOrdenamiento
    {
        public string Id { get; set; }
        public string Nombre { get; set; }
        public int Orden { get; set; }

    }
}
