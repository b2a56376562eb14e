/*
 * Fetches the account data listing the students a tutor may pick up. It builds the request
 * parameters from the school in the global token and the person ID, calls the server, and blocks
 * on both asynchronous steps with .Result.
 */
using Xamarin.Forms;
using BrataLio.Core;
using ResourceAPI.Entidades;

namespace BrataLio.ViewModel
{
    public static class RecogerData
    {
        public static DatosCuentaVPT ObtenerAlumnosDeTutor(string IdPersona)
        {
            var dctParametros = DatosCuentaHelper.ObtenParametrosDatosListaAlumnos(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, IdPersona).Result;
            var respServidor = ServidorRecursos.ObtenDatosAlumnosARecoger(VariablesGlobales.State.DatosGen.TokenServer, dctParametros).Result;

            // A server error returns null with no detail, so callers must check for null before
            // use.
            if(respServidor.SinError)
            {
                return respServidor.Data;
            } else
            {
                return null;
            }
        }
    }
}
