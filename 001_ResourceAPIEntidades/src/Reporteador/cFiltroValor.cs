/*
 * Pairs a filter id with the string value chosen for it.
 */
namespace ResourceAPI.Entidades.Reporteador
{
    public class cFiltroValor
    {
        public string Id { get; set; }
        public string Valor { get; set; }
    }
}
