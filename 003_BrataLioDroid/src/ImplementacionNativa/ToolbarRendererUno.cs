/*
 * Page renderer that runs only when a page is first attached. It walks the page's toolbar items
 * from last to first and reads each one's Priority, and any exception raised during that walk is
 * caught and ignored.
 */
using System;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using BrataLio;
using BrataLio.Droid.ImplementacionNativa;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using ResourceAPI.Entidades;

namespace BrataLio.Droid.ImplementacionNativa
{
    public class ToolbarRendererUno : PageRenderer
    {

        public ToolbarRendererUno(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);

            // Returns when the renderer is replacing a previous page or being detached.
            if (e.OldElement != null || Element == null)
            {
                return;
            }

            try
            {
                for (var i = 0; i < e.NewElement.ToolbarItems.Count; i++)
                {
                    // iConta is the last index, so with three items the values i = 0, 1, 2 read
                    // indices 2, 1, 0.
                    int iConta = Element.ToolbarItems.Count - 1;
                    var secondaryItem = Element.ToolbarItems[iConta - i].Priority;
                }
            }
            catch (Exception)
            {


            }
        }
    }
}
