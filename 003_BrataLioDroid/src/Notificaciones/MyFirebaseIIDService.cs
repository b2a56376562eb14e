using Android.App;
using Android.OS;
using Firebase.Iid;
using Firebase.Messaging;
using BrataLio.Service;

namespace BrataLio.Droid.Notificaciones
{
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseIIDService : FirebaseInstanceIdService
    {
        const string TAG = "MyFirebaseIIDService";
        // Runs whenever Firebase issues a new token; the token is stored and the topic
        // subscription renewed each time.
        public override void OnTokenRefresh()
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            Android.Util.Log.Debug(TAG, "Refreshed token: " + refreshedToken);
            SendRegistrationToAppServer(refreshedToken);
            Subscribe(refreshedToken);

            // Create the notification channel, but only on API 26+ because
            // the NotificationChannel class is new and not in the support library
            CreateNotificationChannel();
        }
        void CreateNotificationChannel()
        {
            //Debido a que las notificaciones push no se puestran en Andorid 26 Oreo, Google implemento un canal distinto 
            // en vez de utilizar el channel predeterminado , nosotros Creamos 1 y utilizaos el mismo , puede ser personalizado
            // segun nuesto caso.

            //  Para Android Oreo +
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }


            var notificationManager = (NotificationManager)GetSystemService(NotificationService);


            Utils.CrearCanalNotificacion(notificationManager);
        }


        void SendRegistrationToAppServer(string token)
        {

            // The token is only kept in Configuracion here; nothing is sent from this method.
            Configuracion.Token = token;
        }


        void Subscribe(string token)
        {
            // The token is not used; the subscription is to the fixed topic "news".
            FirebaseMessaging.Instance.SubscribeToTopic("news");
        }
    }
}
