/*
 * Holds the menu header collection. The private MenuTitulos fills it with a single item built from
 * a user name and a school. The constructor sets nothing, so DatosMenu stays null until
 * MenuTitulos runs.
 */
using System.Collections.ObjectModel;

namespace BrataLio.ViewModel
{
    public class MainViewModels
    {
        private string sColegio, sNombre;

        public ObservableCollection<MenuTopItems> DatosMenu { get; set; }

        public MainViewModels()
        {
        }

        /// <summary>
        /// Replaces the whole collection rather than adding to it, so repeated calls never give
        /// more than one header item.
        /// </summary>
        private void MenuTitulos(string nombre, string colegio)
        {
            DatosMenu = new ObservableCollection<MenuTopItems>
            {
                new MenuTopItems
                {
                    NombreUsuario = nombre,
                    ColegioUsuario = colegio
                }
            };
        }
    }
}
