// Stands in for Xamarin.CommunityToolkit: XCT.Init (003) and the snackbar (Bienvenida). The
// snackbar goes to the host as a "snackbar" request with the actions' texts; it closes by itself
// after Duration. The result is true when an action was chosen (and has run).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init() { }
    }
}

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    public class MessageOptions
    {
        public string Message { get; set; }
        public Color Foreground { get; set; }
        public Font Font { get; set; }
    }

    public class SnackBarActionOptions
    {
        public string Text { get; set; }
        public Font Font { get; set; }
        public Func<Task> Action { get; set; }
        public Color ForegroundColor { get; set; }
    }

    public class SnackBarOptions
    {
        public MessageOptions MessageOptions { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(3);
        public IEnumerable<SnackBarActionOptions> Actions { get; set; }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class ExtensionesSnackBar
    {
        public static async Task<bool> DisplaySnackBarAsync(this VisualElement visualElement, SnackBarOptions snackBarOptions)
        {
            var acciones = (snackBarOptions.Actions ?? Enumerable.Empty<SnackBarActionOptions>()).ToArray();
            using (var p = Stubs.Anfitrion.Anfitrion.Pedir("snackbar", snackBarOptions.MessageOptions?.Message,
                acciones.Select(a => a.Text).ToArray()))
            {
                if (await Task.WhenAny(p.Respuesta, Task.Delay(snackBarOptions.Duration)) != p.Respuesta) return false;
                var accion = acciones.FirstOrDefault(a => a.Text == p.Respuesta.Result);
                if (accion?.Action == null) return false;
                await accion.Action();
                return true;
            }
        }
    }
}
