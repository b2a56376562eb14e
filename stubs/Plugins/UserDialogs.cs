// Stands in for Acr.UserDialogs: the loading indicator and toasts, handed to the host as
// "cargando" / "fin de carga" / "aviso" notices.
using System;

namespace Acr.UserDialogs
{
    public sealed class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();
        bool cargando;

        public void ShowLoading(string title = null)
        {
            cargando = true;
            Stubs.Anfitrion.Anfitrion.Avisar("cargando", title);
        }

        public void HideLoading()
        {
            if (!cargando) return;
            cargando = false;
            Stubs.Anfitrion.Anfitrion.Avisar("fin de carga", null);
        }

        public void Toast(string message, TimeSpan? dismissTimer = null) => Stubs.Anfitrion.Anfitrion.Avisar("aviso", message);
    }
}
