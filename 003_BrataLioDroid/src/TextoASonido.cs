/*
 * Speaks text through Android's TextToSpeech engine, which is created lazily on the first request.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Speech.Tts;
using Android.Views;
using Android.Widget;
using BrataLio.Core;
using BrataLio.Core.Interfaces;
using Xamarin.Forms;
using Java.Lang;

namespace BrataLio.Droid
{
    class TextoASonido : Java.Lang.Object,ITextToSpeech, TextToSpeech.IOnInitListener
    {
        private TextToSpeech sonido;
        private string aHablar = "";

        public async Task<bool> Hablar(string text)
        {
            // The text is stored because the engine is not ready on the first call; OnInit speaks
            // it once initialization finishes.
            aHablar = text;

            if (sonido == null)
            {
                sonido = new TextToSpeech(Forms.Context, this);
            }
            else
            {
                // Devices below API 21 use the older Speak overload, and QueueMode.Flush drops
                // anything still being spoken.
                if ((int)Build.VERSION.SdkInt < 21)
                    sonido.Speak(aHablar, QueueMode.Flush, null);
                else
                    sonido.Speak(aHablar, QueueMode.Flush, null, null);
            }
           
            // The caller resumes about one second later and always gets true, whether or not
            // speech started.
            await Task.Delay(1000);

            return true;
        }

        public void OnInit(OperationResult status)
        {
            if (status.Equals(OperationResult.Success))
            {
                if ((int)Build.VERSION.SdkInt < 21)
                    sonido.Speak(aHablar, QueueMode.Flush, null);
                else
                    sonido.Speak(aHablar, QueueMode.Flush, null, null);
            }
            Task.Delay(1000);
        }
    }
}
