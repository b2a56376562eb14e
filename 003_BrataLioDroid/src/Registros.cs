// Registro ante Xamarin.Forms de lo que esta cabecera implementa para 002: las interfaces que 002
// pide a DependencyService y los renderers de sus controles propios.
using Xamarin.Forms;

[assembly: Dependency(typeof(BrataLio.Droid.IniciarGPS))]
[assembly: Dependency(typeof(BrataLio.Droid.TextoASonido))]
[assembly: Dependency(typeof(BrataLio.Droid.ImplementacionNativa.ResizeImage))]
[assembly: Dependency(typeof(BrataLio.Droid.ImplementacionNativa.DroidKeyboardHelper))]
[assembly: Dependency(typeof(BrataLio.Droid.MainActivity))]
[assembly: ExportRenderer(typeof(BrataLio.ImplementacionNativa.CustomEntry), typeof(BrataLio.Droid.ImplementacionNativa.EntryLogin))]
[assembly: ExportRenderer(typeof(BrataLio.CustomMap), typeof(BrataLio.Droid.CustomMapRenderer))]
