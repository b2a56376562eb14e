/*
 * Builds the phone-number row templates for the student and tutor lists from one shared factory.
 * The two differ only in the separator's StyleId and whether the label fills vertical space, and
 * each row binds to the item's Name and TextoColorAccion.
 */
using Xamarin.Forms;

namespace BrataLio.UI
{
	public partial class Entregar_det
	{
		// Renglón de la lista de teléfonos del alumno
		private static DataTemplate PlantillaTelefonoAlumno()
		{
			// Passing true makes the label fill and expand vertically; tutor rows pass false.
			return CrearPlantillaTelefono("bvAlTelefono", true);
		}

		// Renglón de la lista de teléfonos del tutor
		private static DataTemplate PlantillaTelefonoTutor()
		{
			return CrearPlantillaTelefono("bvTutTelefono", false);
		}

		private static DataTemplate CrearPlantillaTelefono(string nombreSeparador, bool expandirTexto)
		{
			// The lambda runs once per created cell, so every row gets its own views.
			return new DataTemplate(() =>
			{
				var margen = new OnPlatform<Thickness>
				{
					Android = new Thickness(20, 0, 0, 0),
					iOS = new Thickness(30, 0, 0, 0),
					WinPhone = new Thickness(60, 0, 0, 0)
				};

				var texto = new Label
				{
					VerticalTextAlignment = TextAlignment.Start,
					FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
				};
				texto.SetBinding(Label.TextProperty, "Name");
				texto.SetBinding(Label.TextColorProperty, "TextoColorAccion");
				if (expandirTexto)
				{
					texto.VerticalOptions = LayoutOptions.FillAndExpand;
				}

				var separador = new BoxView
				{
					HeightRequest = 1,
					StyleId = nombreSeparador
				};
				// The separator takes the same bound colour as the text.
				separador.SetBinding(BoxView.ColorProperty, "TextoColorAccion");

				// Because the stack is horizontal, the one-unit-high separator sits beside the
				// label rather than under it.
				var renglon = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Spacing = 0,
					Margin = margen,
					Children = { texto, separador }
				};

				return new ViewCell
				{
					View = new StackLayout
					{
						Orientation = StackOrientation.Vertical,
						Children = { renglon }
					}
				};
			});
		}
	}
}
