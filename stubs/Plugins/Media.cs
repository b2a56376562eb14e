// Stands in for Plugin.Media (Xam.Plugin.Media): camera and gallery are the host's; a photo is the
// file whose path the host gives to the "foto" / "galeria" request (no answer = cancelled = null).
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small }

    public class StoreCameraMediaOptions
    {
        public int CompressionQuality { get; set; }
        public bool SaveToAlbum { get; set; }
        public bool AllowCropping { get; set; }
        public PhotoSize PhotoSize { get; set; }
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static Medios Current { get; } = new Medios();
    }

    public sealed class Medios
    {
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        /// <summary>
        /// Options are ignored in this stub, so no compression, resizing, cropping or album saving
        /// happens, unlike Plugin.Media, which applies them.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Foto("foto");
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Foto("galeria");

        static async Task<MediaFile> Foto(string tipo)
        {
            string ruta = await Stubs.Anfitrion.Anfitrion.Pedir(tipo, "ruta del archivo de la foto").Respuesta;
            return string.IsNullOrEmpty(ruta) ? null : new MediaFile(ruta);
        }
    }
}
