/*
 * Android renderer for Xamarin.Forms Entry controls that makes the native edit view's background
 * transparent once the native control exists.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BrataLio.Droid.ImplementacionNativa
{
    public class EntryLogin : EntryRenderer
    {

        public EntryLogin(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }

        }
    }
}
