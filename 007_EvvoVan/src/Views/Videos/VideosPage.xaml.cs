/*
 * Builds the videos screen in code: a list bound to VideosViewModel, a bottom sheet showing the
 * selected video, a filter popup, and a loading popup tied to the view model's IsBusy. OnAppearing
 * sets up the view model when needed and loads data. Actualizar reloads the list and puts the
 * chosen state's text in a tappable card, which is hidden while that text is empty. The sheet's
 * open state sets the list's bottom margin, and on the first visit ever a stored preference
 * triggers a brief open and close of the sheet.
 */
using System.ComponentModel;
using EvvoVan.Controls;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.ViewModels.Videos;
using CommunityToolkit.Maui.Converters;
using DevExpress.Maui.Controls;
using DevExpress.Maui.Core;
using DevExpress.Maui.Editors;
using Plugin.LocalNotification;
using SkiaSharp.Extended.UI.Controls;

namespace EvvoVan.Views.Videos;

public partial class VideosPage : ContentPage
{
    private VideosPage myContent;
    private ToolbarItem tbFiltros;
    private DXPopup popUpCargando;
    private Label lblFiltro;
    private VerticalStackLayout verticalStackLayoutVideos;
    private CollectionView collectionViewVideos;
    private BottomSheet bottomSheet;
    private Button btnAbrirEnNavegador;
    private DXPopup popUpFiltros;
    private ComboBoxEdit cboEstados;
    private Button btnCancelar;
    private Button btnActualizar;
    private MenuInferiorContentView menuInferior;
    /// <summary>
    /// True while the sheet is medium or fully open; RefrescarLayaoutCollectionView reads it.
    /// </summary>
    private bool BottomSheetIsOpen;

    /// <summary>
    /// Reads an application resource by key and casts it to T, so a key holding another type fails
    /// at the cast.
    /// </summary>
    private static T Recurso<T>(string clave)
    {
        return (T)Application.Current!.Resources[clave];
    }

    /// <summary>
    /// The scroll in grid row 0 holds the content, both popups and the sheet; row 1 holds the
    /// bottom menu, which a trigger hides while IsBusy is true.
    /// </summary>
    private void InitializeComponent()
    {
        myContent = this;
        Title = "VideosPage";

        tbFiltros = new ToolbarItem
        {
            Text = "Filtros",
            IconImageSource = ImageSource.FromFile("filter_off.png")
        };
        tbFiltros.Clicked += Filtros_Clicked;
        ToolbarItems.Add(tbFiltros);

        var gridPrincipal = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };

        var scrollPrincipal = new ScrollView { ZIndex = 1 };
        Grid.SetRow(scrollPrincipal, 0);

        var stackPrincipal = new VerticalStackLayout();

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
        popUpCargando.SetBinding(DXPopup.IsOpenProperty, new Binding("IsBusy"));
        popUpCargando.Closing += popUpCargando_Closing;

