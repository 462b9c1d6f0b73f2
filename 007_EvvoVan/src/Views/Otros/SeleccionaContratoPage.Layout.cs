/*
 * Builds the contract-selection page in code: a loading popup tied to IsBusy, a header, and two
 * contract lists that hide while an empty-state card shows whenever NoHayDatos is true.
 */
using EvvoVan.ViewModels.Otros;
using CommunityToolkit.Maui.Converters;
using DevExpress.Maui.CollectionView;
using DevExpress.Maui.Controls;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SkiaSharp.Extended.UI.Controls;
using SkiaSharp.Extended.UI.Controls.Converters;


namespace EvvoVan.Views.Otros
{
    public partial class SeleccionaContratoPage : ContentPage, IQueryAttributable
    {
        private DXPopup popUpCargando;
        private CollectionView collectionViewiOS;
        /// <summary>
        /// Both lists are added to the page together, and only NoHayDatos sets their visibility.
        /// </summary>
        private DXCollectionView collectionViewAndroid;

        private void InitializeComponent()
        {
            Title = "Contrato de Trabajo";

            var contenedor = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Popup de carga
            popUpCargando = new DXPopup
            {
                CloseOnScrimTap = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = new CornerRadius(20),
                BackgroundColor = Colors.White,
                VerticalAlignment = PopupVerticalAlignment.Bottom,
                AllowScrim = true,
                AllowShadow = true,
                Margin = new Thickness(10)
            };
            popUpCargando.SetBinding(DXPopup.IsOpenProperty, "IsBusy");
            popUpCargando.Closing += popUpCargando_Closing;

            var contenidoCargando = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(10),
                Padding = new Thickness(10)
            };

            var animacionCargando = new SKLottieView
            {
                RepeatCount = -1,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Source = (SKLottieImageSource)new SKLottieImageSourceConverter().ConvertFromInvariantString("uploading.json"),
                HeightRequest = 100,
                WidthRequest = 100,
                Margin = new Thickness(10, -10, 10, 0)
            };
            Grid.SetColumn(animacionCargando, 0);
            Grid.SetColumnSpan(animacionCargando, 2);
            contenidoCargando.Children.Add(animacionCargando);

            contenidoCargando.Children.Add(new Label
            {
                TextColor = (Color)Application.Current.Resources["Secondary"],
                Margin = new Thickness(5, -15, 5, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                FontFamily = "RobotoLight",
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1,
                Text = "Un segundo..."
            });

            popUpCargando.Content = contenidoCargando;
            contenedor.Children.Add(popUpCargando);

            // Encabezado
            var encabezado = new Frame
            {
                BackgroundColor = (Color)Application.Current.Resources["Primary"],
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 90,
                CornerRadius = 20f,
                Margin = new Thickness(-5, -10, -2, 0)
            };

            var textosEncabezado = new VerticalStackLayout();

            var tituloEncabezado = new Label
            {
                Text = "Selecciona tu contrato",
                TextColor = Colors.White,
                FontSize = 18,
                FontFamily = "RobotoBold",
                HorizontalOptions = LayoutOptions.Center
            };
            tituloEncabezado.Loaded += Label_Loaded;
            textosEncabezado.Children.Add(tituloEncabezado);

            textosEncabezado.Children.Add(new Label
            {
                Text = "¿En dónde estás trabajando actualmente?",
                TextColor = Colors.White,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Center
            });

            encabezado.Content = textosEncabezado;
            contenedor.Children.Add(encabezado);

            // Listado de contratos
            var cuerpo = new VerticalStackLayout
            {
                Margin = new Thickness(10, -25, 10, 20)
            };

            collectionViewiOS = new CollectionView
            {
                ZIndex = 3,
                Margin = new Thickness(5, 5, 5, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Fill
            };
            collectionViewiOS.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoHayDatos", converter: new InvertedBoolConverter()));
            collectionViewiOS.SetBinding(ItemsView.ItemsSourceProperty, "ContratosCollection");
            collectionViewiOS.ItemTemplate = CreateContratoTemplate();
            cuerpo.Children.Add(collectionViewiOS);

            collectionViewAndroid = new DXCollectionView
            {
                IsPullToRefreshEnabled = false,
                Margin = new Thickness(5, 5, 5, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                IsScrollBarVisible = false
            };
            collectionViewAndroid.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoHayDatos", converter: new InvertedBoolConverter()));
            collectionViewAndroid.SetBinding(DXCollectionView.ItemsSourceProperty, "ContratosCollection");
            collectionViewAndroid.ItemTemplate = CreateContratoTemplate();
            cuerpo.Children.Add(collectionViewAndroid);

            // Sin datos
            var tarjetaSinDatos = new Frame
            {
                Style = (Style)Application.Current.Resources["cardButtonStyle"],
                Padding = new Thickness(0),
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            tarjetaSinDatos.SetBinding(VisualElement.IsVisibleProperty, "NoHayDatos");

            var contenidoSinDatos = new VerticalStackLayout();

            contenidoSinDatos.Children.Add(new SKLottieView
            {
                RepeatCount = -1,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Source = (SKLottieImageSource)new SKLottieImageSourceConverter().ConvertFromInvariantString("nodata.json"),
                HeightRequest = 100,
                WidthRequest = 100,
                Margin = new Thickness(10, 10, 10, 0)
            });

            contenidoSinDatos.Children.Add(new Label
            {
                TextColor = (Color)Application.Current.Resources["Secondary"],
                Margin = new Thickness(5, -10, 5, 20),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                FontFamily = "RobotoLight",
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1,
                Text = "Sin datos para mostrar"
            });

            tarjetaSinDatos.Content = contenidoSinDatos;
            cuerpo.Children.Add(tarjetaSinDatos);

            contenedor.Children.Add(cuerpo);

            Content = new ScrollView
            {
                Content = contenedor
            };
        }

    }
}
