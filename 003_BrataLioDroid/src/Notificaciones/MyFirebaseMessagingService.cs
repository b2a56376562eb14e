/*
 * Receives Firebase data messages and turns each one into a local notification. OnMessageReceived
 * reads values by position from the message data and deserializes the second value as
 * UsuarioTemperatura JSON. It uses that object's Persona and Nombre to build a pending intent that
 * reopens MainActivity with them as extras. CrearNotificacion then posts a notification shaped for
 * the device's API level under a random id, and briefly wakes the screen if it is off. The
 * broadcast receiver declared here only logs when it receives its action.
 */
using System;
using Android.App;
using Firebase.Messaging;
using System.Linq;
using Android.Content;
using Android.OS;
using Newtonsoft.Json;
using Android.Media;
using Android.Graphics;
using AndroidX.Core.App;
using TaskStackBuilder = Android.App.TaskStackBuilder;

namespace BrataLio.Droid.Notificaciones
{
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    [IntentFilter(new[] { "com.google.android.c2dm.intent.RECEIVE" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        public override void OnMessageReceived(RemoteMessage message)
        {
            // Values are taken by position in the dictionary's enumeration order, not by key, so
            // at least six entries are needed or ElementAt throws. The second value must hold
            // UsuarioTemperatura JSON.
            if (message.Data.Count > 0)
            {
                var dic = message.Data;
                var body = dic.Values.ElementAt(0);
                var datosRecibir = dic.Values.ElementAt(1);
                var titulo = dic.Values.ElementAt(2);
                var mensaje = dic.Values.ElementAt(3);
                var TipoMensaje = dic.Values.ElementAt(4);
                var DeUsuario = dic.Values.ElementAt(5);
                UsuarioTemperatura usuarioTemperatura = JsonConvert.DeserializeObject<UsuarioTemperatura>(datosRecibir);
                PendingIntent pendingIntent = ObtenerPendingIntent(usuarioTemperatura.Persona, usuarioTemperatura.Nombre);
                CrearNotificacion(titulo, mensaje, datosRecibir, pendingIntent);
            }

            if (message.GetNotification() != null)
            {
                var bo = message.GetNotification().Body;
            }
        }
        private PendingIntent ObtenerPendingIntent(string idpersona, string nombre)
        {
            // SingleTop reuses a MainActivity already at the top of its task instead of stacking
            // another. NewTask is needed because the intent is started from a service rather than
            // an activity.
            Intent intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.SingleTop);
            intent.AddFlags(ActivityFlags.NewTask);
            // IdPersona and Nombre travel as extras to MainActivity when the notification is
            // tapped.
            Bundle bundle = new Bundle();
            bundle.PutString("IdPersona", idpersona);
            bundle.PutString("Nombre", nombre);
            intent.PutExtras(bundle);
          
            // A random request code keeps each notification's pending intent and extras separate;
            // OneShot lets it fire only once.
            return PendingIntent.GetActivity(this, new System.Random().Next(), intent, PendingIntentFlags.OneShot);
        }

        private void CrearNotificacion(string Titulo, string Mensaje, string Temperatura, PendingIntent pendingIntent)
        {
            var notificationManager = (NotificationManager)GetSystemService(NotificationService);

            BuildVersionCodes vers = Build.VERSION.SdkInt;



            // crear el color de la notificacion
            var color = Android.Graphics.Color.Rgb(55, 135, 194);


            // Revisar y ajustar que tipo de notificación se necesita de acuerdo a la version de android api

            if (vers < BuildVersionCodes.N)
            {
                //API level 23 or lower:
                Android.App.Notification.Builder notificationBuilder = new Android.App.Notification.Builder(this);

                notificationBuilder.SetSmallIcon(Resource.Drawable.notification);
                notificationBuilder.SetContentTitle(Titulo);
                notificationBuilder.SetContentText(Mensaje);
                notificationBuilder.SetPriority((int)NotificationPriority.High);
                notificationBuilder.SetContentIntent(pendingIntent);
                // Auto-cancel removes the notification from the shade once it is tapped.
                notificationBuilder.SetAutoCancel(true);
                notificationBuilder.SetColor((int)color);
                notificationBuilder.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification));

                // A random id from 0 to 999999 keeps each notification from replacing the previous
                // one, unless two draws collide.
                int my_identification_id = new System.Random().Next(0, 1000000);
                notificationManager.Notify(my_identification_id, notificationBuilder.Build());

            }
            else if (vers < BuildVersionCodes.O && vers > BuildVersionCodes.M)
            {
                // On API 24 and 25 the title goes into the conversation title and the message is
                // added with timestamp 0 and an empty sender, so no content title is set on this
                // builder.
                var style = new Android.App.Notification.MessagingStyle("");
                style.SetConversationTitle(Titulo);
                style.AddMessage(Mensaje, 0, "");

                Android.App.Notification.Builder notificationBuilder = new Android.App.Notification.Builder(this);

                notificationBuilder.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification));
                notificationBuilder.SetSmallIcon(Resource.Drawable.notification);
                notificationBuilder.SetColor((int)color);
                notificationBuilder.SetPriority((int)NotificationPriority.High);
                notificationBuilder.SetContentIntent(pendingIntent);
                notificationBuilder.SetAutoCancel(true);
                notificationBuilder.SetStyle(style);


