/*
 * Builds the list used to choose an authorised person. For each entry in datos.Autorizados it
 * looks up a stored photo named from the current account and the person's ID, falling back to
 * "usuario.png". It formats the name as paternal surname, maternal surname, then given name.
 */
using System;
using System.Collections.ObjectModel;
using ResourceAPI.Entidades;
using BrataLio.Core;

namespace BrataLio.ViewModel
{
    public class ViewModelEntregarNombre
    {
        public ViewModelEntregarNombre(DatosCuentaVPT datos)
        {
            ListaTutores = new ObservableCollection<EntregarNombreModel>();

            // Needs datos and its Autorizados list to be non-null. A null name part throws at
            // ToLower.
            for (int i = 0; i < datos.Autorizados.Count; i++)
            {
                string foto = "usuario.png";

                string ruta = Utils.ObtenRutaArchivoSync("FotoEntregar.jpg", VariablesGlobales.State.DatosGen.CuentaActual + "-" + datos.Autorizados[i].Id);

                if (ruta != null)
                {
                    foto = ruta;
                }

                // Names are lowercased before Utils.Core_UppercaseWords. Posicion is the entry's
                // index in Autorizados as text, for example "0" for the first.
                ListaTutores.Add(new EntregarNombreModel
                {
                    Foto = foto,
                    Nombre = Utils.Core_UppercaseWords(datos.Autorizados[i].ApPaterno.ToLower() + " " + datos.Autorizados[i].ApMaterno.ToLower() + " " + datos.Autorizados[i].Nombre.ToLower()),
                    Posicion = i.ToString()
                });
            }
        }

        public ObservableCollection<EntregarNombreModel> ListaTutores { get; set; }
    }
}
