/*
 * Holds the display settings of one menu entry and exposes a command that navigates to the page
 * named in NombrePagina. Each item creates its own NavigationService. Visibility flags and font
 * sizes are kept as strings.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using BrataLio.Service;

namespace BrataLio
{
    public class MenuPageItem
    {
        private NavigationService navigationService;

        public MenuPageItem()
        {
            navigationService = new NavigationService();
        }
        

        public string Title { get; set; }
        public string IconSource { get; set; }
        public string NombrePagina { get; set; }
        public string EncabezadoVisible { get; set; }
        public string Encabezado { get; set; }
        public string CuerpoVisible { get; set; }
        public string BoxViewVisible { get; set; }
        public string MiFontSizeE { get; set; }
        public string MiFontSizeC { get; set; }
        /// <summary>
        /// Each read of this property builds a new RelayCommand. The lambda reads NombrePagina when
        /// the command runs, so a later change to the page name still applies.
        /// </summary>
        public ICommand NavigateCommand
        {
            get
            {
                return new RelayCommand(() => {
                    navigationService.Navigate(NombrePagina);
                });
            }
        }
    }
}
