// Stands in for Mono.Android's Android.App: the manifest attributes, Activity (with host drivers
// PerformCreate/PerformResume), Application, Service, BroadcastReceiver, AlertDialog (shown to the
// host through Telefono.Dialogos), notifications (posted to Telefono.Notificaciones).
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Stubs.Anfitrion;

namespace Android.App
{
    #region Atributos del manifiesto
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Resource { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }
    #endregion

    public class Activity : Context
    {
        /// <summary>
        /// Unlike Android, the first activity created records its assembly in
        /// Telefono.EnsambladoApp, where the layout inflater here looks for the app's Resource
        /// constants.
        /// </summary>
        public Activity() { Telefono.EnsambladoApp ??= GetType().Assembly; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }

        /// <summary>Anfitrión: Android crea la actividad (OnCreate en el hilo principal).</summary>
        public void PerformCreate(Bundle savedInstanceState) => Telefono.EnHiloPrincipal(() => OnCreate(savedInstanceState));
        /// <summary>Anfitrión: la actividad pasa al frente (OnResume en el hilo principal).</summary>
        public void PerformResume() => Telefono.EnHiloPrincipal(OnResume);

        /// <summary>En el hilo principal corre ya; desde otro hilo se encola, como en Android.</summary>
        public void RunOnUiThread(Action action) { if (Telefono.EsHiloPrincipal) action(); else Telefono.Publica(action); }

        public bool IsFinishing { get; private set; }
        /// <summary>
        /// Finish only sets IsFinishing and logs the activity to Telefono.Terminadas; unlike
        /// Android, no OnPause or OnDestroy follows.
        /// </summary>
        public void Finish() { IsFinishing = true; Telefono.Anota(Telefono.Terminadas, this); }

        /// <summary>Aquí no hay vistas nativas: nada tiene el foco.</summary>
        public Android.Views.View CurrentFocus => null;
        public Android.Views.Window Window { get; } = new Android.Views.Window();
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Service : Context { }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class TaskStackBuilder : Java.Lang.Object { }

    public class AlertDialog : Java.Lang.Object
    {
        public string Titulo { get; private set; }
        public string Mensaje { get; private set; }
        public string BotonPositivo { get; private set; }
        public bool Abierto { get; private set; }
        EventHandler<DialogClickEventArgs> alPulsar;

        /// <summary>Anfitrión: se pulsa el botón positivo (el diálogo se cierra).</summary>
        public void Pulsa() { Abierto = false; alPulsar?.Invoke(this, new DialogClickEventArgs(-1)); }

        public class Builder
        {
            readonly AlertDialog dialogo = new AlertDialog();
            public Builder(Context context) { }
            public Builder SetTitle(string title) { dialogo.Titulo = title; return this; }
            public Builder SetMessage(string message) { dialogo.Mensaje = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            { dialogo.BotonPositivo = text; dialogo.alPulsar = handler; return this; }
            /// <summary>
            /// Show displays nothing, unlike Android: it marks the dialog open and logs it to
            /// Telefono.Dialogos.
            /// </summary>
            public AlertDialog Show() { dialogo.Abierto = true; Telefono.Anota(Telefono.Dialogos, (object)dialogo); return dialogo; }
        }
    }

    public enum NotificationImportance { High = 4 }
    public enum NotificationVisibility { Public = 1 }
    public enum NotificationPriority { High = 1 }
    [Flags]
    public enum PendingIntentFlags { UpdateCurrent = 0x08000000, OneShot = 0x40000000 }

    public class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent, PendingIntentFlags flags) { Intent = intent; Flags = flags; }
        public Intent Intent { get; }
        public PendingIntentFlags Flags { get; }
        /// <summary>
        /// Context and requestCode are ignored and every call makes a new object, where Android can
        /// return an existing PendingIntent for an equal intent and request code.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent, flags);
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public NotificationVisibility LockscreenVisibility { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>
        /// Nothing is displayed, unlike Android: Notify stamps the id and logs the notification to
        /// Telefono.Notificaciones, and CancelAll empties that log.
        /// </summary>
        public void Notify(int id, Notification notification) { notification.Id = id; Telefono.Anota(Telefono.Notificaciones, notification); }
        public void CreateNotificationChannel(NotificationChannel channel) { lock (Telefono.Canales) Telefono.Canales[channel.Id] = channel; }
        public void CancelAll() { lock (Telefono.Notificaciones) Telefono.Notificaciones.Clear(); }
    }

    public class Notification : Java.Lang.Object
    {
        public int Id { get; internal set; }
        public string Titulo { get; internal set; }
        public string Texto { get; internal set; }
        public string Canal { get; internal set; }
        public int Icono { get; internal set; }
        public int Color { get; internal set; }
        public int Prioridad { get; internal set; }
        public bool AutoCancelar { get; internal set; }
        public Android.Net.Uri Sonido { get; internal set; }
        public PendingIntent Intencion { get; internal set; }

        public class Builder
        {
            readonly Notification n = new Notification();
            public Builder(Context context) { }
            public Builder SetSmallIcon(int icon) { n.Icono = icon; return this; }
            public Builder SetContentTitle(string title) { n.Titulo = title; return this; }
            public Builder SetContentText(string text) { n.Texto = text; return this; }
            public Builder SetPriority(int priority) { n.Prioridad = priority; return this; }
            public Builder SetContentIntent(PendingIntent intent) { n.Intencion = intent; return this; }
            public Builder SetAutoCancel(bool autoCancel) { n.AutoCancelar = autoCancel; return this; }
            public Builder SetColor(int argb) { n.Color = argb; return this; }
            public Builder SetSound(Android.Net.Uri sound) { n.Sonido = sound; return this; }
            /// <summary>MessagingStyle pone el título de la conversación y el último mensaje.</summary>
            public Builder SetStyle(Style style)
            {
                // Unlike Android, which draws the style itself, the style's conversation title and
                // last message overwrite the notification's title and text here.
                if (style is MessagingStyle m) { n.Titulo = m.Titulo ?? n.Titulo; n.Texto = m.Texto ?? n.Texto; }
                return this;
            }
            public Notification Build() => n;
        }

        public abstract class Style : Java.Lang.Object { }

        public class MessagingStyle : Style
        {
            public MessagingStyle(string userDisplayName) { }
            internal string Titulo, Texto;
            public MessagingStyle SetConversationTitle(string title) { Titulo = title; return this; }
            public MessagingStyle AddMessage(string text, long timestamp, string sender) { Texto = text; return this; }
        }
    }
}
