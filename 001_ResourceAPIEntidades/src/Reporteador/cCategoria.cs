/*
 * A named report category holding the reports that belong to it.
 */
using System.Collections.Generic;

namespace ResourceAPI.Entidades.Reporteador
{
    public class cCategoria
    {
        public string Nombre { get; set; }
        public List<cReporte> Reportes { get; set; }
    }
}
