/*
 * Builds in code a page that shows a student and a tutor, each with a bound photo, three bound
 * name labels, a phone heading, a "no phones" label, a hidden toggle row and a hidden panel
 * holding a phone list. Text and photos come from the page's binding context, and all sections are
 * stacked in one ScrollView.
 */
using Xamarin.Forms;
using ImageCircle.Forms.Plugin.Abstractions;

namespace BrataLio.UI
{
    public partial class Entregar_det : ContentPage
    {
        private StackLayout StackPersona;
        private CircleImage FotoAlu;
        private Label AluApellidoPaterno;
        private Label AluApellidoMaterno;
        private Label AluNombre;
        private StackLayout stllTelefonosAlumno;
        private Label lbllSTelefonoAlumno;
        private Button btnTelAlumnos;
        private Label laAluTels;
        private StackLayout lvTelAlumnos;
        private Label laAlSinTelefonos;
        private ListView gvAlumno;
        private CircleImage FotoTut;
        private Label TutApellidoPaterno;
        private Label TutApellidoMaterno;
        private Label TutNombre;
        private StackLayout stllTelefonosTutor;
        private Label lbllSTelefonoTutor;
        private Button btnTelTutor;
        private Label laTutTels;
        private StackLayout lvTelTutor;
        private Label laTutSinTelefonos;
        private ListView gvTutor;

