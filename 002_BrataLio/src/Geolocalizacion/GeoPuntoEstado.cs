/*
 * Defines an internal enum with explicit values, from ERROR at 0 up to DENTRO at 3.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Geolocalizacion
{
    enum GeoPuntoEstado
    {
        ERROR = 0,
        FUERA = 1,
        BORDE = 2,
        DENTRO = 3
    }
}
