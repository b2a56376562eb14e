/*
 * Data shapes for notebook evaluation: captures, per-capture data items with their choice
 * elements, grading notes, evaluation periods, and students with their results.
 */
using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades.Cuaderno
{
    public class CapturaCuaderno
    {
        public String Id;
        public String Titulo;
        /// <summary>
        /// Nullable so a capture can exist without a date; the same applies to session, type,
        /// category, topic and page below.
        /// </summary>
        public Nullable<DateTime> Fecha;
        public Nullable<Int32> Sesion;
        public String Actividad;
        public Nullable<Byte> Tipo;
        public double Puntos;
        public Nullable<DateTime> FechaInicio;
        public Nullable<DateTime> FechaVence;
        public Boolean Calificable;
        public Boolean PublicarResultados;
        public Nullable<Int32> Categoria;
        public Nullable<Int32> Tema;
        public Nullable<Int32> Pagina;
    }

    public class CapturaConfig
    {
        public String Dato { get; set; }
        public String ActRes { get; set; }
        public double Peso { get; set; }
    }

    public class DatosDeEvaluacion
    {
        public Boolean ModoCuadernoBO;
        public Nullable<Int32> Grupo;
        public String Cuaderno;
        public List<PeriodoEvaluacion> PeriodosEvaluacion;
        public List<NotaCuaderno> Notas;

        /// <summary>
        /// Both lists start empty here, so a freshly built instance can be appended to without null
        /// checks; Grupo and Cuaderno stay null.
        /// </summary>
        public DatosDeEvaluacion()
        {
            PeriodosEvaluacion = new List<PeriodoEvaluacion>();
            Notas = new List<NotaCuaderno>();
        }

    }

    public class NotaCuaderno
    {
        public String ID;
        public String Descripcion;
        /// <summary>
        /// Kept as a raw byte, while the suggested capture below uses the TipoCapturacuaderno enum,
        /// where Rejilla is 0 and Carrusel is 1.
        /// </summary>
        public byte TipoCaptura;
        public Boolean Ponderar;
        public TipoCapturacuaderno CapturaSugerida;
    }

    public class PeriodoEvaluacion
    {
        public String EvaluacionPeriodo;
        public String ID;
        public String Descripcion;
    }

    public class AlumnoEnCaptura
    {
        public String Matricula { get; set; }
        public String Nombre { get; set; }
        public List<DatoResultado> DatosResultados { get; set; }
        /// <summary>
        /// Lets a caller mark which students changed, so a save step can act on only those rows.
        /// </summary>
        public Boolean Modificado { get; set; }
    }

    public class DatoResultado
    {
        public String Dato;
        public String Resultado;
    }

    public class DatoCaptura
    {
        public String Id;
        /// <summary>
        /// TipoTipoProceso starts at Regular = 1, so an unset field reads as 0, which matches no
        /// named member.
        /// </summary>
        public TipoTipoProceso TipoProceso;
        public int TipoDato;
        public String Etiqueta;
        public String Descripcion;
        public String ValorPredeterminado;
        /// <summary>
        /// An unset value reads as 0, which is MenuDesplegable; NoAplica has to be assigned
        /// explicitly as -1.
        /// </summary>
        public TipoApariencia Apariencia;
        public Nullable<Int32> Minimo;
        public Nullable<Int32> Maximo;
        public Nullable<Int32> Decimales;
        public Nullable<Double> Peso;
        public String ActRes;
        /// <summary>
        /// Holds the selectable options for menu, checkbox or radio appearances; it is null unless
        /// assigned.
        /// </summary>
        public List<DatoElemento> Elementos;
    }

    public class DatoElemento
    {
        public String Id;
        public String Etiqueta;
        public String Texto;
        public String Valor;
    }

}
