/*
 * Checks whether the GPS location provider is on and, when it is off, either reports failure or
 * opens the system location settings, depending on the caller's mode.
 */
using Android.Content;
using Android.Locations;
using Xamarin.Forms;
using BrataLio.Core.Interfaces;

namespace BrataLio.Droid
{
    class IniciarGPS : IActivarGPS
    {
        public bool IniGPS(int Modo)
        {
            var locationManager = (LocationManager)Forms.Context.GetSystemService(Context.LocationService);
            // With GPS off, the Principal mode gets false, while any other mode opens the settings
            // screen and gets true before GPS has actually been turned on.
            if (!locationManager.IsProviderEnabled(LocationManager.GpsProvider))
            {
                //GPS no activado
                if (Modo == BrataLio.Core.Menus.Principal)
                {
                    return false;
                }
                else
                {
                    var myIntent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                    Forms.Context.StartActivity(myIntent);
                    return true;
                }
            }
            return true;
        }
    }
}
