/*
 * Person record with phones, web accounts, role strings, associates and an address. Most
 * collections and all address parts are public fields, while identity data are properties, which
 * matters to reflection-based code that reads only one kind. Asociado links people by Int64 ids
 * while Persona.Id is a string, so matching them needs a conversion.
 */
using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades
{
    public class Persona
    {
        public List<Telefono>       Telefonos;
        public List<CuentaWeb>      CuentasWeb;
        public List<String>         Roles;
        public List<Asociado>       Asociados;
        public String               UsuarioWeb;
        public String               Observaciones;

        public String               Id { get; set; }
        public String               Nombre { get; set; }
        public String               ApellidoPaterno { get; set; }
        public String               ApellidoMaterno { get; set; }
        /// <summary>
        /// Not nullable, so an unset birth date reads as DateTime.MinValue.
        /// </summary>
        public DateTime             FechaNacimiento { get; set; }
        public Int32                Sexo { get; set; }
        public String               Foto { get; set; }
        public String               FotoMicro { get; set; }
        public String               CedulaIdentidad { get; set; }
        public String               LugarNacimiento { get; set; }
        public Domicilio            Domicilio { get; set; }
        public String               IdPersonal { get; set; }
    }

    public class Domicilio
    {
        public String               Calle;
        public String               NumeroInt;
        public String               NumeroExt;
        public String               CP;
        public String               Pais;
        public String               Estado;
        public String               Municipio;
        public String               Localidad;
        public String               Asentamiento;
    }

    public class Telefono
    {
        public String               Tipo;
        public String               Numero;
    }

    public class CuentaWeb
    {
        public String               Tipo;
        public String               Cuenta;
    }

    /// <summary>
    /// Persona and Parentesco always hold a value, while Pariente and TipoRelacion are nullable and
    /// may be absent.
    /// </summary>
    public class Asociado
    {
        public Int64    Persona { get; set; }
        public Int64?   Pariente { get; set; }
        public Int32    Parentesco { get; set; }
        public Boolean  DependienteEconomico { get; set; }
        public Boolean  EsTutor { get; set; }
        public Boolean  Publicar { get; set; }
        public Boolean  Finado { get; set; }
        public Boolean  AutorizadoRecogerlo { get; set; }
        public Int32?   TipoRelacion { get; set; }
    }

    /// <summary>
    /// Alumno is an int constant while Id is a string, so comparing a role with it needs a
    /// conversion.
    /// </summary>
    public class TipoUsuario
    {
        public const int            Alumno = 50;
        public string               Id { get; set; }
        public string               Descripcion { get; set; }
    }
}
