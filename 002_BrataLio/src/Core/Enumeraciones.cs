// Archivo nuevo (faltaban): enumeraciones y constantes de Core que usan la app y sus páginas.
using ResourceAPI.Entidades;

namespace BrataLio.Core
{
    public static class Enumeraciones
    {
        /// <summary>Estado de entrega que se manda al servidor (valores de ProcesoEntregaStatus).</summary>
        public enum EstadoEntrega
        {
            Cancelado = ProcesoEntregaStatus.Cancelado
        }
    }

    /// <summary>
    /// Estado con que el guardia manda un alumno desde el QR del tutor: EnEspera = el tutor ya está
    /// en el área de entrega; NoEntrega = se cancela (valores de ProcesoEntregaStatus).
    /// </summary>
    public enum CodigosEntrega
    {
        EnEspera = ProcesoEntregaStatus.EnPerimetro,
        NoEntrega = ProcesoEntregaStatus.Cancelado
    }

    /// <summary>Tipo de fila del menú (MenuHeaderItem / MenuItem).</summary>
    public enum EnumTipoMenu
    {
        Header,
        Content
    }

    /// <summary>Modo que se pasa a IActivarGPS.IniGPS: 0 solo revisa el GPS, 1 abre sus ajustes.</summary>
    public static class Menus
    {
        public const int Principal = 0;
        public const int GoogleMaps = 1;
    }
}