        var stackCargando = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Fill,
            Margin = new Thickness(10),
            Padding = new Thickness(10)
        };

        var lottieCargando = new SKLottieView
        {
            RepeatCount = -1,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start,
            Source = new SKFileLottieImageSource { File = "uploading.json" },
            HeightRequest = 100,
            WidthRequest = 100,
            Margin = new Thickness(10, -10, 10, 0)
        };
        Grid.SetColumn(lottieCargando, 0);
        Grid.SetColumnSpan(lottieCargando, 2);
        stackCargando.Children.Add(lottieCargando);

        stackCargando.Children.Add(new Label
        {
            TextColor = Recurso<Color>("Secondary"),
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

        popUpCargando.Content = stackCargando;
        stackPrincipal.Children.Add(popUpCargando);

        // Cabecera
        var frameCabecera = new Frame
        {
            ZIndex = 1,
            BackgroundColor = Recurso<Color>("Primary"),
            VerticalOptions = LayoutOptions.Start,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 120,
            CornerRadius = 20,
            Margin = new Thickness(-5, -10, -5, 0)
        };
        Grid.SetRow(frameCabecera, 0);
        Grid.SetRowSpan(frameCabecera, 2);

        var stackCabecera = new VerticalStackLayout();
        stackCabecera.Children.Add(new Label
        {
            Text = "Revisa tus vídeos",
            TextColor = Colors.White,
            FontSize = 18,
            FontFamily = "RobotoBold",
            HorizontalOptions = LayoutOptions.Center
        });
        stackCabecera.Children.Add(new Label
        {
            Text = "¿Los has visto todos?",
            TextColor = Colors.White,
            FontSize = 12,
            HorizontalOptions = LayoutOptions.Center
        });
        frameCabecera.Content = stackCabecera;
        stackPrincipal.Children.Add(frameCabecera);

        // Filtro activo
        lblFiltro = new Label
        {
            Text = "",
            TextColor = Recurso<Color>("Primary"),
            FontSize = 12,
            HorizontalOptions = LayoutOptions.Center,
            Padding = new Thickness(10, 5),
            HorizontalTextAlignment = TextAlignment.Center
        };

        var frameFiltro = new Frame
        {
            ZIndex = 2,
            Style = Recurso<Style>("cardButtonStyle"),
            Padding = new Thickness(0),
            Margin = new Thickness(10, -55, 10, 30),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HasShadow = true
        };

        var triggerFiltro = new DataTrigger(typeof(Frame))
        {
            Binding = new Binding("Text", converter: new IsStringNotNullOrEmptyConverter(), source: lblFiltro),
            Value = "False"
        };
        triggerFiltro.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
        frameFiltro.Triggers.Add(triggerFiltro);

        var filtroTap = new TapGestureRecognizer();
        filtroTap.Tapped += FiltroTapGestureRecognizer_Tapped;
        frameFiltro.GestureRecognizers.Add(filtroTap);

        frameFiltro.Content = lblFiltro;
        stackPrincipal.Children.Add(frameFiltro);

        // Listado de vídeos
        verticalStackLayoutVideos = new VerticalStackLayout
        {
            ZIndex = 2,
            Margin = new Thickness(0, -30, 0, 0),
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        verticalStackLayoutVideos.Loaded += verticalStackLayoutVideos_Loaded;

        collectionViewVideos = new CollectionView
        {
            Margin = new Thickness(5, 5, 5, 10),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Fill
        };
        collectionViewVideos.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoHayDatos", converter: new InvertedBoolConverter()));
        collectionViewVideos.SetBinding(ItemsView.ItemsSourceProperty, new Binding("VideosDataCollection"));
        verticalStackLayoutVideos.Children.Add(collectionViewVideos);

        var frameSinDatos = new Frame
        {
            Style = Recurso<Style>("cardButtonStyle"),
            Padding = new Thickness(0),
            Margin = new Thickness(10, 5),
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };
        frameSinDatos.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoHayDatos"));

        var stackSinDatos = new VerticalStackLayout();
        stackSinDatos.Children.Add(new SKLottieView
        {
            RepeatCount = -1,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start,
            Source = new SKFileLottieImageSource { File = "nodata.json" },
            HeightRequest = 100,
            WidthRequest = 100,
            Margin = new Thickness(10, 10, 10, 0)
        });
        stackSinDatos.Children.Add(new Label
        {
            TextColor = Recurso<Color>("Secondary"),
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
        frameSinDatos.Content = stackSinDatos;
        verticalStackLayoutVideos.Children.Add(frameSinDatos);

        stackPrincipal.Children.Add(verticalStackLayoutVideos);

        // Detalle del vídeo
        bottomSheet = new BottomSheet
        {
            ShowGrabber = true,
            AllowDismiss = true,
            IsModal = true,
            Padding = new Thickness(0),
            BackgroundColor = Colors.White
        };
        bottomSheet.StateChanged += bottomSheet_StateChanged;

        var scrollDetalle = new ScrollView();
        var stackDetalle = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            Margin = new Thickness(10, 20),
            Padding = new Thickness(10)
        };

        var lblTitulo = new Label
        {
            Margin = new Thickness(5, 5),
            FontSize = 14,
            FontAttributes = FontAttributes.Bold,
            TextColor = Recurso<Color>("Secondary"),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.End,
            HorizontalTextAlignment = TextAlignment.Start,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 4
        };
        lblTitulo.SetBinding(Label.TextProperty, new Binding("SelectedVideo.Titulo"));
        stackDetalle.Children.Add(lblTitulo);

        var lblVisualizado = new Label
        {
            Margin = new Thickness(5, -5, 5, 5),
            TextColor = Recurso<Color>("Blue100Accent"),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.End,
            HorizontalTextAlignment = TextAlignment.Start,
            FontSize = 12,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1
        };
        lblVisualizado.SetBinding(Label.TextProperty, new Binding("SelectedVideo.TextoVisualizado", stringFormat: "{0}"));

        var triggerVisto = new DataTrigger(typeof(Label))
        {
            Binding = new Binding("SelectedVideo.TextoVisualizado"),
            Value = "Visto"
        };
        triggerVisto.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Recurso<object>("Gray300") });
        lblVisualizado.Triggers.Add(triggerVisto);
        stackDetalle.Children.Add(lblVisualizado);

        var webViewVideo = new WebView
        {
            Margin = new Thickness(5),
            HeightRequest = 200
        };
        webViewVideo.SetBinding(WebView.SourceProperty, new Binding("SelectedVideo.URLEnlace"));
        stackDetalle.Children.Add(webViewVideo);

        btnAbrirEnNavegador = new Button
        {
            Text = "Abrir en el navegador",
            BackgroundColor = Colors.White,
            Margin = new Thickness(5),
            TextColor = Recurso<Color>("Blue200Accent")
        };
        btnAbrirEnNavegador.Clicked += btnAbrirEnNavegador_Clicked;
        stackDetalle.Children.Add(btnAbrirEnNavegador);

        stackDetalle.Children.Add(new BoxView
        {
            HeightRequest = 0.3,
            Color = Colors.LightGray,
            Margin = new Thickness(5)
        });

        var lblDescripcion = new Label
        {
            Margin = new Thickness(5),
            FontSize = 12,
            TextColor = Recurso<Color>("Secondary")
        };
        lblDescripcion.SetBinding(Label.TextProperty, new Binding("SelectedVideo.Descripcion"));
        stackDetalle.Children.Add(lblDescripcion);

        scrollDetalle.Content = stackDetalle;
        bottomSheet.Content = scrollDetalle;
        stackPrincipal.Children.Add(bottomSheet);

        // Popup de filtros
        popUpFiltros = new DXPopup
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            MinimumWidthRequest = 300,
            CornerRadius = new CornerRadius(20),
            BackgroundColor = Colors.White,
            VerticalAlignment = PopupVerticalAlignment.Stretch,
            AllowScrim = true,
            AllowShadow = true,
            Margin = new Thickness(10)
        };

        var stackFiltros = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(10),
            Padding = new Thickness(10)
        };

        stackFiltros.Children.Add(new Label
        {
            Text = "Filtrar por...",
            HorizontalOptions = LayoutOptions.FillAndExpand,
            TextColor = Recurso<Color>("Primary"),
            Margin = new Thickness(0, 0, 0, 15),
            HorizontalTextAlignment = TextAlignment.Center
        });

        stackFiltros.Children.Add(new BoxView
        {
            Color = Colors.LightGray,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 1,
            Margin = new Thickness(10, 0, 10, 10)
        });

        cboEstados = new ComboBoxEdit
        {
            Style = Recurso<Style>("ComboBoxEditStyle"),
            ReturnType = ReturnType.Next,
            TextFontSize = 14,
            DropDownItemFontSize = 14,
            PickerShowMode = DropDownShowMode.BottomSheet,
            LabelText = "Estado",
            DisplayMember = "Descripcion",
            ValueMember = "Valor",
            IsFilterEnabled = true,
            FilterCondition = DataFilterCondition.Contains
        };
        cboEstados.SetBinding(ItemsEditBase.ItemsSourceProperty, new Binding("EstadoCollection"));
        cboEstados.SetBinding(ComboBoxEdit.SelectedItemProperty, new Binding("SelectedEstado", BindingMode.TwoWay));
        stackFiltros.Children.Add(cboEstados);

        stackFiltros.Children.Add(new BoxView
        {
            Color = Colors.LightGray,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 0.3,
            Margin = new Thickness(10, 0, 10, 0)
        });

        var stackBotones = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center
        };

        btnCancelar = new Button
        {
            Text = "Cancelar",
            BackgroundColor = Colors.White,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            TextColor = Recurso<Color>("Secondary")
        };
        btnCancelar.Clicked += btnCancelar_Clicked;
        stackBotones.Children.Add(btnCancelar);

        btnActualizar = new Button
        {
            Text = "Actualizar",
            BackgroundColor = Colors.White,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            TextColor = Recurso<Color>("Secondary")
        };
        btnActualizar.Clicked += btnActualizar_Clicked;
        stackBotones.Children.Add(btnActualizar);

        stackFiltros.Children.Add(stackBotones);
        popUpFiltros.Content = stackFiltros;
        stackPrincipal.Children.Add(popUpFiltros);

        scrollPrincipal.Content = stackPrincipal;
        gridPrincipal.Children.Add(scrollPrincipal);

        // Menú inferior
        menuInferior = new MenuInferiorContentView();
        Grid.SetRow(menuInferior, 1);

        var triggerMenu = new DataTrigger(typeof(MenuInferiorContentView))
        {
            Binding = new Binding("IsBusy"),
            Value = "True"
        };
        triggerMenu.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
        menuInferior.Triggers.Add(triggerMenu);
        gridPrincipal.Children.Add(menuInferior);

        Content = gridPrincipal;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        menuInferior.Personalizar(!App.miMainPage.SettingsService.EsTrabajador);

        // The view model comes from the app's services on the first visit (until then the page
        // inherits the shell's); every visit loads the videos of the chosen filter.
        if (BindingContext is not VideosViewModel)
            BindingContext = MauiProgram.Services.GetService<VideosViewModel>();
        ((VideosViewModel)BindingContext).CargaDatos();

        // A non-zero height means the list is already laid out, so the demo starts here; otherwise
        // verticalStackLayoutVideos_Loaded starts it.
        if (verticalStackLayoutVideos.Height > 0)
            LaunchApp();
    }

    protected override bool OnBackButtonPressed()
    {
        // Closes the detail sheet before the default back handling runs.
        bottomSheet.IsOpen = false;

        return base.OnBackButtonPressed();
    }

    void popUpCargando_Closing(object? sender, CancelEventArgs e)
    {
        // Cancels every close request while the view model is busy, scrim taps included, so the
        // popup stays open while IsBusy is bound true and closes with it.
        e.Cancel = (BindingContext as VideosViewModel)?.IsBusy == true;
    }

    private void Filtros_Clicked(object? sender, EventArgs e)
    {
        // The sheet takes the popup's state before the toggle: a closed popup opens and closes the
        // sheet, while an open popup closes and reopens the sheet.
        bottomSheet.IsOpen = popUpFiltros.IsOpen;
        popUpFiltros.IsOpen = !popUpFiltros.IsOpen;
    }

    private void FiltroTapGestureRecognizer_Tapped(object? sender, TappedEventArgs e)
    {
        try
        {
            popUpFiltros.IsOpen = true;
        }
        catch (Exception ex)
        {
        }
    }

    private async void btnAbrirEnNavegador_Clicked(object? sender, EventArgs e)
    {
        BindingContext = BindingContext as VideosViewModel;

        BottomSheetState bottomSheetState = bottomSheet.State;

        // Only a medium or fully open sheet is closed before the link is opened outside the app.
        if (bottomSheetState == BottomSheetState.FullOpen || bottomSheetState == BottomSheetState.MediumOpen)
            bottomSheet.IsOpen = false;

        await Launcher.OpenAsync(((VideosViewModel)BindingContext).SelectedVideo.URLEnlace!);
    }

    void bottomSheet_StateChanged(object sender, ValueChangedEventArgs<BottomSheetState> e)
    {
        BindingContext = BindingContext as VideosViewModel;

        // Any state other than medium or full open, closed included, counts as closed.
        switch (e.NewValue)
        {
            case BottomSheetState.MediumOpen:
            case BottomSheetState.FullOpen:
                BottomSheetIsOpen = true;
                break;
            default:
                BottomSheetIsOpen = false;
                break;
        }

        RefrescarLayaoutCollectionView();
    }

    async void verticalStackLayoutVideos_Loaded(object? sender, EventArgs e)
    {
        LaunchApp();
    }

    private void RefrescarLayaoutCollectionView()
    {
        // Bottom margin is 100 while the sheet is open and 20 otherwise.
        collectionViewVideos.Margin = BottomSheetIsOpen ? new Thickness(5, 5, 5, 100) : new Thickness(5, 5, 5, 20);
    }

    private async void LaunchApp()
    {
        try
        {
            // The flag is written before the first await, so a second call on the same visit finds
            // "1" and the demo runs once.
            if (Preferences.Get("PrimeraVezEnVideos", "0") == "0")
            {
                Preferences.Set("PrimeraVezEnVideos", "1");

                // After 600 ms the sheet opens, and 400 ms later it closes again.
                await Task.Delay(600);
                bottomSheet.IsOpen = true;

                await Task.Delay(400);
                bottomSheet.IsOpen = false;
            }
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Opens the tapped video in the sheet; a video still pending is recorded as watched.
    /// </summary>
    private void btnReproducir_Clicked(object sender, EventArgs e)
    {
        ((VideosViewModel)BindingContext).CargaVideo((Video)((SimpleButton)sender).BindingContext);
        bottomSheet.IsOpen = true;
    }

    private void btnCancelar_Clicked(object sender, EventArgs e)
    {
        // The button sits inside the open popup, so this toggle closes it.
        popUpFiltros.IsOpen = !popUpFiltros.IsOpen;
    }

    private async void btnActualizar_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (BindingContext == null)
                BindingContext = MauiProgram.Services.GetService<VideosViewModel>();

            BindingContext = BindingContext as VideosViewModel;

            // The chosen state is already the view model's SelectedEstado (bound to the combo);
            // "Todos" (value "2") shows no filter card.
            if (((ClaseGenerica)cboEstados.SelectedItem).Valor == "2")
            {
                lblFiltro.Text = "";
            }
            else
            {
                // Any state except value "2" shows its Descripcion, which makes the filter card
                // visible.
                lblFiltro.Text = ((ClaseGenerica)cboEstados.SelectedItem).Descripcion;
            }

            ((VideosViewModel)BindingContext).CargaDatos();

            // The popup closes once the refresh has started.
            popUpFiltros.IsOpen = !popUpFiltros.IsOpen;
        }
        catch (Exception ex)
        {
        }
    }
}
