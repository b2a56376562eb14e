// Stands in for the Android-typed members of plugins that 003 calls (the rest of those plugins is
// in stubs/Plugins and stubs/ZXing.Net.Mobile.Forms, with ZXing's Platform.Init): ZXing.Net.Mobile's
// permission handler, Plugin.Permissions' PermissionsImplementation and Plugin.Toasts' init.
// Here no permission is ever asked of Android (the machine grants all), so the results that the
// activity hands on are only kept.
using Android.Content;
using Android.Content.PM;

namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        public static Permission[] UltimoResultado { get; private set; }
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) => UltimoResultado = grantResults;
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
        public Permission[] UltimoResultado { get; private set; }
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) => UltimoResultado = grantResults;
    }
}

namespace Plugin.Toasts
{
    public static class ToastNotification
    {
        /// <summary>Los avisos breves van al anfitrión sin necesitar el contexto.</summary>
        public static void Init(Context context) { }
    }
}
