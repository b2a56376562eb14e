// Stands in for ZXing.Net.Mobile and ZXing.Net.Mobile.Forms. The camera is the host's: while a
// ZXingScannerPage is shown and IsScanning, it waits on an "escaneo" request and raises
// OnScanResult with each text the host delivers (if IsAnalyzing). ZXingBarcodeImageView encodes
// its value with ZXing.Net into a PNG (StbImageWriteSharp) that becomes its Source.
using System.Collections.Generic;
using System.IO;
using StbImageWriteSharp;
using Xamarin.Forms;
using ZXing.Common;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool AutoRotate { get; set; }
        public int DelayBetweenAnalyzingFrames { get; set; }
        public int DelayBetweenContinuousScans { get; set; }
        public List<BarcodeFormat> PossibleFormats { get; set; }
        public bool TryHarder { get; set; }
        public bool TryInverted { get; set; }
        public bool UseFrontCameraIfAvailable { get; set; }
        public bool UseNativeScanning { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingDefaultOverlay : Grid
    {
        public bool ShowFlashButton { get; set; }
        public string TopText { get; set; }
        public string BottomText { get; set; }
    }

    public class ZXingScannerPage : ContentPage
    {
        public delegate void ScanResultDelegate(Result result);
        public event ScanResultDelegate OnScanResult;

        Stubs.Anfitrion.Peticion peticion;

        // "overlay" es el nombre con que Entregar pasa el argumento.
        public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View overlay = null)
        {
            Options = options ?? new MobileBarcodeScanningOptions();
            Content = overlay;
        }

        public MobileBarcodeScanningOptions Options { get; }
        public bool IsScanning { get; set; }
        public bool IsAnalyzing { get; set; } = true;
        public bool DefaultOverlayShowFlashButton { get; set; }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            while (IsScanning && peticion == null)
            {
                peticion = Stubs.Anfitrion.Anfitrion.Pedir("escaneo", Title);
                string texto = await peticion.Respuesta;
                peticion = null;
                if (texto == null) return;
                if (IsAnalyzing) OnScanResult?.Invoke(new Result(texto, null, null, BarcodeFormat.QR_CODE));
            }
        }

        protected override void OnDisappearing()
        {
            peticion?.Dispose();
            base.OnDisappearing();
        }

        // Quitada de la pila de navegación (p. ej. PopAsync tras leer un código), la cámara se cierra.
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent == null)
                peticion?.Dispose();
        }
    }

    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeFormatProperty =
            BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE, propertyChanged: Codificar);
        public static readonly BindableProperty BarcodeValueProperty =
            BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), propertyChanged: Codificar);
        public static readonly BindableProperty BarcodeOptionsProperty =
            BindableProperty.Create(nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView), propertyChanged: Codificar);

        public BarcodeFormat BarcodeFormat { get => (BarcodeFormat)GetValue(BarcodeFormatProperty); set => SetValue(BarcodeFormatProperty, value); }
        public string BarcodeValue { get => (string)GetValue(BarcodeValueProperty); set => SetValue(BarcodeValueProperty, value); }
        public EncodingOptions BarcodeOptions { get => (EncodingOptions)GetValue(BarcodeOptionsProperty); set => SetValue(BarcodeOptionsProperty, value); }

        static void Codificar(BindableObject b, object viejo, object nuevo)
        {
            var v = (ZXingBarcodeImageView)b;
            if (string.IsNullOrEmpty(v.BarcodeValue)) { v.Source = null; return; }
            var escritor = new BarcodeWriterPixelData { Format = v.BarcodeFormat, Options = v.BarcodeOptions ?? new EncodingOptions() };
            var pixeles = escritor.Write(v.BarcodeValue);
            // Los píxeles vienen en BGRA; en blanco y negro el orden de los canales no cambia nada.
            var png = new MemoryStream();
            new ImageWriter().WritePng(pixeles.Pixels, pixeles.Width, pixeles.Height, ColorComponents.RedGreenBlueAlpha, png);
            byte[] bytes = png.ToArray();
            v.Source = ImageSource.FromStream(() => new MemoryStream(bytes));
        }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init() { }
    }
}
