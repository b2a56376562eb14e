/*
 * Builds in code a list cell for a tutor, with a round 50×50 photo in a 60-unit column and a title
 * label in a column that takes the remaining width. Border and fill colors come from a lookup that
 * tries the page's resources first, then the application's.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
	public partial class EntregarQR : ContentPage
	{
		public EntregarQR ()
		{
			InitializeComponent();
		}

		private ViewCell CrearCeldaTutor ()
		{
			var grid = new Grid
			{
				RowSpacing = 0,
				Padding = new Thickness(10)
			};
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var fotoTutor = new CircleImage
			{
				StyleId = "FotoTutor",
				WidthRequest = 50,
				HeightRequest = 50,
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start,
				BorderColor = BuscarColor("ColorGrisFuerte"),
				BorderThickness = 1f,
				FillColor = BuscarColor("ColorBlanco")
			};
			// Both bindings resolve against the cell's BindingContext, so each item needs Texto1
			// as the image source and Texto2 as the title.
			fotoTutor.SetBinding(Image.SourceProperty, "Texto1");
			Grid.SetRow(fotoTutor, 0);
			Grid.SetColumn(fotoTutor, 0);
			grid.Children.Add(fotoTutor);

			var contenedor = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Spacing = 0,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow(contenedor, 0);
			Grid.SetColumn(contenedor, 1);

			var titulo = new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center
			};
			titulo.SetBinding(Label.TextProperty, "Texto2");
			// As a dynamic resource, the title color follows later changes to "CeldaTitulo".
			titulo.SetDynamicResource(Label.TextColorProperty, "CeldaTitulo");
			contenedor.Children.Add(titulo);

			grid.Children.Add(contenedor);

			return new ViewCell { View = grid };
		}

		private Color BuscarColor (string clave)
		{
			// The page's value wins over the application's for the same key, and a value that
			// isn't a Color is skipped.
			if (Resources != null && Resources.TryGetValue(clave, out var valor) && valor is Color color)
				return color;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(clave, out var valorApp) && valorApp is Color colorApp)
				return colorApp;
			// A key found in neither place gives Color.Default.
			return Color.Default;
		}
	}
}
