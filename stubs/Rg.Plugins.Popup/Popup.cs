// Stands in for Rg.Plugins.Popup: a PopupPage is a ContentPage; PopupNavigation keeps the popup
// stack that the host shows (top = last). Push hangs the page under the application (resources,
// navigation) and runs its appearing; pop runs its disappearing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static PilaPopups Instance { get; } = new PilaPopups();

        public static Task PopAsync(bool animate = true) => Instance.PopAsync(animate);
    }

    public sealed class PilaPopups
    {
        readonly List<PopupPage> pila = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => pila;

        public Task PushAsync(PopupPage page, bool animate = true) => Device.InvokeOnMainThreadAsync(() =>
        {
            var app = Application.Current;
            page.Parent = app;
            page.IsPlatformEnabled = true; // tiene su vista nativa: sus alertas se muestran
            if (app?.MainPage != null && page.Navigation is NavigationProxy proxy) proxy.Inner = app.MainPage.Navigation;
            pila.Add(page);
            page.SendAppearing();
        });

        public Task PopAsync(bool animate = true) => Device.InvokeOnMainThreadAsync(() =>
        {
            if (pila.Count == 0) throw new InvalidOperationException("No hay popups en la pila.");
            var page = pila[pila.Count - 1];
            pila.RemoveAt(pila.Count - 1);
            page.SendDisappearing();
            page.Parent = null;
        });
    }
}

namespace Rg.Plugins.Popup.Extensions { internal static class SoloEspacioDeNombres { } } // only imported
namespace Rg.Plugins.Popup.Events { internal static class SoloEspacioDeNombres { } }     // only imported
