// Stands in for AndroidX.Core.App (NotificationCompat), Android.Gms.Maps(.Model) and
// Android.Gms.Common (Google Play services) and Firebase.Messaging / Firebase.Iid (the push service:
// the host delivers a message by calling the service's HandleIntent; the token is
// Telefono.TokenFirebase).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Views;
using Stubs.Anfitrion;

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public class Builder
        {
            readonly Notification.Builder b;
            string canal;
            public Builder(Context context, string channelId) { b = new Notification.Builder(context); canal = channelId; }
            public Builder SetSound(Android.Net.Uri sound) { b.SetSound(sound); return this; }
            public Builder SetSmallIcon(int icon) { b.SetSmallIcon(icon); return this; }
            public Builder SetColor(int argb) { b.SetColor(argb); return this; }
            public Builder SetContentTitle(string title) { b.SetContentTitle(title); return this; }
            public Builder SetContentText(string text) { b.SetContentText(text); return this; }
            public Builder SetContentIntent(PendingIntent intent) { b.SetContentIntent(intent); return this; }
            public Builder SetAutoCancel(bool autoCancel) { b.SetAutoCancel(autoCancel); return this; }
            /// <summary>BigTextStyle muestra el texto largo en lugar del texto.</summary>
            public Builder SetStyle(Style style) { if (style is BigTextStyle t && t.Texto != null) b.SetContentText(t.Texto); return this; }
            public Builder SetChannelId(string channelId) { canal = channelId; return this; }
            public Builder SetPriority(int priority) { b.SetPriority(priority); return this; }
            public Notification Build() { var n = b.Build(); n.Canal = canal; return n; }
        }

        public abstract class Style { }

        public class BigTextStyle : Style
        {
            internal string Texto;
            public BigTextStyle BigText(string cs) { Texto = cs; return this; }
        }
    }
}

namespace Android.Gms.Maps
{
    public class GoogleMap : Java.Lang.Object
    {
        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;
        public IInfoWindowAdapter AdaptadorInfo { get; private set; }
        public IOnMarkerClickListener EscuchaMarcador { get; private set; }
        public List<PolygonOptions> Poligonos { get; } = new List<PolygonOptions>();
        public List<Marker> Marcadores { get; } = new List<Marker>();
        public Marker AddMarker(MarkerOptions options) { var m = new Marker(options); Marcadores.Add(m); return m; }

        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) => AdaptadorInfo = adapter;
        public void SetOnMarkerClickListener(IOnMarkerClickListener listener) => EscuchaMarcador = listener;
        public Polygon AddPolygon(PolygonOptions options) { Poligonos.Add(options); return new Polygon(() => Poligonos.Remove(options)); }
        /// <summary>Anfitrión: se toca la ventana de información de un marcador.</summary>
        public void TocaInfo(Marker marker) => InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(marker));

        public interface IInfoWindowAdapter
        {
            View GetInfoContents(Marker marker);
            View GetInfoWindow(Marker marker);
        }

        public interface IOnMarkerClickListener
        {
            bool OnMarkerClick(Marker marker);
        }

        public class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker) { Marker = marker; }
            public Marker Marker { get; }
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class Marker : Java.Lang.Object
    {
        public Marker(MarkerOptions options) { Title = options.Title; Snippet = options.Snippet; Position = options.Position; Icono = options.Icon; }
        public BitmapDescriptor Icono { get; }
        public string Title { get; set; }
        public string Snippet { get; set; }
        public LatLng Position { get; set; }
        public bool InfoVisible { get; private set; }
        public void HideInfoWindow() => InfoVisible = false;
    }

    public class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(int recurso) { Recurso = recurso; }
        public int Recurso { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor(resourceId);
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public string Title { get; private set; }
        public string Snippet { get; private set; }
        public BitmapDescriptor Icon { get; private set; }
        public MarkerOptions SetPosition(LatLng latlng) { Position = latlng; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
    }

    public class Polygon : Java.Lang.Object
    {
        readonly Action quitar;
        internal Polygon(Action quitar) { this.quitar = quitar; }
        /// <summary>Quita el polígono del mapa.</summary>
        public void Remove() => quitar();
    }

    public class PolygonOptions : Java.Lang.Object
    {
        public int FillColor { get; private set; }
        public int StrokeColor { get; private set; }
        public float StrokeWidth { get; private set; }
        public List<LatLng> Points { get; } = new List<LatLng>();
        public PolygonOptions InvokeFillColor(int color) { FillColor = color; return this; }
        public PolygonOptions InvokeStrokeColor(int color) { StrokeColor = color; return this; }
        public PolygonOptions InvokeStrokeWidth(float width) { StrokeWidth = width; return this; }
        public PolygonOptions Add(LatLng point) { Points.Add(point); return this; }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
    }

    /// <summary>El teléfono de este anfitrión tiene los servicios de Google (el push llega por Firebase).</summary>
    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        /// <summary>
        /// The context is not examined and Success is returned here, whereas Google Play services
        /// report missing, disabled or outdated services on a real device.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
        public bool IsUserResolvableError(int errorCode) => false;
        /// <summary>
        /// A fixed "Error " text plus the code here, whereas Google Play services return a
        /// localized description of the error.
        /// </summary>
        public string GetErrorString(int errorCode) => "Error " + errorCode;
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Service
    {
        public const string AccionMensaje = "com.google.firebase.MESSAGING_EVENT", AccionToken = "com.google.firebase.messaging.NEW_TOKEN";

        /// <summary>Lo que Firebase hace con el intent que le llega: un mensaje (extras = datos) u otro token ("token").</summary>
        public virtual void HandleIntent(Intent intent)
        {
            if (intent.Action == AccionMensaje)
                OnMessageReceived(new RemoteMessage(intent.Extras.KeySet().ToDictionary(k => k, k => intent.Extras.GetString(k))));
            else if (intent.Action == AccionToken)
                OnNewToken(intent.GetStringExtra("token"));
        }

        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification notificacion;
        /// <summary>Anfitrión: un mensaje con sus datos en orden y, si trae, el cuerpo de su notificación.</summary>
        public RemoteMessage(IDictionary<string, string> data, string cuerpoNotificacion = null)
        {
            Data = data;
            if (cuerpoNotificacion != null) notificacion = new Notification(cuerpoNotificacion);
        }
        public IDictionary<string, string> Data { get; }
        public Notification GetNotification() => notificacion;

        public class Notification : Java.Lang.Object
        {
            internal Notification(string body) { Body = body; }
            public string Body { get; }
        }
    }

    public class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();
        public void SubscribeToTopic(string topic) => Telefono.Anota(Telefono.TemasFirebase, topic);
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceIdService : Service
    {
        public virtual void OnTokenRefresh() { }
    }

    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        public string Token => Telefono.TokenFirebase;
    }
}
