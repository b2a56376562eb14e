/*
 * Builds, in code, the row template for a list: each row shows one bound text on the left and a
 * fixed 20 by 20 arrow image in a narrow right column.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
    public partial class MisDatos : ContentPage
    {
        private DataTemplate CrearPlantillaPersona()
        {
            // The factory runs again for every cell the template creates, so no view is shared
            // between rows.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    Padding = new Thickness(0, 10, 0, 10)
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // Text takes the leftover width, and the image column stays 80 units wide at any
                // screen width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var texto = new Label
                {
                    Margin = new Thickness(0, 3, 0, 0),
                    Padding = new Thickness(10),
                    FontSize = new OnIdiom<double> { Phone = 14, Tablet = 16, Desktop = 16 }
                };
                // Reads Texto1 from each row's binding context item.
                texto.SetBinding(Label.TextProperty, "Texto1");
                // Dynamic resource, so a later change to CeldaTitulo recolors rows already on
                // screen.
                texto.SetDynamicResource(Label.TextColorProperty, "CeldaTitulo");
                grid.Children.Add(texto, 0, 0);

                var siguiente = new Image
                {
                    Source = "light_siguiente.png",
                    WidthRequest = 20,
                    HeightRequest = 20
                };
                grid.Children.Add(siguiente, 1, 0);

                // Wrapped in a ViewCell so a list can host the grid as a row.
                return new ViewCell { View = grid };
            });
        }
    }
}
