/*
 * Builds in code the list cell template for one student row on the EntregarQR page, plus a
 * resource lookup used for its colours. CrearCeldaAlumno creates a ViewCell with its own name
 * scope, holding a three-column grid with a circular photo and a horizontal stack of name and
 * schedule, all bound to properties of the cell's binding context. BuscarRecurso searches the
 * page's resources, then the application's, and throws if neither has the key.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ImageCircle.Forms.Plugin.Abstractions;

namespace BrataLio.UI {

    public partial class EntregarQR : ContentPage {

        private object CrearCeldaAlumno() {
            var celda = new ViewCell();
            var nombres = new NameScope();
            // Each cell gets its own name scope, so registering "FotoAlumno" below does not clash
            // between cells.
            NameScope.SetNameScope(celda, nombres);

            var grid = new Grid {
                RowSpacing = 0D,
                Padding = new Thickness(10D)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Columns are 60, star and 50 units wide; no child is placed in the third column, so
            // it only reserves space at the right edge.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60D) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50D) });

            var fotoAlumno = new CircleImage {
                WidthRequest = 50D,
                HeightRequest = 50D,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BorderColor = (Color)BuscarRecurso("ColorGrisFuerte"),
                BorderThickness = 1F,
                FillColor = (Color)BuscarRecurso("ColorBlanco")
            };
            ((INameScope)nombres).RegisterName("FotoAlumno", fotoAlumno);
            if (fotoAlumno.StyleId == null)
                fotoAlumno.StyleId = "FotoAlumno";
            // Bindings resolve against the item assigned to the cell, which must expose
            // NombreFoto, NombreCompleto and HorarioDescripcion.
            fotoAlumno.SetBinding(Image.SourceProperty, "NombreFoto");
            Grid.SetRow(fotoAlumno, 0);
            Grid.SetColumn(fotoAlumno, 0);
            grid.Children.Add(fotoAlumno);

            var datos = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0D
            };
            Grid.SetRow(datos, 0);
            Grid.SetColumn(datos, 1);

            var nombre = new Label {
                VerticalTextAlignment = TextAlignment.Center
            };
            nombre.SetBinding(Label.TextProperty, "NombreCompleto");
            // Unlike the fixed colours above, a dynamic resource follows later changes to the
            // "CeldaTitulo" entry.
            nombre.SetDynamicResource(Label.TextColorProperty, "CeldaTitulo");
            datos.Children.Add(nombre);

            var horario = new StackLayout {
                Orientation = StackOrientation.Vertical
            };

            // Windows Phone loads the icon from a Recursos folder, while Android and iOS use the
            // bare file name.
            var foco = new OnPlatform<ImageSource> {
                Android = ImageSource.FromFile("focorojo.png"),
                iOS = ImageSource.FromFile("focorojo.png"),
                WinPhone = ImageSource.FromFile("Recursos/focorojo.png")
            };
            var imagenFoco = new Image {
                HeightRequest = 10D,
                WidthRequest = 10D,
                VerticalOptions = LayoutOptions.Center,
                Source = foco
            };
            horario.Children.Add(imagenFoco);

            var descripcionHorario = new Label {
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Red
            };
            descripcionHorario.SetBinding(Label.TextProperty, "HorarioDescripcion");
            horario.Children.Add(descripcionHorario);

            datos.Children.Add(horario);
            grid.Children.Add(datos);

            celda.View = grid;
            return celda;
        }

        private object BuscarRecurso(string clave) {
            object valor;
            // Page resources are tried first, so a page entry overrides an application entry with
            // the same key.
            if (Resources != null && Resources.TryGetValue(clave, out valor))
                return valor;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(clave, out valor))
                return valor;
            throw new Xamarin.Forms.Xaml.XamlParseException($"StaticResource not found for key {clave}");
        }
    }
}
