/*
 * Plain data types for attendance capture, with no logic of their own. RegistroDeAsistencia is the
 * header: date-time, plantel, ciclo, seccion, grupo and clase keys, a professor id, a student
 * count, and two lists, SubGrupos and Asistencia, the second holding one DetalleDeAsistencia per
 * person. SubGrupo and DetalleDeAsistencia share the IdCategoria and IdSubGrupo pair, which is how
 * a detail is matched to a subgroup.
 */
using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades
{
    public class RegistroDeAsistencia
    {
        /// <summary>
        /// Nullable, so a record can be built and sent with no id yet.
        /// </summary>
        public Int64?   Id                          { get; set; }
        public DateTime FechaHora                   { get; set; }
        public String   Plantel                     { get; set; }
        public String   Ciclo                       { get; set; }
        public String   Seccion                     { get; set; }
        public String   Grupo                       { get; set; }
        public String   Clase                       { get; set; }
        public Int64?   Profesor                    { get; set; }
        public int      NumAlumnos                  { get; set; }
        public List<SubGrupo> SubGrupos             { get; set; }
        public List<DetalleDeAsistencia> Asistencia { get; set; }
        public Int32?   Sesion                      { get; set; }
        /// <summary>
        /// Untyped array whose shape this type does not fix, so readers must cast each element.
        /// </summary>
        public Object[] DatosExtras                 { get; set; }
    }

    public class SubGrupo
    {
        public Int64? IdAsistencia                  { get; set; }
        public Int32  IdCategoria                   { get; set; }
        public Int32  IdSubGrupo                    { get; set; }  
    }

    public class DetalleDeAsistencia
    {
        public Int64? Id                            { get; set; }
        public Int32? IdCategoria                   { get; set; }
        /// <summary>
        /// Both ids are nullable here, unlike in SubGrupo, so a detail may belong to no subgroup.
        /// </summary>
        public Int32? IdSubGrupo                    { get; set; }
        public Int64  Persona                       { get; set; }
        public String Matricula                     { get; set; }
        public Int32? Asistencia                    { get; set; }
        public Int32? Butaca                        { get; set; }
        public String ApPaterno                     { get; set; }
        public String ApMaterno                     { get; set; }
        public String Nombre                        { get; set; }
    }


    /// <summary>
    /// Describes a subgroup with its school keys, but under different names (Id_SubGrupo,
    /// CicloEscolar) than SubGrupo and RegistroDeAsistencia use, so mapping between them is done by
    /// hand.
    /// </summary>
    public class GrupoDeAsistencia
    {
        public int      Id_SubGrupo                 { get; set; }
        public int      Id_Categoria                { get; set; }
        public String   CicloEscolar                { get; set; }
        public String   Plantel                     { get; set; }
        public String   Seccion                     { get; set; }
        public String   Grupo                       { get; set; }
        public String   Descripcion                 { get; set; }
    }
}
