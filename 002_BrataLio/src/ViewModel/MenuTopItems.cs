/*
 * Carries the user name and school name shown in the menu header.
 */
namespace BrataLio.ViewModel
{
    public class MenuTopItems
    {
        public string NombreUsuario { get; set; }
        public string ColegioUsuario { get; set; }
    }
}
