/*
 * Builds in code a page whose toolbar closes it or sends its data, and whose body holds a user
 * header above two hidden sections. One has a "pick up all" switch over lists of available and
 * unavailable students. The other lists tutors. Cell templates come from factory methods stored as
 * page resources, which the list views then fetch by key. Icons and title font sizes are chosen
 * per platform by two static helpers.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System.Net.Http;
using System.Net.Http.Headers;
using Plugin.Connectivity;
using ImageCircle.Forms.Plugin.Abstractions;

namespace BrataLio.UI
{
    public partial class EntregarQR : ContentPage
    {
        #region Declaraciones
        ToolbarItem tlbarCerrar, tEnviar;
        /// <summary>
        /// stllTutor and stllAlumno are both created hidden, so nothing in the body below the user
        /// header shows until one of them is made visible.
        /// </summary>
        StackLayout stllTutor, stllActivarTodos, stllAlumno;
        /// <summary>
        /// lblError1, lblError2 and lblError3 are the hidden empty-state messages for
        /// lvDisponibles, lvNoDisponibles and lvTutores, in that order.
        /// </summary>
        Label laActivarTodos, lblDisponibles, lblNoDisponibles, lblError1, lblError2, lblError3;
        /// <summary>
        /// The master switch is created disabled, so its Toggled handler cannot be reached from the
        /// UI until it is enabled.
        /// </summary>
        Switch swActivarTodos;
        ListView lvDisponibles, lvNoDisponibles, lvTutores;
        #endregion
        #region Constructores
        #endregion
        #region Eventos

        #endregion
        #region Métodos

        /// <summary>
        /// The templates must be added to Resources before the list views read them by key, because
        /// indexing Resources with a missing key throws instead of returning null.
        /// </summary>
        private void InitializeComponent()
        {
            SetDynamicResource(BackgroundColorProperty, "FondoPrincipal");
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            // Barra de herramientas
            tlbarCerrar = new ToolbarItem
            {
                Text = "Cerrar",
                Priority = 0,
                IconImageSource = IconoPorPlataforma("x", "Recursos/x.png", "x.png")
            };
            tlbarCerrar.Clicked += Cerrar_EntregarQR;
            ToolbarItems.Add(tlbarCerrar);

            tEnviar = new ToolbarItem
            {
                Text = "Enviar",
                Priority = 1,
                IconImageSource = IconoPorPlataforma("hecho.png", "Recursos/hecho.png", "hecho.png")
            };
            tEnviar.Clicked += EnviarAServidor;
            ToolbarItems.Add(tEnviar);

            // Plantillas de celdas
            Resources.Add("CeldaDisponible", new DataTemplate(CrearCeldaDisponible));
            Resources.Add("CeldaNoDisponible", new DataTemplate(CrearCeldaAlumno));
            Resources.Add("CeldaTutores", new DataTemplate(CrearCeldaTutor));

            StackLayout contenedor = new StackLayout();

            contenedor.Children.Add(new ContentView { Content = new UsuarioView() });

            // Vista del tutor
            stllTutor = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };

            StackLayout cabecera = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            Grid gridActivar = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
            gridActivar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridActivar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridActivar.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            stllActivarTodos = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = new Thickness(0)
            };
            Grid.SetRow(stllActivarTodos, 0);
            Grid.SetColumn(stllActivarTodos, 0);

            laActivarTodos = new Label
            {
                Text = "Recoger a todos",
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = Device.GetNamedSize(Device.RuntimePlatform == Device.UWP ? NamedSize.Small : NamedSize.Medium, typeof(Label))
            };
            laActivarTodos.SetDynamicResource(Label.TextColorProperty, "CeldaTitulo");
            stllActivarTodos.Children.Add(laActivarTodos);
            gridActivar.Children.Add(stllActivarTodos);

            swActivarTodos = new Switch
            {
                HorizontalOptions = LayoutOptions.End,
                IsEnabled = false,
                Margin = Device.RuntimePlatform == Device.UWP ? new Thickness(0, 0, 20, 0) : new Thickness(0, 0, 10, 0)
            };
            Grid.SetColumn(swActivarTodos, 1);
            Grid.SetRow(swActivarTodos, 0);
            swActivarTodos.Toggled += ActivarTodos;
            gridActivar.Children.Add(swActivarTodos);

            cabecera.Children.Add(gridActivar);
            stllTutor.Children.Add(cabecera);

            Grid gridListas = new Grid();
            gridListas.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridListas.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Disponibles
            StackLayout stllDisponibles = new StackLayout();
            Grid.SetRow(stllDisponibles, 0);

            lblDisponibles = new Label
            {
                Text = "Disponibles",
                Margin = new Thickness(10, 5, 5, 5),
                FontSize = TamanoTitulo(),
                FontAttributes = FontAttributes.Bold
            };
            lblDisponibles.SetDynamicResource(Label.TextColorProperty, "CeldaTitulo");
            stllDisponibles.Children.Add(lblDisponibles);

            lvDisponibles = new ListView
            {
                HasUnevenRows = true,
                ItemTemplate = (DataTemplate)Resources["CeldaDisponible"],
                SeparatorVisibility = SeparatorVisibility.Default
            };
            lvDisponibles.SetDynamicResource(ListView.SeparatorColorProperty, "MenuLineaSeparador");
            lvDisponibles.ItemSelected += ItemSelected;
            lvDisponibles.SetDynamicResource(VisualElement.BackgroundColorProperty, "FondoPrincipal");
            lvDisponibles.ItemTapped += lvDisponibles_ItemTapped;
            stllDisponibles.Children.Add(lvDisponibles);

            lblError1 = new Label
            {
                Text = "No hay alumnos disponibles",
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Gray,
                IsVisible = false
            };
            stllDisponibles.Children.Add(lblError1);
            gridListas.Children.Add(stllDisponibles);

            // No disponibles
            StackLayout stllNoDisponibles = new StackLayout();
            Grid.SetRow(stllNoDisponibles, 1);

            lblNoDisponibles = new Label
            {
                Text = "No disponibles",
                Margin = new Thickness(10, 5, 5, 5),
                FontSize = TamanoTitulo(),
                FontAttributes = FontAttributes.Bold
            };
            lblNoDisponibles.SetDynamicResource(Label.TextColorProperty, "CeldaTitulo");
            stllNoDisponibles.Children.Add(lblNoDisponibles);

            lvNoDisponibles = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.Default,
                ItemTemplate = (DataTemplate)Resources["CeldaNoDisponible"]
            };
            lvNoDisponibles.SetDynamicResource(ListView.SeparatorColorProperty, "MenuLineaSeparador");
            lvNoDisponibles.SetDynamicResource(VisualElement.BackgroundColorProperty, "FondoPrincipal");
            lvNoDisponibles.ItemSelected += ItemSelected;
            stllNoDisponibles.Children.Add(lvNoDisponibles);

            lblError2 = new Label
            {
                Text = "No hay alumnos no disponibles",
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Gray,
                IsVisible = false,
                Margin = new Thickness(0, 0, 0, 15)
            };
            stllNoDisponibles.Children.Add(lblError2);
            gridListas.Children.Add(stllNoDisponibles);

            stllTutor.Children.Add(gridListas);
            contenedor.Children.Add(stllTutor);

            // Vista del alumno
            stllAlumno = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };

            Label lblTutor = new Label
            {
                Text = "Seleccione el tutor",
                Margin = new Thickness(10, 5, 5, 5),
                FontSize = TamanoTitulo(),
                FontAttributes = FontAttributes.Bold
            };
            lblTutor.SetDynamicResource(Label.TextColorProperty, "CeldaTitulo");
            stllAlumno.Children.Add(lblTutor);

            lvTutores = new ListView
            {
                HasUnevenRows = true,
                ItemTemplate = (DataTemplate)Resources["CeldaTutores"],
                SeparatorVisibility = SeparatorVisibility.Default
            };
            lvTutores.SetDynamicResource(ListView.SeparatorColorProperty, "MenuLineaSeparador");
            lvTutores.SetDynamicResource(VisualElement.BackgroundColorProperty, "FondoPrincipal");
            lvTutores.ItemSelected += lvTutores_ItemTapped;
            stllAlumno.Children.Add(lvTutores);

            lblError3 = new Label
            {
                Text = "No hay tutores disponibles",
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Gray,
                IsVisible = false
            };
            stllAlumno.Children.Add(lblError3);

            contenedor.Children.Add(stllAlumno);

            Content = contenedor;
        }

        /// <summary>
        /// Celda de un alumno disponible: foto, nombre, foco verde con su horario, estado y el
        /// switch que lo marca para entregar.
        /// </summary>
        private object CrearCeldaDisponible()
        {
            // The row has three columns: a fixed 60 for the 50-wide photo, the remaining width for
            // the text, and a fixed 50 for the switch.
            Grid grid = new Grid { RowSpacing = 0, Padding = new Thickness(10) };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

            CircleImage foto = new CircleImage
            {
                BorderColor = (Color)BuscarRecurso("ColorGrisFuerte"),
                BorderThickness = 1,
                FillColor = (Color)BuscarRecurso("ColorBlanco"),
                WidthRequest = 50,
                HeightRequest = 50,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            // These binding paths resolve against each item in lvDisponibles, so items need
            // NombreFoto, NombreCompleto, HorarioDescripcion, EstadoDescripcion, SwitchActivado
            // and SwitchVisible.
            foto.SetBinding(Image.SourceProperty, "NombreFoto");
            grid.Children.Add(foto, 0, 0);

            StackLayout datos = new StackLayout { Spacing = 0 };
            Label nombre = new Label { VerticalTextAlignment = TextAlignment.Center };
            nombre.SetBinding(Label.TextProperty, "NombreCompleto");
            nombre.SetDynamicResource(Label.TextColorProperty, "CeldaTitulo");
            datos.Children.Add(nombre);
            StackLayout horario = new StackLayout { Orientation = StackOrientation.Horizontal };
            horario.Children.Add(new Image
            {
                HeightRequest = 10,
                WidthRequest = 10,
                VerticalOptions = LayoutOptions.Center,
                Source = IconoPorPlataforma("focoverde.png", "Recursos/focoverde.png", "focoverde.png")
            });
            Label descripcionHorario = new Label { VerticalTextAlignment = TextAlignment.Center, TextColor = Color.Green };
            descripcionHorario.SetBinding(Label.TextProperty, "HorarioDescripcion");
            horario.Children.Add(descripcionHorario);
            datos.Children.Add(horario);
            Label estado = new Label { VerticalTextAlignment = TextAlignment.Center, TextColor = Color.FromHex("#84888B") };
            estado.SetBinding(Label.TextProperty, "EstadoDescripcion");
            datos.Children.Add(estado);
            grid.Children.Add(datos, 1, 0);

            Switch activa = new Switch { VerticalOptions = LayoutOptions.Start };
            // Toggled is raised whenever IsToggled changes, including when this binding sets it
            // while a cell is bound, so ActivaAlumno also runs without a user tap.
            activa.SetBinding(Switch.IsToggledProperty, "SwitchActivado");
            activa.SetBinding(IsVisibleProperty, "SwitchVisible");
            activa.Toggled += ActivaAlumno;
            grid.Children.Add(activa, 2, 0);

            return new ViewCell { View = grid };
        }

        /// <summary>
        /// Maps the current platform to one of three file paths. For example, on UWP ("x",
        /// "Recursos/x.png", "x.png") yields "Recursos/x.png". Any other platform gets null and
        /// shows no icon.
        /// </summary>
        private static ImageSource IconoPorPlataforma(string android, string uwp, string ios)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return ImageSource.FromFile(android);
                case Device.UWP:
                    return ImageSource.FromFile(uwp);
                case Device.iOS:
                    return ImageSource.FromFile(ios);
                default:
                    return null;
            }
        }

        private static double TamanoTitulo()
        {
            // UWP uses the smaller Micro size and every other platform uses Medium.
            return Device.GetNamedSize(Device.RuntimePlatform == Device.UWP ? NamedSize.Micro : NamedSize.Medium, typeof(Label));
        }

        #endregion
        #region Otros
        #endregion
    }
}
