/*
 * A report definition: its id and description, plus the filters and orderings it offers.
 */
using System.Collections.Generic;

namespace ResourceAPI.Entidades.Reporteador
{
    public class cReporte
    {
        public string Id { get; set; }
        public string Descripcion { get; set; }
        public List<cFiltro> Filtros { get; set; }
        public List<cOrdenamiento> Ordenamientos { get; set; }
    }
}
