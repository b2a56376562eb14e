/*
 * Shows a photo passed in as base64 inside a cropping view sized to the main page, and saves the
 * cropped result as the person's small photo. Tapping the save button takes the cropped area as a
 * JPEG. If both sides exceed 128, it is resized to 128x128. It is stored base64-encoded in
 * App.FotoMicro, and EnviarAServidor then shows a brief loading dialog, optionally flags an
 * external-photo update and pops back to the root page.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrataLio.Core;
using BrataLio.Core.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FotoMicro : ContentPage
    {
        string filename;
        string IdPersona;
        /// <summary>
        /// When true, saving also sets App.ActualizarFotoExterno.
        /// </summary>
        bool esExterno;

        public FotoMicro(string base64, bool esExterno)
        {
            Title = "Selecciona foto micro";
            InitializeComponent();

            this.esExterno = esExterno;

            // Removing the handler before adding it keeps it from being attached twice.
            SizeChanged -= FotoMicro_SizeChanged;
            this.SizeChanged += FotoMicro_SizeChanged;

            ObtenerInformacion(base64);
        }

        private void FotoMicro_SizeChanged(object sender, EventArgs e)
        {
            // Sizes come from the main page, not this page; for example, a 400x800 main page gives
            // a 400x640 cropper.
            var widthMescla           = Application.Current.MainPage.Width * 1.0;
            var heightMescla          = Application.Current.MainPage.Height * 0.8;
            MFoto.WidthRequest        = widthMescla;
            MFoto.HeightRequest       = heightMescla;
        }
        private void ObtenerInformacion(string base64)
        {
            // Requires global state to already hold a current person with an Id.
            IdPersona                        = VariablesGlobales.State.DatosActuales.Persona.Id;
            MFoto.PropertyChanged -= MFoto_PropertyChanged;
            MFoto.PropertyChanged += MFoto_PropertyChanged;
            // The base64 is decoded inside the lambda, so decoding happens when the image source
            // opens its stream rather than here.
            var image                        = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(base64)));
            // The anonymous object exposes MiFotoMicro for the page's XAML bindings.
            BindingContext                   = new
            {
                MiFotoMicro                  = image
            };
        }
        private void MFoto_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var c = sender as Ascetic.UI.ImageCropperView;

            if (c.Width > 0 && c.Height > 0)
            {
                filename                     = "FotoMicro";
            }
        }
        private async void GuardarFotoMicro(object sender, EventArgs e)
        {
            var textoBoton                   = btnGuardarFM.Text;
            try
            {                                
                // The button is disabled and relabelled before the first await so a second tap
                // cannot start another save; the catch restores the saved label.
                btnGuardarFM.IsEnabled       = false;
                btnGuardarFM.Text            = "Foto guardada";

                var stream                   = await MFoto.GetImageAsJpegAsync(100);
                MFoto.IsEnabled              = false;

                var originalImageBytes       = ReadFully(stream);
                var dimensiones              = DependencyService.Get<IResizeImage>().ObtenerDimensiones(originalImageBytes);
                var strBase64                = "";
                // Resizing happens only when both sides exceed 128; a 300x100 crop keeps its
                // original bytes.
                if(dimensiones.Width >128 && dimensiones.Height > 128) {
                     strBase64                = Convert.ToBase64String(DependencyService.Get<IResizeImage>().ResizeImage(originalImageBytes, 128, 128));
                } else { 
                    var bytes                = new byte[stream.Length];
                    // ReadFully left the stream at its end, so it must be rewound before being
                    // read again.
                    stream.Position          = 0;
                    stream.Read(bytes, 0, (int)stream.Length);
                    strBase64                = Convert.ToBase64String(bytes);
                }
                App.FotoMicro                = strBase64;
                // This call is not awaited, so errors it raises after its first await do not reach
                // the catch below.
                EnviarAServidor(strBase64, true);
                
            }
            catch (Exception)
            {                
                btnGuardarFM.Text            = textoBoton;
                btnGuardarFM.IsEnabled       = true;
                MFoto.IsEnabled              = true;
                await DisplayAlert("Error", "No se pudo guardar la foto", "OK");
            }
        }
        private async void EnviarAServidor(string strBase64, bool IrARoot)
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("");
                // The short delay gives the loading dialog time to appear before the work
                // continues.
                await Task.Delay(100);

            if(esExterno)
            {
                App.ActualizarFotoExterno    = true;
            }      

            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            
            // When IrARoot is true, the whole navigation stack is popped back to the root page.
            if (IrARoot)
            {                
                await Navigation.PopToRootAsync();
            }
        }   
        /// <summary>
        /// Copies from the stream's current position in 16 KB chunks until Read returns 0; an empty
        /// or already-consumed stream yields an empty array.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer                    = new byte[16 * 1024];
            using (MemoryStream ms           = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }
}
