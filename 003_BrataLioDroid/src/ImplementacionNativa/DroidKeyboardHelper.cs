/*
 * Android implementation of IKeyboardHelper that hides the soft keyboard for the current activity.
 * It then clears focus from the activity's window so that no view keeps the input.
 */
using BrataLio.Core.Interfaces;
using Android.Content;
using Android.App;
using Android.Views.InputMethods;
using Android.OS;
using Xamarin.Forms;

namespace BrataLio.Droid.ImplementacionNativa
{
    public class DroidKeyboardHelper : IKeyboardHelper
    {

        public void HideKeyboard()
        {

            Context co = Xamarin.Forms.Forms.Context;

            var inputMethodManager = co.GetSystemService(Context.InputMethodService)
                                      as InputMethodManager;
            // Nothing happens when Forms.Context is not an Activity or when the input method
            // service cannot be obtained.
            if (inputMethodManager != null && co is Activity)
            {
                var activity = co as Activity;
                // The token is null when no view in the activity has focus.
                IBinder token = activity.CurrentFocus?.WindowToken;
                inputMethodManager.HideSoftInputFromWindow(token, HideSoftInputFlags.None);
                activity.Window.DecorView.ClearFocus();
            }
        }
    }
}
