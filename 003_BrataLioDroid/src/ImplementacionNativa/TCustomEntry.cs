/*
 * Android renderer for Xamarin.Forms Entry controls that paints the native edit view's background
 * plain white.
 */
using Android.Content;
using Android.Graphics.Drawables;
using BrataLio;
using BrataLio.Droid.ImplementacionNativa;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BrataLio.Droid.ImplementacionNativa
{
    internal class TCustomEntry : EntryRenderer
    {
        public TCustomEntry(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)

        {

            base.OnElementChanged(e);

            // Control is the native view and is null until the renderer has created it, so the
            // color is applied only once it exists.
            if (Control != null)

            {

                Control.SetBackgroundColor(Android.Graphics.Color.White);
            }

        }
    }

}
