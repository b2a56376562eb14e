/*
 * Builds the "Mis datos" page in code: a person list and a scrollable detail view share one grid
 * cell, both start hidden, as do the domicile, phone and web-service sections.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BrataLio.UI
{
    public partial class MisDatos : ContentPage
    {
        Grid TPersonas, TTDatos;
        ListView lvPersonasTutor;
        ScrollView SVCuestionario;
        CircleImage imgPersona;
        Label Nombre, Edad, FechaNacimiento, LugarNacimiento, CURP, Calle, Colonia, Ciudad;
        StackLayout lyInformacionPersona, stllCodigo, stllDomicilio, stllTelefonos, stllServiciosWeb;

        private void InitializeComponent()
        {
            var recursos = new ResourceDictionary();

            var personasTutorTemplateB = CrearPlantillaPersona();
            recursos.Add("PersonasTutorTemplateB", personasTutorTemplateB);

            Resources = recursos;
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            SetDynamicResource(BackgroundColorProperty, "FondoPrincipal");
            Title = "Mis datos";
            NavigationPage.SetBackButtonTitle(this, "");

            var iconoCorreo = new OnPlatform<FileImageSource>();
            iconoCorreo.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = "correo" });
            iconoCorreo.Platforms.Add(new On { Platform = new List<string> { "UWP" }, Value = "Recursos/correo.png" });
            iconoCorreo.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "correo.png" });

            var enviarCorreo = new ToolbarItem
            {
                Text = "Enviar a correo",
                IconImageSource = iconoCorreo
            };
            enviarCorreo.Clicked += EnviarCorreos;
            ToolbarItems.Add(enviarCorreo);

            Label CrearTitulo(string texto, Thickness margen)
            {
                var titulo = new Label
                {
                    Text = texto,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    FontAttributes = FontAttributes.Bold,
                    Margin = margen
                };
                titulo.SetDynamicResource(Label.TextColorProperty, "MenuTitulo");
                return titulo;
            }

            Label CrearDato()
            {
                var dato = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    FontSize = new OnIdiom<double> { Phone = 16, Tablet = 18, Desktop = 18 }
                };
                dato.SetDynamicResource(Label.TextColorProperty, "MenuSubtitulo");
                return dato;
            }

            BoxView CrearSeparador()
            {
                var separador = new BoxView
                {
                    WidthRequest = 1,
                    HeightRequest = 0.5,
                    Margin = new Thickness(0, 0, 0, 5),
                    IsVisible = true
                };
                separador.SetDynamicResource(BoxView.ColorProperty, "MenuLineaSeparador");
                return separador;
            }

            var contenido = new Grid();
            contenido.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            contenido.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            //Lista de personas
            TPersonas = new Grid
            {
                RowSpacing = 0,
                IsVisible = false
            };
            Grid.SetRow(TPersonas, 0);
            Grid.SetColumn(TPersonas, 0);
            TPersonas.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            TPersonas.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            lvPersonasTutor = new ListView
            {
                HasUnevenRows = true,
                SeparatorColor = Color.White,
                ItemTemplate = personasTutorTemplateB,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };
            Grid.SetRow(lvPersonasTutor, 1);
            lvPersonasTutor.SetDynamicResource(BackgroundColorProperty, "FondoPrincipal");
            lvPersonasTutor.ItemSelected += Personas_ItemSelected;
            TPersonas.Children.Add(lvPersonasTutor);
            contenido.Children.Add(TPersonas);

            //Datos de la persona
            SVCuestionario = new ScrollView { IsVisible = false };
            Grid.SetRow(SVCuestionario, 0);
            Grid.SetColumn(SVCuestionario, 0);

            TTDatos = new Grid();
            TTDatos.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            TTDatos.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var encabezado = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#EFEEF3"),
                Padding = new Thickness(10)
            };
            Grid.SetRow(encabezado, 0);
            Grid.SetColumn(encabezado, 0);

            var fotoUsuario = new OnPlatform<FileImageSource>();
            fotoUsuario.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = "usuario.png" });
            fotoUsuario.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "usuario.png" });
            fotoUsuario.Platforms.Add(new On { Platform = new List<string> { "UWP" }, Value = "Recursos/usuario.png" });

            imgPersona = new CircleImage
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BorderThickness = 1,
                FillColor = (Color)Application.Current.Resources["ColorBlanco"],
                WidthRequest = new OnPlatform<double> { iOS = 80, Android = 80, WinPhone = 100 },
                HeightRequest = new OnPlatform<double> { iOS = 80, Android = 80, WinPhone = 100 },
                Source = fotoUsuario
            };
            imgPersona.SetDynamicResource(CircleImage.BorderColorProperty, "MenuUsuario");
            encabezado.Children.Add(imgPersona);

            Nombre = new Label
            {
                TextColor = (Color)Application.Current.Resources["ColorAzul"],
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = new OnIdiom<double> { Phone = 16, Tablet = 18, Desktop = 18 }
            };
            encabezado.Children.Add(Nombre);
            TTDatos.Children.Add(encabezado);

            lyInformacionPersona = new StackLayout
            {
                Padding = new Thickness(10),
                HeightRequest = -1
            };
            Grid.SetRow(lyInformacionPersona, 1);
            lyInformacionPersona.SetDynamicResource(BackgroundColorProperty, "FondoPrincipal");

            stllCodigo = new StackLayout();
            lyInformacionPersona.Children.Add(stllCodigo);

            //Información
            var informacion = new StackLayout { Margin = new Thickness(5) };
            var tituloInformacion = CrearTitulo("Información", new Thickness(0, 10, 0, 10));
            tituloInformacion.FontSize = new OnIdiom<double> { Phone = 16, Tablet = 18, Desktop = 18 };
            informacion.Children.Add(tituloInformacion);
            Edad = CrearDato();
            informacion.Children.Add(Edad);
            FechaNacimiento = CrearDato();
            informacion.Children.Add(FechaNacimiento);
            LugarNacimiento = CrearDato();
            informacion.Children.Add(LugarNacimiento);
            CURP = CrearDato();
            informacion.Children.Add(CURP);
            lyInformacionPersona.Children.Add(informacion);

            //Domicilio
            stllDomicilio = new StackLayout
            {
                Margin = new Thickness(5),
                IsVisible = false
            };
            stllDomicilio.Children.Add(CrearSeparador());
            var tituloDomicilio = CrearTitulo("Domicilio", new Thickness(0, 5, 0, 10));
            tituloDomicilio.FontSize = new OnIdiom<double> { Phone = 16, Tablet = 18, Desktop = 18 };
            stllDomicilio.Children.Add(tituloDomicilio);
            Calle = CrearDato();
            stllDomicilio.Children.Add(Calle);
            Colonia = CrearDato();
            stllDomicilio.Children.Add(Colonia);
            Ciudad = CrearDato();
            stllDomicilio.Children.Add(Ciudad);
            lyInformacionPersona.Children.Add(stllDomicilio);

            //Teléfonos
            stllTelefonos = new StackLayout
            {
                Margin = new Thickness(5),
                IsVisible = false
            };
            stllTelefonos.Children.Add(CrearSeparador());
            stllTelefonos.Children.Add(CrearTitulo("Teléfonos", new Thickness(0, 5, 0, 10)));
            lyInformacionPersona.Children.Add(stllTelefonos);

            //Servicios web
            stllServiciosWeb = new StackLayout
            {
                Margin = new Thickness(5),
                IsVisible = false
            };
            stllServiciosWeb.Children.Add(CrearSeparador());
            stllServiciosWeb.Children.Add(CrearTitulo("Servicios Web", new Thickness(0, 5, 0, 10)));
            lyInformacionPersona.Children.Add(stllServiciosWeb);

            TTDatos.Children.Add(lyInformacionPersona);
            SVCuestionario.Content = TTDatos;
            contenido.Children.Add(SVCuestionario);

            Content = contenido;
        }
    }
}
