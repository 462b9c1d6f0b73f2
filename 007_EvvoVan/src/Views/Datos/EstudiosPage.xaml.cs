/*
 * Shows the user's list of studies in a page built entirely in code. The page has a header, a
 * shimmer placeholder while the view model is busy, an empty-state card, and two list controls
 * bound to the same collection, one of which is hidden depending on the platform. The constructor
 * builds the tree, then CargarEstudios binds the view model and starts the load. A floating button
 * opens the edit page in new mode, and each card's handler passes its study to the view model's
 * open command.
 */
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.ViewModels.MisDatos;
using CommunityToolkit.Maui.Converters;
using SkiaSharp.Views.Maui;

namespace EvvoVan.Views.Datos;

public partial class EstudiosPage : ContentPage
{
    /// <summary>
    /// Source of the IsBusy, NoHayDatos and EstudiosDataCollection bindings; it becomes the page's
    /// BindingContext once CargarEstudios runs.
    /// </summary>
    EstudiosViewModel viewModel;

    EstudiosPage myContent;
    CollectionView listEstudiosiOS;
    DevExpress.Maui.CollectionView.DXCollectionView listEstudiosAndroid;
    DevExpress.Maui.Controls.SimpleButton btnFlotante;
    Label btnNuevoEstudio;

    public EstudiosPage(EstudiosViewModel viewModel)
    {
        InitializeComponent();
        this.viewModel = viewModel;
        CargarEstudios();

    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Reloads on every return, so a study saved or deleted on ActEstudiosPage shows here, and
        // closes the loading popup the profile page left open.
        CargarEstudios();
        if (App.miMainPage.popup != null)
        {
            _ = App.miMainPage.popup.CloseAsync();
            App.miMainPage.popup = null;
        }
    }
    /// <summary>
    /// Sends the reload through the page's dispatcher so the rebinding and list updates run on the
    /// UI thread.
    /// </summary>
    private void viewModel_ReloadingEvent(object sender, EventArgs e)
    {
        Dispatcher.Dispatch(() =>
        {
            CargarEstudios();
        });
    }
    /// <summary>
    /// Runs from the constructor and again on every appearance. It rebinds the context, hides the
    /// list control meant for the other platform and refetches.
    /// </summary>
    public async void CargarEstudios()
    {
        this.BindingContext = viewModel;
        // Only Android and iOS hide a list here; on any other platform neither list is hidden by
        // this method.
        if (DeviceInfo.Current.Platform == DevicePlatform.Android)
        {
            listEstudiosiOS.IsVisible = false;
        }
        else if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
        {
            listEstudiosAndroid.IsVisible = false;
        }
        viewModel.CargaDatos();
    }
    private void btnNuevoEstudio_Clicked(object sender, EventArgs e)
    {
        // The navigation task is not awaited.
        App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActEstudios.PageRoute, new Dictionary<string, object> { { "NUEVO", "S" } }, true, false);
    }

    /// <summary>
    /// Every card shares this handler; the card's item is the study to edit.
    /// </summary>
    private void btnModificarEstudio_Clicked(object sender, EventArgs e)
    {
        // A sender whose context is not an Estudio passes null to the command.
        viewModel.AbrirEstudioCommand.Execute(((BindableObject)sender).BindingContext as Estudio);
    }

    private void btnNuevoEstudio_Loaded(object sender, EventArgs e)
    {
        // A missing key reads as false, so the label keeps its default text until the flag is
        // stored as true.
        bool existenDatos = Preferences.Get("DatosInicialesCompletos", false);
        if (existenDatos)
        {
            btnNuevoEstudio.Text = "Agregar Nuevo Estudio";
        }
    }

    /// <summary>
    /// Builds a one-row grid holding a scroll of header, shimmer, empty-state card and both lists,
    /// with the framed add button added to the same grid. Negative top margins pull the cards up
    /// over the header, and the higher ZIndex values keep them drawn on top of it.
    /// </summary>
    void InitializeComponent()
    {
        myContent = this;

        var grid = new Grid();
        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

        var scroll = new ScrollView
        {
            ZIndex = 1,
            VerticalScrollBarVisibility = ScrollBarVisibility.Never
        };
        Grid.SetRow(scroll, 0);

        var contenido = new VerticalStackLayout();

        var encabezado = CrearEncabezado();
        encabezado.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: new InvertedBoolConverter()));
        contenido.Children.Add(encabezado);

        var shimmer = new DevExpress.Maui.Controls.ShimmerView
        {
            ZIndex = 3,
            BackgroundColor = Colors.Transparent
        };
        shimmer.SetValue(DevExpress.Maui.Controls.ShimmerView.WaveWidthProperty, 0.5);
        Grid.SetRow(shimmer, 0);
        shimmer.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
        shimmer.SetBinding(DevExpress.Maui.Controls.ShimmerView.IsLoadingProperty, new Binding("IsBusy"));
        shimmer.SetValue(DevExpress.Maui.Controls.ShimmerView.WaveBackgroundOpacityProperty, 1d);

        var cargando = new VerticalStackLayout();
        cargando.Children.Add(CrearEncabezado());
        var tarjetaCargando = new Frame
        {
            ZIndex = 3,
            HeightRequest = 80,
            Padding = new Thickness(0),
            Margin = new Thickness(10, -30, 5, 10)
        };
        tarjetaCargando.SetValue(VisualElement.StyleProperty, Recurso("cardButtonStyle"));
        tarjetaCargando.Content = CrearMensaje("Obteniendo tus estudios...", new Thickness(5), LayoutOptions.Center);
        cargando.Children.Add(tarjetaCargando);
        shimmer.SetValue(DevExpress.Maui.Controls.ShimmerView.LoadingViewProperty, cargando);
        contenido.Children.Add(shimmer);

        var sinDatos = new Frame
        {
            ZIndex = 2,
            Padding = new Thickness(0),
            Margin = new Thickness(15, -20, 15, 5),
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };
        sinDatos.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoHayDatos"));
        sinDatos.SetValue(VisualElement.StyleProperty, Recurso("cardButtonStyle"));
        var sinDatosContenido = new VerticalStackLayout();
        var animacion = new SkiaSharp.Extended.UI.Controls.SKLottieView
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start,
            HeightRequest = 100,
            WidthRequest = 100,
            Margin = new Thickness(10, 10, 10, 0)
        };
        animacion.SetValue(SkiaSharp.Extended.UI.Controls.SKLottieView.RepeatCountProperty, -1);
        animacion.SetValue(SkiaSharp.Extended.UI.Controls.SKLottieView.SourceProperty,
            new SkiaSharp.Extended.UI.Controls.Converters.SKLottieImageSourceConverter().ConvertFromInvariantString("nodata.json"));
        sinDatosContenido.Children.Add(animacion);
        sinDatosContenido.Children.Add(CrearMensaje("Sin datos para mostrar", new Thickness(5, -10, 5, 20), LayoutOptions.Start));
        sinDatos.Content = sinDatosContenido;
        contenido.Children.Add(sinDatos);

        listEstudiosiOS = new CollectionView
        {
            ZIndex = 2,
            Margin = new Thickness(10, -40, 10, 20),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Fill,
            ItemTemplate = new DataTemplate(new PlantillaEstudio { root = this }.LoadDataTemplate)
        };
        listEstudiosiOS.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoHayDatos", converter: new InvertedBoolConverter()));
        listEstudiosiOS.SetBinding(ItemsView.ItemsSourceProperty, new Binding("EstudiosDataCollection"));
        contenido.Children.Add(listEstudiosiOS);

        listEstudiosAndroid = new DevExpress.Maui.CollectionView.DXCollectionView
        {
            ZIndex = 2,
            Margin = new Thickness(10, -40, 10, 20),
            HorizontalOptions = LayoutOptions.StartAndExpand,
            VerticalOptions = LayoutOptions.Fill
        };
        listEstudiosAndroid.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoHayDatos", converter: new InvertedBoolConverter()));
        listEstudiosAndroid.SetValue(DevExpress.Maui.CollectionView.DXCollectionView.IsScrollBarVisibleProperty, false);
        listEstudiosAndroid.SetValue(DevExpress.Maui.CollectionView.DXCollectionView.IsPullToRefreshEnabledProperty, false);
        listEstudiosAndroid.SetBinding(DevExpress.Maui.CollectionView.DXCollectionView.ItemsSourceProperty, new Binding("EstudiosDataCollection"));
        listEstudiosAndroid.SetValue(DevExpress.Maui.CollectionView.DXCollectionView.ItemTemplateProperty, new DataTemplate(new PlantillaEstudio { root = this }.LoadDataTemplate));
        contenido.Children.Add(listEstudiosAndroid);

        scroll.Content = contenido;
        grid.Children.Add(scroll);

        var marcoBoton = new Frame
        {
            ZIndex = 3,
            Margin = new Thickness(25),
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.End,
            CornerRadius = 30,
            HeightRequest = 50,
            WidthRequest = 160
        };
        marcoBoton.SetValue(VisualElement.StyleProperty, Recurso("cardButtonStyle"));
        marcoBoton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: new InvertedBoolConverter()));
        Grid.SetRow(marcoBoton, 1);

        btnFlotante = new DevExpress.Maui.Controls.SimpleButton
        {
            HeightRequest = 50,
            WidthRequest = 160
        };
        btnFlotante.SetValue(DevExpress.Maui.Controls.SimpleButton.BorderColorProperty, Recurso("Primary"));
        btnFlotante.SetValue(DevExpress.Maui.Controls.SimpleButton.BorderThicknessProperty, 1d);
        btnFlotante.SetValue(VisualElement.BackgroundColorProperty, Recurso("Primary"));
        btnFlotante.SetValue(DevExpress.Maui.Controls.SimpleButton.CornerRadiusProperty, new Microsoft.Maui.CornerRadius(2));
        btnFlotante.SetValue(DevExpress.Maui.Controls.SimpleButton.ShowShadowProperty, false);
        btnFlotante.Clicked += btnNuevoEstudio_Clicked;

        var botonContenido = new HorizontalStackLayout { HorizontalOptions = LayoutOptions.CenterAndExpand };
        botonContenido.Children.Add(new Image { Source = ImageSource.FromFile("add.png"), HeightRequest = 20 });
        btnNuevoEstudio = new Label
        {
            Text = "Nuevo Estudio",
            FontSize = 12,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(3)
        };
        btnNuevoEstudio.Loaded += btnNuevoEstudio_Loaded;
        btnNuevoEstudio.SetValue(Label.TextColorProperty, Recurso("White"));
        botonContenido.Children.Add(btnNuevoEstudio);
        btnFlotante.SetValue(DevExpress.Maui.Controls.SimpleButton.ContentProperty, botonContenido);

        marcoBoton.Content = btnFlotante;
        grid.Children.Add(marcoBoton);

        Content = grid;
    }

    /// <summary>
    /// Returns a new frame on each call, so the page header and the shimmer's loading view each get
    /// their own instance.
    /// </summary>
    static Frame CrearEncabezado()
    {
        var encabezado = new Frame
        {
            ZIndex = 1,
            VerticalOptions = LayoutOptions.Start,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 120,
            CornerRadius = 20,
            Margin = new Thickness(-5, -10, -5, 0)
        };
        encabezado.SetValue(VisualElement.BackgroundColorProperty, Recurso("Primary"));
        Grid.SetRow(encabezado, 0);
        Grid.SetRowSpan(encabezado, 2);

        var textos = new VerticalStackLayout();
        textos.Children.Add(new Label
        {
            Text = "Revisa tus datos",
            TextColor = Colors.White,
            FontSize = 18,
            FontFamily = "RobotoBold",
            HorizontalOptions = LayoutOptions.Center
        });
        textos.Children.Add(new Label
        {
            Text = "¿Tienes tus estudios actualizados?",
            TextColor = Colors.White,
            FontSize = 12,
            HorizontalOptions = LayoutOptions.Center
        });
        encabezado.Content = textos;
        return encabezado;
    }

    static Label CrearMensaje(string texto, Thickness margen, LayoutOptions vertical)
    {
        var mensaje = new Label
        {
            Margin = margen,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = vertical,
            HorizontalTextAlignment = TextAlignment.Start,
            FontFamily = "RobotoLight",
            FontSize = 14,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1,
            Text = texto
        };
        mensaje.SetValue(Label.TextColorProperty, Recurso("Secondary"));
        return mensaje;
    }

    /// <summary>
    /// Looks the key up in the application's resources; a missing key or no current application
    /// yields null, which callers pass straight to SetValue.
    /// </summary>
    static object Recurso(string clave)
    {
        object valor = null;
        Application.Current?.Resources.TryGetValue(clave, out valor);
        return valor;
    }
}
