/*
 * Enumerations for report fields: data type, how a value is captured, and which implicit context
 * value fills it.
 */
using System;

namespace ResourceAPI.Entidades.Reporteador
{
    public enum eTipoCampo { Texto, Entero, EnteroGrande, EnteroChico, Decimal, Fecha }
    /// <summary>
    /// Fijo is pinned to 3, so Consulta is 1 and the value 2 has no name.
    /// </summary>
    public enum eTipoCaptura { Libre, Consulta, Fijo = 3 }
    public enum eValorImplicito
    {
        Ninguno = 0, Ciclo = 1, Plantel = 2, Seccion = 3, Grupo = 4, Matricula = 5, Persona = 6
    }

}
