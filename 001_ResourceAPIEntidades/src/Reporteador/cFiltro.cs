/*
 * Describes one report filter: its id, label, capture and field kinds, display position, default
 * value text and implicit-value kind.
 */
namespace ResourceAPI.Entidades.Reporteador
{
    public class cFiltro
    {
        public string Id { get; set; }
        public string Descripcion { get; set; }
        public eTipoCaptura TipoCaptura { get; set; }
        public eTipoCampo Tipo { get; set; }
        public int Orden { get; set; }
        public string ValorDefault { get; set; }
        public eValorImplicito ValorImplicito { get; set; }
    }
}
