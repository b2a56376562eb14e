using System;
using System.IO;
using System.Net.Http;
using Acr.UserDialogs;
using BrataLio.Core.Interfaces;
using BrataLio.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Ascetic.UI;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FotoNormal : ContentPage
    {
        string filename = null;
        bool esExterno;
        public FotoNormal(Boolean esExterno)
        {
            Title = "Recortar foto";
            InitializeComponent();
            SizeChanged -= FotoNormal_SizeChanged;
            SizeChanged += FotoNormal_SizeChanged;
            ObtenerInformacion();
            this.esExterno = esExterno;
        }

        /// <summary>
        /// Sizes the cropper from the main page rather than this page: full width and 80% of the
        /// height, so a 400 x 800 main page gives a 400 x 640 cropper.
        /// </summary>
        void FotoNormal_SizeChanged(object sender, EventArgs e)
        {
            double anchoImagen = Application.Current.MainPage.Width * 1;
            double altoImagen = Application.Current.MainPage.Height * 0.8;

            NFoto.WidthRequest = anchoImagen;
            NFoto.HeightRequest = altoImagen;
        }

        void ObtenerInformacion()
        {
            // Removing the handler before adding it keeps it attached only once if this method
            // runs again.
            NFoto.PropertyChanged -= NFoto_PropertyChanged;
            NFoto.PropertyChanged += NFoto_PropertyChanged;

            var imageDataModel = File.ReadAllBytes(App.FotoTomada.Path);

            // An anonymous object exposes the captured photo's path as MiFotoNormal for the page's
            // bindings to read.
            BindingContext = new { MiFotoNormal = App.FotoTomada.Path };
        }

        void NFoto_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var cropper = sender as ImageCropperView;

            // This handler runs on every property change, so the name is set only once the cropper
            // has been laid out with a positive size.
            if (cropper.Width > 0 && cropper.Height > 0)
            {
                filename = "Foto.jpg";
            }
        }

        /// <summary>
        /// The crop is encoded as JPEG at quality 100. It is downscaled only if it exceeds 480 x
        /// 640, then sent on as Base64 to the next step.
        /// </summary>
        async void GuardarFotoNormal_Clicked(object sender, System.EventArgs e)
        {
            UserDialogs.Instance.ShowLoading("");
            var textoBoton = btnGuardarFN.Text;
            try
            {
                // Awaiting the short delay returns control to the UI thread before the button
                // changes and the encoding begin.
                await System.Threading.Tasks.Task.Delay(100);
                btnGuardarFN.IsEnabled = false;
                btnGuardarFN.Text = "Foto guardada";
                App.ActualizarFotoExterno = false;

                var input = await NFoto.GetImageAsJpegAsync(100);

                byte[] bytes = ReadFully(input);

                Xamarin.Forms.Size size = DependencyService.Get<IResizeImage>().ObtenerDimensiones(bytes);
                string strBase64 = "";

                // Either side being too large triggers a resize: a 600 x 500 crop is resized,
                // while a 400 x 600 crop keeps its own bytes.
                if (size.Width > 480 || size.Height > 640)
                {
                    strBase64 = Convert.ToBase64String(DependencyService.Get<IResizeImage>().ResizeImage(bytes, 480, 640));
                }
                else 
                {
                    byte[] bytesInput = new byte[input.Length];

                    // ReadFully has already read the stream to its end, so it must be rewound, or
                    // Read copies nothing.
                    input.Position = 0;
                    input.Read(bytesInput, 0, (int)input.Length);

                    strBase64 = Convert.ToBase64String(bytesInput);
                }

                EnviarAServidor(strBase64, input);
                NFoto.IsEnabled = false;
            }
            catch (Exception)
            {
                // The failure path undoes the saving state so the user can try again.
                UserDialogs.Instance.HideLoading();
                btnGuardarFN.Text = textoBoton;
                btnGuardarFN.IsEnabled = true;
                NFoto.IsEnabled = true;
                await DisplayAlert("Error", "No se pudo guardar la foto", "OK");
            }
        }

        async void EnviarAServidor(string strBase64, Stream input)
        {
            // The Base64 photo is kept in App state and also handed directly to the FotoMicro
            // page, along with esExterno.
            App.FotoNormal = strBase64;

            UserDialogs.Instance.HideLoading();            

            //MOSTRAMOS LA PANTALLA DE LA FOTO MICRO
            await Navigation.PushAsync(new FotoMicro(strBase64, esExterno));
        }

        public static byte[] ReadFully(Stream input)
        {

            // The stream is copied in 16 KB chunks from its current position until Read returns 0,
            // which leaves the stream at its end.
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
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
