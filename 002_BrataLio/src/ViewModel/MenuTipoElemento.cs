/*
 * Declares fifteen enum members with implicit values, from Bienvenido at 0 to SinUso at 14.
 * Reordering them shifts every later value.
 */
using Xamarin.Forms;

namespace BrataLio.ViewModel
{
    public enum MenuTipoElemento
    {
        Bienvenido,
        Cuestionario,
        Recoger,
        Enrolamiento,
        Entregar,
        MisDatos,
        HistorialEntrada,
        Salida,
        Asistencia,
        Recibir,
        Cuentas,
        Configuracion,
        AcercaDe,
        CerrarSesion,
        SinUso
    }
}
