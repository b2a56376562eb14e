/*
 * Holds shared enumerations and one platform hook interface in the BrataLio.Core namespace. None
 * of these enums sets explicit values, so each member's underlying int is its position in the
 * list, starting at zero. Reordering or inserting members therefore changes the numbers of every
 * later member.
 */
using System;
using System.Net.NetworkInformation;

namespace BrataLio.Core
{
    /// <summary>
    /// Declares a single check, CheckIfSimulator, that returns a Boolean.
    /// </summary>
    public interface PlatformSpecificInterface
    {
        Boolean CheckIfSimulator();
    }
    public enum EstadoAlumnoARecoger
    {
        Noiniciado,
        Iniciado,
        EnPerimetro,
        Entregado,
        Cancelado
    }

    public enum EstadoServidorAlumno
    {
        EnPantalla,
        Entregado,
        Cancelado
    }

    public enum FormatoArchivo
    {
        jpg,
        pdf
    }

    /// <summary>
    /// By declaration order, NoHayCuentas is 0, IngresoCorrecto is 5 and ErrorPrueba is 6.
    /// </summary>
    public enum ResLogin
    {
        NoHayCuentas,
        CuentaInexistente,
        DatosIncompletos,
        DatosIncorrectos,
        ErrorInesperado,
        IngresoCorrecto,
        ErrorPrueba
    }

    /// <summary>
    /// SinStatus is 0, while Pagado and Pagada are distinct members with values 1 and 6.
    /// </summary>
    public enum StatusPago
    {
        SinStatus,
        Pagado,
        PorPagar,
        Cancelado,
        Caducado,
        Emitida,
        Pagada,
        Procesada
    }

    public enum TipoComprobante
    {
        Recibo,
        Factura,
        NotaCredito,
        Condonacion,
        Fichas
    }

    public enum TipoConversacion
    {
        Inicio,
        Tema,
        Grupo,
        /// <summary>
        /// The accented character in this member name is allowed in C# identifiers.
        /// </summary>
        Conversación
    }

    public enum TipoCuenta
    {
        Cuenta,
        Asociados
    }
    public enum TipoDispositivo
    {
        Telefono,
        Tableta
    }

    /// <summary>
    /// Has thirteen members, running from Bienvenido at 0 to Asistencia at 12.
    /// </summary>
    public enum TipoModulo
    {
        Bienvenido,
        Cuentas,
        Configuracion,
        Recoger,
        Entregar,
        EntregarDetalle,
        Cuestionario,
        Recibir,
        RegistrarExternos,
        SalidaGrupo,
        HistorialEntrada,
        MisDatos,
        Asistencia
    }

    public enum TipoPeriodoCobranza
    {
        EstadoCuenta,
        Fichas,
        Comprobantes
    }
}
