// Resto de la clase R de aapt que el código usa (Layout, Drawable, Id), escrito a mano de acuerdo
// con 003_BrataLioDroid/Resources, con la numeración que aapt asignaría (tipo 0x7f02 drawable,
// 0x7f03 layout, 0x7f05 id; entradas en orden alfabético): esta compilación no corre aapt.
namespace BrataLio.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int auto2 = 0x7f020000;
            public const int icon = 0x7f020001;
            public const int mapicon = 0x7f020002;
            public const int notification = 0x7f020003;
            public const int persona = 0x7f020004;
        }

        public partial class Layout
        {
            public const int Tabbar = 0x7f030000;
            public const int Toolbar = 0x7f030001;
            public const int XamarinMapInfoWindow = 0x7f030002;
        }

        public partial class Id
        {
            public const int BaseClientImage = 0x7f050000;
            public const int InfoWindowMessage = 0x7f050001;
            public const int InfoWindowTitle = 0x7f050002;
        }
    }
}
