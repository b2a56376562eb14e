/*
 * Catalog types for filter lists: DatosBaseFiltros bundles lists of planteles, ciclos, secciones,
 * grupos and clases. Each catalog type has a parameterless constructor, which serializers such as
 * Newtonsoft can use. Each also has a positional constructor that only copies its arguments into
 * properties. Grupo refers to its ciclo, plantel and seccion by string, not by object, and Clase
 * is the type declared with the account data.
 */
using System;
using System.Collections.Generic;
using ResourceAPI.Entidades;

namespace ResourceAPI.Entidades
{
    public class DatosBaseFiltros
    {
        public List<Plantel> Planteles { get; set; }
        public List<Ciclo> Ciclos { get; set; }
        public List<Seccion> Secciones { get; set; }
        public List<Grupo> Grupos { get; set; }
        public List<Clase> Clases { get; set; }
    }

    public class Plantel
    {
        public Plantel() { }

        /// <summary>
        /// Argument order is clave, nombre, nombre corto, etiqueta; swapping two strings still
        /// compiles but stores them in the wrong properties.
        /// </summary>
        public Plantel(String laClave, String elNombre, String elNombreCorto,String laEtiqueta)
        {
            this.Clave = laClave;
            this.Nombre = elNombre;
            this.NombreCorto  = elNombreCorto;
            this.Etiqueta=laEtiqueta;
        }

        public String Clave { get; set; }
        public String Nombre { get; set; }
        public String NombreCorto { get; set; }
        public String Etiqueta { get; set; }
    }

    public class Ciclo
    {
        public Ciclo() { }

        public Ciclo(String laClave, String laDescripcion, String laDescripcionBreve, String laEtiqueta)
        {
            this.Clave = laClave;
            this.Descripcion = laDescripcion;
            this.DescripcionBreve = laDescripcionBreve;
            this.Etiqueta = laEtiqueta;
        }

        public String Clave { get; set; }
        public String Descripcion { get; set; }
        public String DescripcionBreve { get; set; }
        public String Etiqueta { get; set; }
    }

    public class Seccion
    {
        public Seccion() { }
        /// <summary>
        /// Takes clave, descripcion and the academic department key, in that order.
        /// </summary>
        public Seccion(String laClave, String laDescripcion,String elDepAcademico)
        {
            this.Clave = laClave;
            this.Descripcion = laDescripcion;
            this.DepAcademico = elDepAcademico;
        }
        public String Clave { get; set; }
        public String Descripcion { get; set; }
        public String DepAcademico { get; set; }
    }

    public class Grupo
    {
        public Grupo() { }

        /// <summary>
        /// Parameters start with ciclo and plantel before clave, unlike the property order, so
        /// positional calls must follow this list. Grado is the only non-string and stays 0 when
        /// the parameterless constructor is used.
        /// </summary>
        public Grupo(String elCiclo, String elPlantel, String laClave, String laSeccion, Int32 elGrado, String elIdentificador, String laDescripcion, String laDescripcionBreve, String laEtiqueta)
        {
            this.Clave = laClave;
            this.Ciclo = elCiclo;
            this.Plantel = elPlantel;
            this.Seccion = laSeccion;
            this.Grado = elGrado;
            this.Identificador = elIdentificador;
            this.Descripcion = laDescripcion;
            this.DescripcionBreve = laDescripcionBreve;
            this.Etiqueta = laEtiqueta;
        }

        public String Ciclo { get; set; }
        public String Plantel { get; set; }
        public String Clave { get; set; }
        public String Seccion { get; set; }
        public Int32 Grado { get; set; }
        public String Identificador { get; set; }
        public String Descripcion { get; set; }
        public String DescripcionBreve { get; set; } 
        public String Etiqueta { get; set; }

    }
}
