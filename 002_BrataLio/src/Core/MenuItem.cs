/*
 * Two menu entry types share IMenuItemsType, and each reports its kind as an int taken from
 * EnumTipoMenu. MenuHeaderItem carries only a header text. MenuContentItem carries a title, a
 * subtitle, an int icon and extra fields.
 */
namespace BrataLio.Core
{
    public class MenuHeaderItem : Interfaces.IMenuItemsType
    {
        public string HeaderText { get; set; }


        public MenuHeaderItem(string _headerText)
        {
            HeaderText = _headerText;
        }

        /// <summary>
        /// The enum value is cast to int, so callers can tell headers from content rows by number.
        /// </summary>
        public int GetMenuItemsType()
        {
            return (int)EnumTipoMenu.Header;
        }
    }

    public class MenuContentItem : Interfaces.IMenuItemsType
    {
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public int IconImage { get; set; }

        //Adicionales
        public string Texto1 { get; set; }
        public string Texto2 { get; set; }
        public string Texto3 { get; set; }
        public string Texto4 { get; set; }

        public int Entero1 { get; set; }

        public int AjusteDeIndice { get; set; }


        /// <summary>
        /// Leaves every property at its default: null strings and zero ints.
        /// </summary>
        public MenuContentItem()
        {

        }


        public MenuContentItem(string _title, string _subtitle, int _iconImage)
        {
            Title = _title;
            SubTitle = _subtitle;
            IconImage = _iconImage;
        }

        public int GetMenuItemsType()
        {
            return (int)EnumTipoMenu.Content;
        }
    }
}
