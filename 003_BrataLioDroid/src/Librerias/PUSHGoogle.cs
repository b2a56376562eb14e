/*
 * Checks whether Google Play services can be used on the device. It returns true only on success
 * and always fills sMsgText with a message describing the outcome.
 */
using Android.Content;
using Android.Gms.Common;

namespace BrataLio.Droid.Librerias
{
    public class PUSHGoogle
    {
        public static bool IsPlayServicesAvailable(Context Contexto, out string sMsgText)
        {
            //Determinamos si los servicios de Google son validos para mandar PUSH NOTIFICATIONS
            int iResultado = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Contexto);
            if (iResultado != ConnectionResult.Success)
            {
                // For errors the user can resolve, the library's own error text is returned; for
                // all other errors a fixed Spanish message is used.
                if (GoogleApiAvailability.Instance.IsUserResolvableError(iResultado))
                {
                    sMsgText = GoogleApiAvailability.Instance.GetErrorString(iResultado);
                }
                else
                {
                    sMsgText = "Los servicios de Google Play no está disponibles.";
                }
                return false;
            }
            else
            {
                sMsgText = "Los servicios de Google Play están disponibles.";
                return true;
            }
        }
    }
}
