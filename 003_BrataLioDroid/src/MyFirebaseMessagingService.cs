/*
 * Turns Firebase push messages into local notifications that open MainActivity. HandleIntent
 * decodes a base64 JSON payload carried by the incoming intent. ObtenerPendingIntent packs the
 * payload's parameters into a launch intent, and CrearNotificacion posts the notification in one
 * of three styles chosen by the Android version, then briefly wakes a dark screen. OnNewToken
 * stores each new registration token in the shared static configuration and prepares the
 * notification channel.
 */
using System;
using System.Collections.Generic;
using AndroidX.Core.App;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Firebase.Iid;
using Firebase.Messaging;
using Newtonsoft.Json;
using ResourceAPI.Entidades.Notificaciones;
using BrataLio;

namespace BrataLio.Droid
{
    /// <summary>
    /// Exported is false, so other apps cannot start the service directly; the intent filters route
    /// Firebase message and token events here.
    /// </summary>
    [Service(Exported = false, Name = "com.velvaren.bratalio.MyFirebaseMessagingService"), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" }), IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {

        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);
            // The token goes into a static setting read elsewhere in the app, replacing any
            // earlier value.
            BrataLio.Service.Configuracion.Token = token;
            CreateNotificationChannel();
            global::Android.Util.Log.Debug("Token", BrataLio.Service.Configuracion.Token);
        }

        void CreateNotificationChannel()
        {

            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }

            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            Utils.CrearCanalNotificacion(notificationManager);
        }

        public override void HandleIntent(Intent intent)
        {
            // The base call runs Firebase's normal dispatch first; the custom payload is then read
            // from the same intent.
            base.HandleIntent(intent);
            try
            {
                // The extra holds UTF-8 JSON encoded as base64. A null extra makes
                // FromBase64String throw, and the catch below absorbs that, as it does malformed
                // base64, invalid JSON or a missing parameter key, so nothing is posted.
                string datos = intent.GetStringExtra("MobilPushData");
                var bytes = Convert.FromBase64String(datos);
                var json = Encoding.UTF8.GetString(bytes);
                var mensaje = JsonConvert.DeserializeObject<MobilPushData>(json);
                if (mensaje != null)
                {
                    // The numeric module type is cast straight to the enum; any value other than
                    // Cuestionario takes the temperature branch.
                    var pendingIntent = ObtenerPendingIntent(mensaje.Parametros, (Core.TipoModulo)mensaje.TipoModulo);
                    CrearNotificacion(mensaje.Titulo, mensaje.Mensaje, pendingIntent);
                }
            }
            catch (Exception)
            {

            }
           
        }

        private PendingIntent ObtenerPendingIntent(Dictionary<string, object> parametros, Core.TipoModulo tipoModulo)
        {
            // NewTask is needed because a service, not an activity, starts MainActivity; SingleTop
            // lets a MainActivity already on top receive the extras instead of stacking a second
            // copy.
            var intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.SingleTop | ActivityFlags.NewTask);
            PendingIntent pendingIntent;
            // The questionnaire only needs the person and name. Every other module
            // is treated as a temperature record and requires a "Temperatura" key.
            if (tipoModulo == Core.TipoModulo.Cuestionario)
            {
                Bundle valuesForActivity = new Bundle();
                // Convert.ToString turns a JSON number or string alike into text; a missing
                // "Persona" or "Nombre" key throws KeyNotFoundException.
                valuesForActivity.PutString("IdPersona", Convert.ToString(parametros["Persona"]));
                valuesForActivity.PutString("Nombre", Convert.ToString(parametros["Nombre"]));

                // MainActivity receives the module type as a string, "6" here and "10" in the
                // other branch.
                valuesForActivity.PutString("TipoModulo", "6");

                intent.PutExtras(valuesForActivity);
            }
            else
            {
                Bundle valuesForActivity = new Bundle();

                valuesForActivity.PutString("IdPersona", Convert.ToString(parametros["Persona"]));
                valuesForActivity.PutString("Nombre", Convert.ToString(parametros["Nombre"]));
                valuesForActivity.PutString("Temperatura", Convert.ToString(parametros["Temperatura"]));
                valuesForActivity.PutString("TipoModulo", "10");
                intent.PutExtras(valuesForActivity);
            }
            // Each notification draws its own request code so its PendingIntent keeps its own
            // extras. OneShot lets a tap open the activity only once.
            pendingIntent = PendingIntent.GetActivity(this, new Random().Next() /* Request code */, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);
            return pendingIntent;
        }

        // Posts one notification using the payload's title and message.
        private void CrearNotificacion(string Titulo, string Mensaje, PendingIntent pendingIntent)
        {
            var notificationManager = (NotificationManager)GetSystemService(NotificationService);

            var buildVersion = Android.OS.Build.VERSION.SdkInt;
            var NotificationColor = Color.Rgb(55, 135, 194);
            // API 23 and lower use the plain builder, API 24 and 25 use MessagingStyle, and API 26
            // and up use a channel. For example, API 25 fails the first test (25 < 24 is false)
            // and passes the second (25 < 26 and 25 > 23).
            if (buildVersion < Android.OS.BuildVersionCodes.N)
            {
#pragma warning disable CS0618 // El tipo o el miembro están obsoletos
                Notification.Builder notificationBuilder = new Notification.Builder(this)
                .SetSmallIcon(Resource.Drawable.icon)
                .SetContentTitle(Titulo)
                .SetContentText(Mensaje)
                .SetPriority((int)NotificationPriority.High)
                .SetContentIntent(pendingIntent)
                .SetAutoCancel(true)
                .SetColor((int)NotificationColor)
                .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification));
