/*
 * Describes one menu option with the same display fields as MenuPageItem, but with no navigation
 * command. It adds an Id typed as MenuTipoElemento. Visibility and font sizes are held as strings.
 */
namespace BrataLio.ViewModel
{
    internal class OpcionesDelMenu
    {
        public string Title { get; set; }

        public string IconSource { get; set; }

        public string NombrePagina { get; set; }

        public string EncabezadoVisible { get; set; }

        public string Encabezado { get; set; }

        public string CuerpoVisible { get; set; }

        public string BoxViewVisible { get; set; }
        public string MiFontSizeE { get; set; }
        public string MiFontSizeC { get; set; }

        public MenuTipoElemento Id { get; set; }
    }
}
