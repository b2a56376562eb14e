/*
 * Person identifiers held as strings and converted to and from comma-separated text. The string
 * constructor picks fields by how many comma parts it gets, and ObtenerCSV writes the same layouts
 * back. So ObtenerCSV(n) on an object read from an n-part string reproduces that string when no
 * value contains a comma. Two more methods join seven fields for display and leave out
 * CodigoDeValidacion.
 */
using System;

namespace ResourceAPI.Entidades
{
    public class DatosPersonaJSON
    {
        public string Portal                { get; set; }
        public string Id                    { get; set; }
        public string ApPaterno             { get; set; }
        public string ApMaterno             { get; set; }
        public string Nombre                { get; set; }
        public string Matricula             { get; set; }
        public string ClavePersonal         { get; set; }
        public string CodigoDeValidacion    { get; set; }

        public DatosPersonaJSON()
        {
        }

        /// <summary>
        /// Only part counts 8, 5, 4, 3 and 1 are read, and only the 8-part layout fills the names.
        /// Any other count leaves everything null except the three name fields, which start as
        /// empty strings. A null CSV throws on Split.
        /// </summary>
        public DatosPersonaJSON(String CSV)
        {
            ApPaterno = String.Empty;
            ApMaterno = String.Empty;
            Nombre = String.Empty;

            // No quoting is handled, so a comma inside a value shifts every later field and can
            // change which layout is chosen. Example: "P1,42,M01,K7,V9" splits into five parts,
            // giving Portal P1, Id 42, Matricula M01, ClavePersonal K7 and CodigoDeValidacion V9,
            // while the names stay empty.
            String[] CSVArray = CSV.Split(',');

            switch (CSVArray.Length)
            {
                case 8:
                    {
                        Portal              = CSVArray[0];
                        Id                  = CSVArray[1];
                        ApPaterno           = CSVArray[2];
                        ApMaterno           = CSVArray[3];
                        Nombre              = CSVArray[4];
                        Matricula           = CSVArray[5];
                        ClavePersonal       = CSVArray[6];
                        CodigoDeValidacion  = CSVArray[7];
                        break;
                    }
                case 5:
                    {
                        Portal              = CSVArray[0];
                        Id                  = CSVArray[1];
                        Matricula           = CSVArray[2];
                        ClavePersonal       = CSVArray[3];
                        CodigoDeValidacion  = CSVArray[4];
                        break;
                    }
                case 4:
                    {
                        Id                  = CSVArray[0];
                        Matricula           = CSVArray[1];
                        ClavePersonal       = CSVArray[2];
                        CodigoDeValidacion  = CSVArray[3];
                        break;
                    }
                case 3:
                    {
                        Id                  = CSVArray[0];
                        Matricula           = CSVArray[1];
                        ClavePersonal       = CSVArray[2];
                        break;
                    }
                case 1:
                {
                    Id      = CSVArray[0];
                    break;
                }
            }
        }

        /// <summary>
        /// Null fields print as empty. A person read from "42,M01,K7" therefore gives
        /// ",42,,,,M01,K7".
        /// </summary>
        public String ObtenerCadenaConsolidada()
        {
            return String.Format("{0},{1},{2},{3},{4},{5},{6}", Portal, Id, ApPaterno, ApMaterno, Nombre, Matricula, ClavePersonal);
        }

        public String ObtenerCadenaConsolidadaConTitulos()
        {
            return String.Format("Portal:{0},Id:{1},ApPaterno:{2},ApMaterno:{3},Nombre:{4},Matricula{5},ClavePersonal:{6},", Portal, Id, ApPaterno, ApMaterno, Nombre, Matricula, ClavePersonal);
        }

        /// <summary>
        /// Returns null for any count other than 8, 5, 4, 3 or 1; null fields print as empty text.
        /// </summary>
        public String ObtenerCSV(int NumeroDeDatos)
        {
            String Cadena = null;

            switch (NumeroDeDatos)
            {
                case 8:
                    {
                        Cadena = String.Format("{0},{1},{2},{3},{4},{5},{6},{7}", Portal, Id, ApPaterno,ApMaterno, Nombre, Matricula, ClavePersonal,CodigoDeValidacion);
                        break;
                    }
                case 5:
                    {
                        Cadena = String.Format("{0},{1},{2},{3},{4}", Portal, Id, Matricula, ClavePersonal, CodigoDeValidacion);
                        break;
                    }
                case 4:
                    {
                        Cadena = String.Format("{0},{1},{2},{3}", Id, Matricula, ClavePersonal, CodigoDeValidacion);
                        break;
                    }
                case 3:
                    {
                        Cadena = String.Format("{0},{1},{2}", Id, Matricula, ClavePersonal);
                        break;
                    }
                case 1:
                {
                    Cadena = String.Format("{0}", Id);
                    break;
                }
            }

            return Cadena;
        }

    }
}