#pragma warning restore CS0618 // El tipo o el miembro están obsoletos
                // A random id in 0 to 999999 makes each notification a new entry instead of
                // replacing the previous one.
                var id = new Random().Next(0, 1000000);
                notificationManager.Notify(id, notificationBuilder.Build());
            }
            else if (buildVersion < Android.OS.BuildVersionCodes.O && buildVersion > Android.OS.BuildVersionCodes.M) /*Se hace un else if porque si buildVersion > O es mayor a 26 es decir igual a Android.OS.BuildVersionCodes.O entonces podemos usar canal notificación*/
            {
#pragma warning disable CS0618 // El tipo o el miembro están obsoletos
                // This builder sets no content title or text, so the title travels as the
                // conversation title and the message as one entry with timestamp 0 and an empty
                // sender.
                var msj = new Notification.MessagingStyle("");
                msj.SetConversationTitle(Titulo);
                msj.AddMessage(Mensaje, 0, "");
                var channel = new Notification.Builder(this)
                                .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                                .SetSmallIcon(Resource.Drawable.icon)
                                .SetColor((int)NotificationColor)
                                .SetPriority((int)NotificationPriority.High)
                                .SetContentIntent(pendingIntent)
                                .SetAutoCancel(true)
                                .SetStyle(msj);
#pragma warning restore CS0618 // El tipo o el miembro están obsoletos

                var id = new Random().Next(0, 1000000);
                notificationManager.Notify(id, channel.Build());
            }
            else if (buildVersion >= Android.OS.BuildVersionCodes.O)
            {

                // The channel is ensured right before use so posting works even if OnNewToken
                // never ran.
                Utils.CrearCanalNotificacion(notificationManager);

                // BigTextStyle lets the expanded notification show the whole message rather than
                // one truncated line.
                var bigText = new NotificationCompat.BigTextStyle();
                bigText.BigText(Mensaje);

                // Android does not show a notification whose channel id names no existing channel,
                // so this string must be the one the helper creates.
                var builder = new NotificationCompat.Builder(this, "com.velvaren.biosafeescolar.Broadcast")
                       .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                       .SetSmallIcon(Resource.Drawable.icon)
                       .SetColor((int)NotificationColor)
                       .SetContentTitle(Titulo)
                       .SetContentText(Mensaje)
                       .SetContentIntent(pendingIntent)
                       .SetAutoCancel(true)
                       .SetStyle(bigText)
                       .SetChannelId("com.velvaren.biosafeescolar.Broadcast")
                 .SetPriority((int)NotificationPriority.High);
                var id = new Random().Next(0, 1000000);
                notificationManager.Notify(id, builder.Build());
            }

            var powerManager = (PowerManager)GetSystemService(PowerService);
            bool isScreenOn = false;
            // IsInteractive exists from API 20; older devices fall back to IsScreenOn.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.KitkatWatch)
            {
                isScreenOn = powerManager.IsInteractive;
            }
            else
            {
#pragma warning disable CS0618 // El tipo o el miembro están obsoletos
                isScreenOn = powerManager.IsScreenOn;
#pragma warning restore CS0618 // El tipo o el miembro están obsoletos
            }

            if (isScreenOn == false)
            {
#pragma warning disable CS0618 // El tipo o el miembro están obsoletos
                // AcquireCausesWakeup turns the screen on, dimmed, instead of only keeping it from
                // sleeping.
                PowerManager.WakeLock wl = powerManager.NewWakeLock(WakeLockFlags.ScreenDim | WakeLockFlags.AcquireCausesWakeup, "myApp:notificationLock");
#pragma warning restore CS0618 // El tipo o el miembro están obsoletos
                // The timed Acquire releases the lock itself after 3000 ms, so no Release call
                // follows.
                wl.Acquire(3000);
            }
        }
    }

    /// <summary>
    /// String properties named like the keys the temperature branch reads from the parameters.
    /// </summary>
    public class ElHistorial
    {
        public string Nombre { get; set; }
        public string Persona { get; set; }
        public string Temperatura { get; set; }
    }

    /// <summary>
    /// The same shape without Temperatura, matching the keys the questionnaire branch reads.
    /// </summary>
    public class ElCuestionario { 
        public string Nombre { get; set; }
        public string Persona { get; set; }
    }
}
