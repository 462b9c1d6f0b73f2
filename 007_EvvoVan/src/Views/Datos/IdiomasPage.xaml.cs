using EvvoVan.Models;
using EvvoVan.Helpers;
using EvvoVan.ViewModels.MisDatos;
using DevExpress.Maui.Controls;
#if IOS
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
#endif

namespace EvvoVan.Views.Datos;

[XamlFilePath("Views\\Datos\\IdiomasPage.xaml")]
public partial class IdiomasPage : ContentPage
{
    IdiomasViewModel viewModel;
    CollectionView listIdiomasiOS;
    DevExpress.Maui.CollectionView.DXCollectionView listIdiomasAndroid;
    SimpleButton btnNuevoIdioma;

    public IdiomasPage(IdiomasViewModel viewModel){
        InitializeComponent();
        this.Title = "Idiomas";
        BindingContext = this.viewModel = viewModel;
        // One list per platform, as in EstudiosPage: the other platform's list stays hidden.
        View listaOculta = DeviceInfo.Current.Platform == DevicePlatform.iOS ? listIdiomasAndroid : listIdiomasiOS;
        listaOculta.RemoveBinding(VisualElement.IsVisibleProperty);
        listaOculta.IsVisible = false;
        #if IOS
			On<iOS>().SetUseSafeArea(true);
		#endif
    }

    /// <summary>
    /// Reloads the list on every appearance, so a language saved or deleted on ActIdiomasPage
    /// shows on return, and closes the loading popup the profile page left open.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        try
        {
            viewModel.CargaDatos();
            if (App.miMainPage.popup != null)
            {
                _ = App.miMainPage.popup.CloseAsync();
                App.miMainPage.popup = null;
            }
        }
        catch (Exception)
        {
        }
    }

    private async void btnNuevoIdioma_Clicked(object sender, EventArgs e)
    {
        try
        {
            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActIdiomas.PageRoute, new Dictionary<string, object> { { "NUEVO", "S" } }, true, false);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Every card shares this handler; the card's item is the language to edit.
    /// </summary>
    private void btnModificarIdioma_Clicked(object sender, EventArgs e)
    {
        viewModel.AbrirIdiomaCommand.Execute(((BindableObject)sender).BindingContext as Idioma);
    }

    private DataTemplate CrearPlantillaIdioma()
    {
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(new GridLength(10)),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(new GridLength(2)),
                    new RowDefinition(GridLength.Star)
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(new GridLength(40)),
                    new ColumnDefinition(GridLength.Star)
                },
                Padding = new Thickness(3),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var icono = new Image
            {
                Source = ImageSource.FromFile("language_primary.png"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 30,
                WidthRequest = 30
            };
            Grid.SetRow(icono, 0);
            Grid.SetColumn(icono, 0);
            Grid.SetRowSpan(icono, 2);
            grid.Children.Add(icono);

            var nombre = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 12,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextTransform = TextTransform.Uppercase,
                MaxLines = 1
            };
            nombre.SetValue(Label.TextColorProperty, ObtenerRecurso("Secondary"));
            nombre.SetBinding(Label.TextProperty, new Binding("NombreIdioma"));
            Grid.SetRow(nombre, 0);
            Grid.SetColumn(nombre, 1);
            grid.Children.Add(nombre);

            var titulos = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 11,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1
            };
            titulos.SetValue(Label.TextColorProperty, ObtenerRecurso("Blue100Accent"));
            titulos.SetBinding(Label.TextProperty, new Binding("Titulos"));
            Grid.SetRow(titulos, 1);
            Grid.SetColumn(titulos, 1);
            grid.Children.Add(titulos);

            var nivelesHablaEscribe = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(nivelesHablaEscribe, 3);
            Grid.SetColumnSpan(nivelesHablaEscribe, 2);
            nivelesHablaEscribe.Children.Add(CrearEtiquetaNivel("Habla: {0}", "NivelHabla", new Thickness(0)));
            nivelesHablaEscribe.Children.Add(CrearEtiquetaNivel("Escribe: {0}", "NivelEscribe", new Thickness(0)));
            grid.Children.Add(nivelesHablaEscribe);

            var nivelesTraduceLee = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(nivelesTraduceLee, 4);
            Grid.SetColumnSpan(nivelesTraduceLee, 2);
            nivelesTraduceLee.Children.Add(CrearEtiquetaNivel("Traduce: {0}", "NivelTraduce", new Thickness(0, -5, 0, 0)));
            nivelesTraduceLee.Children.Add(CrearEtiquetaNivel("Lee: {0}", "NivelLee", new Thickness(0, -5, 0, 0)));
            grid.Children.Add(nivelesTraduceLee);

            var distintivos = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(distintivos, 6);
            Grid.SetColumnSpan(distintivos, 2);
            distintivos.Children.Add(CrearDistintivo("Bilingue", "¡Es Bilingüe!"));
            distintivos.Children.Add(CrearDistintivo("Nativo", "¡Es Nativo!"));
            grid.Children.Add(distintivos);

            var boton = new SimpleButton
            {
                CornerRadius = new CornerRadius(10),
                Padding = new Thickness(10),
                VerticalOptions = LayoutOptions.FillAndExpand,
                MinimumHeightRequest = 140,
                Content = grid
            };
            boton.Clicked += btnModificarIdioma_Clicked;

            var marco = new Frame
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Content = boton
            };
            marco.SetValue(VisualElement.StyleProperty, ObtenerRecurso("cardButtonStyle"));

            var contenedor = new VerticalStackLayout
            {
                Padding = new Thickness(5),
                Margin = new Thickness(5, 5, 5, 0)
            };
            contenedor.Children.Add(marco);
            return contenedor;
        });
    }

    private Label CrearEtiquetaNivel(string formato, string ruta, Thickness margen)
    {
        var etiqueta = new Label
        {
            HorizontalOptions = LayoutOptions.StartAndExpand,
            VerticalOptions = LayoutOptions.Start,
            HorizontalTextAlignment = TextAlignment.Start,
            FontSize = 11,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            Margin = margen,
            MaxLines = 1
        };
        etiqueta.SetValue(Label.TextColorProperty, ObtenerRecurso("Blue100Accent"));
        etiqueta.SetBinding(Label.TextProperty, new Binding(ruta, stringFormat: formato));
        return etiqueta;
    }

    private HorizontalStackLayout CrearDistintivo(string rutaVisible, string texto)
    {
        var distintivo = new HorizontalStackLayout
        {
            HorizontalOptions = LayoutOptions.StartAndExpand
        };
        distintivo.SetBinding(VisualElement.IsVisibleProperty, new Binding(rutaVisible));

        distintivo.Children.Add(new Image
        {
            Source = ImageSource.FromFile("mode.png"),
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(0, 0, 5, 0),
            HeightRequest = 12,
            WidthRequest = 12
        });

        var etiqueta = new Label
        {
            Text = texto,
            HorizontalOptions = LayoutOptions.StartAndExpand,
            VerticalOptions = LayoutOptions.Center,
            FontSize = 11
        };
        etiqueta.SetValue(Label.TextColorProperty, ObtenerRecurso("Secondary"));
        distintivo.Children.Add(etiqueta);
        return distintivo;
    }

    private object ObtenerRecurso(string clave)
    {
        if (Resources.TryGetValue(clave, out var valor))
            return valor;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(clave, out valor))
            return valor;
        return null;
    }
}
