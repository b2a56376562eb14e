/*
 * Static Android helpers that decode a downloaded image into a Bitmap, check connectivity, tint
 * drawables, and create or clear the app's notifications.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using BrataLio.Core;
using Xamarin.Forms;

namespace BrataLio.Droid
{
    public class Utils
    {
        /// <summary>
        /// Returns null when the bytes are null or empty; otherwise it returns whatever
        /// BitmapFactory decodes from the whole array.
        /// </summary>
        public static async Task<Bitmap> GetImageBitmapFromUrl(string url)
        {
            Bitmap imageBitmap = null;

            byte[] bytesImagen = await BrataLio.Core.Utils.ObtenBytesDeArchivo(url);

            if (bytesImagen != null)
            {
                if (bytesImagen.Length > 0)
                {
                    imageBitmap = BitmapFactory.DecodeByteArray(bytesImagen, 0, bytesImagen.Length);
                }
            }

            return imageBitmap;
        }

        /// <summary>
        /// The device counts as online when the active network is connected; failing that, the
        /// Wi-Fi network's connected state decides.
        /// </summary>
        public static async Task<bool> HayInternet(Context Contexto)
        {
            var connMg = (ConnectivityManager)
             Contexto.GetSystemService(Android.Content.Context.
             ConnectivityService);

            var activeNetworkInfo = connMg.ActiveNetworkInfo;
            bool isOnline = (activeNetworkInfo != null) &&
                            (activeNetworkInfo.IsConnected);
            if (isOnline) return true;

            var wifiInfo = connMg.GetNetworkInfo(ConnectivityType.Wifi);
            return wifiInfo.IsConnected;
        }

        public static Drawable GetTintedDrawable(Resources res,int drawableResId, int colorResId)
        {
            Drawable d = res.GetDrawable(drawableResId);
            Android.Graphics.Color color = res.GetColor(colorResId);
            // SrcIn keeps the drawable's alpha shape and paints all of it in the given color.
            d.SetColorFilter(color, PorterDuff.Mode.SrcIn);
            return d;
        }

        /// <summary>
        /// Registers a high-importance channel under MainActivity's CHANNEL_ID and CHANNEL_NAME,
        /// and its notifications show their full content on the lock screen.
        /// </summary>
        public static void CrearCanalNotificacion(Android.App.NotificationManager notificationManager)
        {
            Android.App.NotificationChannel notificationChannel = new Android.App.NotificationChannel(MainActivity.CHANNEL_ID, MainActivity.CHANNEL_NAME,
                Android.App.NotificationImportance.High);
            notificationChannel.LockscreenVisibility = Android.App.NotificationVisibility.Public;
            notificationManager.CreateNotificationChannel(notificationChannel);

        }

        public static void LimpiarNotificaciones(Context context)
        {
            Android.App.NotificationManager notificationManager = (Android.App.NotificationManager)context.
                GetSystemService(Context.NotificationService);
            // Cancels every notification this app is currently showing.
            notificationManager.CancelAll();
        }
    }
}
