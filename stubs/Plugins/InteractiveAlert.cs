// Stands in for InteractiveAlert: the alert goes to the host as an "alerta" request whose options
// are the buttons' titles; the chosen button's Action runs on the main thread. Dispose() closes it.
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace InteractiveAlert
{
    public enum InteractiveAlertStyle { Success, Error, Warning, DarkBlue, StyleDialog, Style_1, SingleButton, iOS }

    public class InteractiveActionButton
    {
        public string Title { get; set; }
        public Action Action { get; set; }
    }

    public class InteractiveAlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public InteractiveActionButton OkButton { get; set; }
        public InteractiveActionButton CancelButton { get; set; }
        public bool IsCancellable { get; set; } = true;
        public InteractiveAlertStyle Style { get; set; }
    }

    public sealed class InteractiveAlerts
    {
        public static InteractiveAlerts Instance { get; } = new InteractiveAlerts();

        public IDisposable ShowAlert(InteractiveAlertConfig config)
        {
            var botones = new[] { config.OkButton, config.CancelButton }.Where(b => b != null).ToArray();
            var p = Stubs.Anfitrion.Anfitrion.Pedir("alerta", (config.Title + "\n" + config.Message).Trim(),
                botones.Select(b => b.Title).ToArray());
            p.Respuesta.ContinueWith(t =>
            {
                var boton = botones.FirstOrDefault(b => b.Title == t.Result);
                if (t.Result != null && boton?.Action != null) Device.BeginInvokeOnMainThread(boton.Action);
            }, TaskScheduler.Default);
            return p;
        }
    }
}
