using ResourceAPI.Entidades;
using ResourceAPI.Entidades.Notificaciones;
using ResourceAPI.Entidades.RedSocial;

namespace ResourceAPI.Entidades.Cuaderno
{
    //Apariencia
    public enum TipoApariencia { NoAplica=-1, MenuDesplegable, CasillasVerificacion, BotonesOpciones };
    //Tipo de captura
    public enum TipoCapturacuaderno { Rejilla, Carrusel };
    //Tipo de tipo de proceso
    public enum TipoTipoProceso { Regular = 1, Resumen }
}