        /// <summary>
        /// Picks the argument for the running platform and returns default(T) on any other
        /// platform, so a Thickness becomes zero margins there.
        /// </summary>
        private static T PorPlataforma<T>(T android, T ios, T winPhone)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return android;
                case Device.iOS:
                    return ios;
                case "WinPhone":
                    return winPhone;
                default:
                    return default(T);
            }
        }

        /// <summary>
        /// Assigns every field above, so code that uses those controls must run after this method.
        /// </summary>
        private void InitializeComponent()
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            SetDynamicResource(BackgroundColorProperty, "FondoPrincipal");

            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, "");

            StackPersona = new StackLayout { StyleId = "StackPersona" };
            StackPersona.HorizontalOptions = LayoutOptions.FillAndExpand;
            StackPersona.Spacing = 0;

            //Alumno
            StackLayout stack = new StackLayout();
            stack.Orientation = StackOrientation.Vertical;
            stack.WidthRequest = -1;
            stack.HorizontalOptions = LayoutOptions.FillAndExpand;
            stack.SetDynamicResource(BackgroundColorProperty, "FondoSecundario");
            stack.Padding = new Thickness(0, 0, 0, 0);
            stack.Spacing = 0;

            FotoAlu = new CircleImage()
            {
                StyleId = "FotoAlu",
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BorderColor = (Color)Application.Current.Resources["ColorGrisFuerte"],
                BorderThickness = 1,
                FillColor = (Color)Application.Current.Resources["ColorBlanco"],
                WidthRequest = 90,
                HeightRequest = 90,
                Margin = PorPlataforma(new Thickness(0, 10, 0, 0), new Thickness(0, 20, 0, 0), new Thickness(0, 20, 0, 0))
            };
            FotoAlu.SetBinding(Image.SourceProperty, "FotoPath");
            stack.Children.Add(FotoAlu);

            StackLayout ls = new StackLayout();
            ls.HeightRequest = -1;
            ls.Orientation = StackOrientation.Horizontal;
            ls.WidthRequest = -1;
            ls.HorizontalOptions = LayoutOptions.Center;
            ls.VerticalOptions = LayoutOptions.Center;
            ls.Padding = 0;
            ls.Margin = PorPlataforma(new Thickness(5, 0, 0, 0), new Thickness(5, 0, 0, 0), new Thickness(20, 0, 0, 0));

            AluApellidoPaterno = new Label()
            {
                StyleId = "AluApellidoPaterno",
                TextColor = (Color)Application.Current.Resources["ColorAzulClaro"],
                FontAttributes = FontAttributes.Bold,
                Font = (Font)new FontTypeConverter().ConvertFromInvariantString("Medium")
            };
            AluApellidoPaterno.SetBinding(Label.TextProperty, "AlumnoApePat");
            ls.Children.Add(AluApellidoPaterno);

            AluApellidoMaterno = new Label()
            {
                StyleId = "AluApellidoMaterno",
                TextColor = (Color)Application.Current.Resources["ColorAzulClaro"],
                FontAttributes = FontAttributes.Bold,
                Font = (Font)new FontTypeConverter().ConvertFromInvariantString("Medium")
            };
            AluApellidoMaterno.SetBinding(Label.TextProperty, "AlumnoApeMat");
            ls.Children.Add(AluApellidoMaterno);

            AluNombre = new Label()
            {
                StyleId = "AluNombre",
                TextColor = (Color)Application.Current.Resources["ColorAzulClaro"],
                FontAttributes = FontAttributes.Bold,
                Font = (Font)new FontTypeConverter().ConvertFromInvariantString("Medium")
            };
            AluNombre.SetBinding(Label.TextProperty, "AlumnoNombre");
            ls.Children.Add(AluNombre);

            stack.Children.Add(ls);

            Label lb = new Label();
            lb.Text = "Alumno";
            lb.HeightRequest = -1;
            lb.HorizontalOptions = LayoutOptions.Center;
            lb.TextColor = (Color)Application.Current.Resources["ColorGrisFuerte"];
            lb.FontAttributes = FontAttributes.Bold;
            lb.Font = (Font)new FontTypeConverter().ConvertFromInvariantString("Medium");
            lb.Margin = PorPlataforma(new Thickness(0, 0, 0, 5), new Thickness(0, 0, 0, 10), new Thickness(0, 0, 0, 10));
            stack.Children.Add(lb);
            StackPersona.Children.Add(stack);

            //Titulo
            stllTelefonosAlumno = new StackLayout { StyleId = "stllTelefonosAlumno" };
            stllTelefonosAlumno.Margin = new Thickness(5, 5, 5, 10);
            lb = new Label();
            lb.Text = "Teléfonos";
            lb.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            lb.Font = (Font)new FontTypeConverter().ConvertFromInvariantString("Bold");
            lb.SetDynamicResource(Label.TextColorProperty, "CeldaSubtitulo");
            lb.Margin = new Thickness(5, 5, 0, 5);
            stllTelefonosAlumno.Children.Add(lb);
            StackPersona.Children.Add(stllTelefonosAlumno);

            //No hay telefonos
            lbllSTelefonoAlumno = new Label { StyleId = "lbllSTelefonoAlumno" };
            lbllSTelefonoAlumno.Text = "No hay teléfonos registrados";
            lbllSTelefonoAlumno.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            lbllSTelefonoAlumno.HorizontalTextAlignment = TextAlignment.Center;
            lbllSTelefonoAlumno.TextColor = (Color)Application.Current.Resources["ColorGrisFuerte"];
            lbllSTelefonoAlumno.Margin = new Thickness(5, 20, 0, 20);
            StackPersona.Children.Add(lbllSTelefonoAlumno);

            stack = new StackLayout();
            stack.Orientation = StackOrientation.Horizontal;
            stack.IsVisible = false;
            stack.HorizontalOptions = LayoutOptions.FillAndExpand;
            stack.BackgroundColor = (Color)Application.Current.Resources["ColorBlanco"];

            btnTelAlumnos = new Button { StyleId = "btnTelAlumnos" };
            btnTelAlumnos.BackgroundColor = (Color)Application.Current.Resources["ColorBlanco"];
            btnTelAlumnos.BorderColor = Color.Transparent;
            btnTelAlumnos.BorderWidth = 0;
            btnTelAlumnos.Clicked += VerLvAlumnos;
            btnTelAlumnos.IsVisible = false;
            stack.Children.Add(btnTelAlumnos);

            laAluTels = new Label { StyleId = "laAluTels" };
            laAluTels.Text = "Teléfonos";
            laAluTels.VerticalTextAlignment = TextAlignment.Center;
            laAluTels.HorizontalOptions = LayoutOptions.FillAndExpand;
            laAluTels.TextColor = (Color)Application.Current.Resources["ColorGrisOscuro"];
            laAluTels.Font = PorPlataforma(
                (Font)new FontTypeConverter().ConvertFromInvariantString("Medium"),
                (Font)new FontTypeConverter().ConvertFromInvariantString("Medium"),
                (Font)new FontTypeConverter().ConvertFromInvariantString("Small"));
            laAluTels.Margin = PorPlataforma(new Thickness(10, 0, 0, 0), new Thickness(20, 0, 0, 0), new Thickness(20, 0, 0, 0));
            stack.Children.Add(laAluTels);
            StackPersona.Children.Add(stack);

            lvTelAlumnos = new StackLayout { StyleId = "lvTelAlumnos" };
            lvTelAlumnos.IsVisible = false;
            lvTelAlumnos.BackgroundColor = (Color)Application.Current.Resources["ColorBlanco"];

            laAlSinTelefonos = new Label { StyleId = "laAlSinTelefonos" };
            laAlSinTelefonos.VerticalTextAlignment = TextAlignment.Center;
            laAlSinTelefonos.HorizontalOptions = LayoutOptions.Center;
            laAlSinTelefonos.VerticalOptions = LayoutOptions.FillAndExpand;
            laAlSinTelefonos.HorizontalTextAlignment = TextAlignment.Center;
            laAlSinTelefonos.TextColor = (Color)Application.Current.Resources["ColorGrisOscuro"];
            laAlSinTelefonos.Font = (Font)new FontTypeConverter().ConvertFromInvariantString("Small");
            lvTelAlumnos.Children.Add(laAlSinTelefonos);

            //gvAlumno
            gvAlumno = new ListView { StyleId = "gvAlumno" };
            gvAlumno.SeparatorColor = Color.Transparent;
            gvAlumno.IsGroupingEnabled = false;
            gvAlumno.HasUnevenRows = true;
            gvAlumno.ItemSelected += gvAlumno_ItemSelected;
            gvAlumno.BackgroundColor = Color.Transparent;
            gvAlumno.SeparatorVisibility = SeparatorVisibility.None;

            gvAlumno.ItemTemplate = PlantillaTelefonoAlumno();
            lvTelAlumnos.Children.Add(gvAlumno);
            StackPersona.Children.Add(lvTelAlumnos);

            //Tutor
            stack = new StackLayout();
            stack.Orientation = StackOrientation.Vertical;
            stack.HorizontalOptions = LayoutOptions.FillAndExpand;
            stack.SetDynamicResource(BackgroundColorProperty, "FondoSecundario");
            stack.Spacing = 0;
            stack.Padding = 0;

            FotoTut = new CircleImage()
            {
                StyleId = "FotoTut",
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BorderColor = (Color)Application.Current.Resources["ColorGrisFuerte"],
                BorderThickness = 1,
                FillColor = (Color)Application.Current.Resources["ColorBlanco"],
                WidthRequest = 90,
                HeightRequest = 90,
                Margin = PorPlataforma(new Thickness(0, 10, 0, 0), new Thickness(0, 20, 0, 0), new Thickness(0, 20, 0, 0))
            };
            FotoTut.SetBinding(Image.SourceProperty, "RutFotoTutor");
            stack.Children.Add(FotoTut);

            ls = new StackLayout();
            ls.Orientation = StackOrientation.Horizontal;
            ls.WidthRequest = -1;
            ls.HorizontalOptions = LayoutOptions.Center;
            ls.VerticalOptions = LayoutOptions.Center;
            ls.Margin = PorPlataforma(new Thickness(5, 0, 0, 0), new Thickness(5, 0, 0, 0), new Thickness(20, 0, 0, 0));

            TutApellidoPaterno = new Label()
            {
                StyleId = "TutApellidoPaterno",
                TextColor = (Color)Application.Current.Resources["ColorAzulClaro"],
                FontAttributes = FontAttributes.Bold,
                Font = (Font)new FontTypeConverter().ConvertFromInvariantString("Medium")
            };
            TutApellidoPaterno.SetBinding(Label.TextProperty, "TutorApePat");
            ls.Children.Add(TutApellidoPaterno);

            TutApellidoMaterno = new Label()
            {
                StyleId = "TutApellidoMaterno",
                TextColor = (Color)Application.Current.Resources["ColorAzulClaro"],
                FontAttributes = FontAttributes.Bold,
                Font = (Font)new FontTypeConverter().ConvertFromInvariantString("Medium")
            };
            TutApellidoMaterno.SetBinding(Label.TextProperty, "TutorApeMat");
            ls.Children.Add(TutApellidoMaterno);

            TutNombre = new Label()
            {
                StyleId = "TutNombre",
                TextColor = (Color)Application.Current.Resources["ColorAzulClaro"],
                FontAttributes = FontAttributes.Bold,
                Font = (Font)new FontTypeConverter().ConvertFromInvariantString("Medium")
            };
            TutNombre.SetBinding(Label.TextProperty, "TutorNombre");
            ls.Children.Add(TutNombre);

            stack.Children.Add(ls);

            lb = new Label();
            lb.Text = "Tutor";
            lb.HorizontalOptions = LayoutOptions.Center;
            lb.TextColor = (Color)Application.Current.Resources["ColorGrisFuerte"];
            lb.FontAttributes = FontAttributes.Bold;
            lb.Font = (Font)new FontTypeConverter().ConvertFromInvariantString("Medium");
            lb.Margin = PorPlataforma(new Thickness(0, 0, 0, 5), new Thickness(0, 0, 0, 10), new Thickness(0, 0, 0, 10));
            stack.Children.Add(lb);
            StackPersona.Children.Add(stack);

            //Titulo
            stllTelefonosTutor = new StackLayout { StyleId = "stllTelefonosTutor" };
            stllTelefonosTutor.Margin = new Thickness(5);
            lb = new Label();
            lb.Text = "Teléfonos";
            lb.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            lb.Font = (Font)new FontTypeConverter().ConvertFromInvariantString("Bold");
            lb.SetDynamicResource(Label.TextColorProperty, "CeldaSubtitulo");
            lb.Margin = new Thickness(5, 5, 0, 5);
            stllTelefonosTutor.Children.Add(lb);
            StackPersona.Children.Add(stllTelefonosTutor);

            //No hay telefonos
            lbllSTelefonoTutor = new Label { StyleId = "lbllSTelefonoTutor" };
            lbllSTelefonoTutor.Text = "No hay teléfonos registrados";
            lbllSTelefonoTutor.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            lbllSTelefonoTutor.HorizontalTextAlignment = TextAlignment.Center;
            lbllSTelefonoTutor.TextColor = (Color)Application.Current.Resources["ColorGrisFuerte"];
            lbllSTelefonoTutor.Margin = new Thickness(5, 20, 0, 20);
            StackPersona.Children.Add(lbllSTelefonoTutor);

            stack = new StackLayout();
            stack.Orientation = StackOrientation.Horizontal;
            stack.IsVisible = false;
            stack.HorizontalOptions = LayoutOptions.FillAndExpand;
            stack.BackgroundColor = (Color)Application.Current.Resources["ColorBlanco"];

            btnTelTutor = new Button { StyleId = "btnTelTutor" };
            btnTelTutor.BackgroundColor = (Color)Application.Current.Resources["ColorBlanco"];
            btnTelTutor.BorderColor = Color.Transparent;
            btnTelTutor.BorderWidth = 0;
            btnTelTutor.Clicked += VerLvTutor2;
            btnTelTutor.IsVisible = false;
            stack.Children.Add(btnTelTutor);

            laTutTels = new Label { StyleId = "laTutTels" };
            laTutTels.Text = "Teléfonos";
            laTutTels.VerticalTextAlignment = TextAlignment.Center;
            laTutTels.HorizontalOptions = LayoutOptions.FillAndExpand;
            laTutTels.TextColor = (Color)Application.Current.Resources["ColorGrisOscuro"];
            laTutTels.Font = PorPlataforma(
                (Font)new FontTypeConverter().ConvertFromInvariantString("Medium"),
                (Font)new FontTypeConverter().ConvertFromInvariantString("Medium"),
                (Font)new FontTypeConverter().ConvertFromInvariantString("Small"));
            laTutTels.Margin = PorPlataforma(new Thickness(10, 0, 0, 0), new Thickness(20, 0, 0, 0), new Thickness(20, 0, 0, 0));
            stack.Children.Add(laTutTels);
            StackPersona.Children.Add(stack);

            //lvTelTutor
            lvTelTutor = new StackLayout { StyleId = "lvTelTutor" };
            lvTelTutor.IsVisible = false;
            lvTelTutor.BackgroundColor = (Color)Application.Current.Resources["ColorBlanco"];

            laTutSinTelefonos = new Label { StyleId = "laTutSinTelefonos" };
            laTutSinTelefonos.VerticalTextAlignment = TextAlignment.Center;
            laTutSinTelefonos.HorizontalOptions = LayoutOptions.Center;
            laTutSinTelefonos.VerticalOptions = LayoutOptions.FillAndExpand;
            laTutSinTelefonos.HorizontalTextAlignment = TextAlignment.Center;
            laTutSinTelefonos.IsVisible = false;
            laTutSinTelefonos.TextColor = (Color)Application.Current.Resources["ColorGrisOscuro"];
            laTutSinTelefonos.Font = (Font)new FontTypeConverter().ConvertFromInvariantString("Small");
            lvTelTutor.Children.Add(laTutSinTelefonos);

            //gvTutor
            gvTutor = new ListView { StyleId = "gvTutor" };
            gvTutor.HasUnevenRows = true;
            gvTutor.SeparatorColor = Color.Transparent;
            gvTutor.ItemSelected += gvTutor_ItemSelected;
            gvTutor.BackgroundColor = Color.Transparent;

            gvTutor.ItemTemplate = PlantillaTelefonoTutor();
            lvTelTutor.Children.Add(gvTutor);
            StackPersona.Children.Add(lvTelTutor);

            Content = new ScrollView { Content = StackPersona };
        }
    }
}