                int my_identification_id = new System.Random().Next(0, 1000000);
                notificationManager.Notify(my_identification_id, notificationBuilder.Build());
            }
            else if (vers >= BuildVersionCodes.O)
            {

                // On API 26 and above, a notification is only shown if its channel id names a
                // registered channel, so the channel is set up through Utils before posting.
                Utils.CrearCanalNotificacion(notificationManager);

                AndroidX.Core.App.NotificationCompat.BigTextStyle bigTextStyle = new AndroidX.Core.App.NotificationCompat.BigTextStyle();
                bigTextStyle.BigText(Mensaje);

                // The same string is used as the builder's channel and in SetChannelId, and the
                // receiver below listens for it as its action. BigTextStyle lets long messages
                // expand.
                AndroidX.Core.App.NotificationCompat.Builder notificationBuilder = new AndroidX.Core.App.NotificationCompat.Builder(this, "com.velvaren.biosafeescolar.Broadcast")

                     .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                     .SetSmallIcon(Resource.Drawable.notification)
                     .SetColor((int)color)
                     .SetContentTitle(Titulo)
                     .SetContentText(Mensaje)
                     .SetContentIntent(pendingIntent)
                     .SetAutoCancel(true)
                     .SetStyle(bigTextStyle)
                     .SetChannelId("com.velvaren.biosafeescolar.Broadcast")
                     .SetPriority((int)NotificationPriority.High)


                     ;


                // As in the other branches, a fresh random id keeps earlier notifications visible.
                int my_identification_id = new System.Random().Next(0, 1000000);
                notificationManager.Notify(my_identification_id, notificationBuilder.Build());




            }

            //Encender pantalla cuando se recibe una notificacion push

            var pm = (PowerManager)GetSystemService(PowerService);
            var isScreenOn = false;

            // IsInteractive exists from API 20 (KitkatWatch), and older versions fall back to
            // IsScreenOn.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.KitkatWatch)
            {
                isScreenOn = pm.IsInteractive;
            }
            else
            {
                isScreenOn = pm.IsScreenOn;
            }

            if (!isScreenOn)
            {
                // AcquireCausesWakeup turns the screen on, dimmed, when the lock is taken. The
                // 3000 ms timeout releases the lock automatically.
                var wl = pm.NewWakeLock(WakeLockFlags.ScreenDim | WakeLockFlags.AcquireCausesWakeup, "myApp:notificationLock");
                wl.Acquire(3000);
            }
        }

    }

    /// <summary>
    /// Listens for the action string that is also used as the notification channel id. OnReceive
    /// only writes a debug log entry.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = false)]
    [IntentFilter(new[] { "com.velvaren.biosafeescolar.Broadcast" })]
    public class miBroadcastReceiver : BroadcastReceiver
    {
        //Debido a que este tipo de notificaciones se estan usando cuando se mata la aplicación
        // no se pueden lanzar Eventos , o realizar acciones  y debido a que en Android 26 Oreo
        // Se detienen lo servicios en background , surgen las notificaciones con BroadCast 
        // mas info : https://github.com/xamarin/AzureNotificationsHander y en la parte overrride OnMessageReceived

        public override void OnReceive(Context context, Intent intent)
        {
            Android.Util.Log.Debug("OnReceive", "onReceive: works!");

        }


    }
    /// <summary>
    /// Shape of the JSON in the message's second data value. Persona and Nombre feed the pending
    /// intent extras, and Temperatura is not read here.
    /// </summary>
    public class UsuarioTemperatura
    {
        public string Nombre { get; set; }
        public string Persona { get; set; }
        public string Temperatura { get; set; }
    }
}
