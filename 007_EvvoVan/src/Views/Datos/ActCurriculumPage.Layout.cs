/*
 * Builds the whole page in code: a scrolling vertical stack holding a loading popup, an error
 * popup, a header, the CV form and a success card, in that order. Nothing here holds state of its
 * own. What shows at any moment comes from bindings to BindingContext properties (IsBusy,
 * HayError, IsBusyInicial, SolicitudEnviada, HayCV, FaltaCV), and buttons reach the view model
 * through command bindings or through the page's own event handlers. The builder methods assign
 * the private fields, so those fields stay null until InitializeComponent has run. Colours and
 * styles come from the application resource dictionary, and a missing key gives null.
 */
using CommunityToolkit.Maui.Converters;
using DevExpress.Maui.Controls;
using SkiaSharp.Extended.UI.Controls;

namespace EvvoVan.Views.Datos;

public partial class ActCurriculumPage : ContentPage
{
    /// <summary>
    /// Assigned by the builder methods that InitializeComponent calls, so they are only usable
    /// after it returns.
    /// </summary>
    private DXPopup popUpCargando;
    private DXPopup popUpError;
    private Label lblError;
    private SKLottieView lottieEnviada;
    private SimpleButton btnVolver;

    /// <summary>
    /// The order of children is the visual order, and the popups go first. The header is hidden
    /// while IsBusyInicial is true because the shimmer placeholder carries its own copy of the
    /// header. Its margin of -5, -10, -5, 0 matches the shimmer's margin, so the two headers sit in
    /// the same place.
    /// </summary>
    private void InitializeComponent()
    {
        var contenido = new VerticalStackLayout();
        contenido.Children.Add(CrearPopUpCargando());
        contenido.Children.Add(CrearPopUpError());

        var cabecera = CrearCabecera();
        cabecera.Margin = new Thickness(-5, -10, -5, 0);
        cabecera.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusyInicial", converter: new InvertedBoolConverter()));
        contenido.Children.Add(cabecera);

        contenido.Children.Add(CrearFormulario());
        contenido.Children.Add(CrearConfirmacion());

        Content = new ScrollView { Content = contenido };
    }

    private DXPopup CrearPopUpCargando()
    {
        // RepeatCount -1 makes the upload animation loop for as long as the popup is open.
        var animacionCarga = new SKLottieView
        {
            RepeatCount = -1,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start,
            Source = new SKFileLottieImageSource { File = "uploading.json" },
            HeightRequest = 100,
            WidthRequest = 100,
            Margin = new Thickness(10, -10, 10, 0)
        };
        Grid.SetColumn(animacionCarga, 0);
        Grid.SetColumnSpan(animacionCarga, 2);

        // A single line with tail truncation keeps the popup height fixed whatever the text.
        var textoCarga = new Label
        {
            TextColor = ColorRecurso("Secondary"),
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
        };

        // The stack stacks the animation and the text vertically in the popup body.
        var panel = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Fill,
            Margin = new Thickness(10),
            Padding = new Thickness(10)
        };
        panel.Children.Add(animacionCarga);
        panel.Children.Add(textoCarga);

        // CloseOnScrimTap is false, so the user cannot dismiss this popup while work runs. It
        // opens and closes only through the IsBusy binding.
        popUpCargando = new DXPopup
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            CloseOnScrimTap = false,
            CornerRadius = new CornerRadius(20),
            BackgroundColor = Colors.White,
            VerticalAlignment = PopupVerticalAlignment.Bottom,
            AllowScrim = true,
            AllowShadow = true,
            Margin = new Thickness(10),
            Content = panel
        };
        // The path resolves against the inherited BindingContext, so the popup follows the view
        // model's busy flag.
        popUpCargando.SetBinding(DXPopup.IsOpenProperty, "IsBusy");
        // Lets the page react when the popup closes.
        popUpCargando.Closing += popUpCargando_Closing;
        return popUpCargando;
    }

    private DXPopup CrearPopUpError()
    {
        // Title and separator sit above the message in the error card.
        var titulo = new Label
        {
            Text = "¡Atención!",
            HorizontalOptions = LayoutOptions.FillAndExpand,
            TextColor = ColorRecurso("Primary"),
            Margin = new Thickness(0, 0, 0, 5),
            HorizontalTextAlignment = TextAlignment.Center
        };

        var separador = new BoxView
        {
            Color = Colors.LightGray,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 0.3,
            Margin = new Thickness(10, 0, 10, 0)
        };

        // Kept in a field so the page can reach the label directly. Its text normally comes from
        // the Error binding.
        lblError = new Label
        {
            TextColor = Colors.Red,
            Margin = new Thickness(5, 10),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start,
            HorizontalTextAlignment = TextAlignment.Center,
            FontFamily = "RobotoLight",
            FontSize = 14,
            VerticalTextAlignment = TextAlignment.Center
        };
        // Shows whatever the view model puts in Error.
        lblError.SetBinding(Label.TextProperty, "Error");

        var botonAceptar = new Button
        {
            Text = "Aceptar",
            Margin = new Thickness(10),
            WidthRequest = 100,
            BorderColor = ColorRecurso("Secondary"),
            BorderWidth = 1,
            BackgroundColor = Colors.White,
            TextColor = ColorRecurso("Secondary")
        };
        // Acceptance is handled by the page, not by a command binding.
        botonAceptar.Clicked += Button_Clicked;

        var panel = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Fill,
            Margin = new Thickness(10),
            Padding = new Thickness(10)
        };
        panel.Children.Add(titulo);
        panel.Children.Add(separador);
        panel.Children.Add(lblError);
        panel.Children.Add(botonAceptar);

        // Unlike the loading popup, a scrim tap closes this one. Opening is driven by HayError.
        popUpError = new DXPopup
        {
            CloseOnScrimTap = true,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            MinimumWidthRequest = 300,
            CornerRadius = new CornerRadius(20),
            BackgroundColor = Colors.White,
            VerticalAlignment = PopupVerticalAlignment.Bottom,
            AllowScrim = true,
            AllowShadow = true,
            Margin = new Thickness(10),
            Content = panel
        };
        popUpError.SetBinding(DXPopup.IsOpenProperty, "HayError");
        return popUpError;
    }

    /// <summary>
    /// Each call returns a new Frame. It is called twice, once for the real header and once inside
    /// the shimmer placeholder, and opposite IsBusyInicial bindings keep only one of them visible.
    /// </summary>
    private Frame CrearCabecera()
    {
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
            Text = "¿Tu currículum está actualizado? Formato .pdf",
            TextColor = Colors.White,
            FontSize = 12,
            HorizontalOptions = LayoutOptions.Center
        });

        // ZIndex 1 keeps the header below the form (ZIndex 2), so cards pulled upward by negative
        // top margins draw over it.
        var cabecera = new Frame
        {
            ZIndex = 1,
            BackgroundColor = ColorRecurso("Primary"),
            VerticalOptions = LayoutOptions.Start,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 120,
            CornerRadius = 20,
            Content = textos
        };
        Grid.SetRow(cabecera, 0);
        Grid.SetRowSpan(cabecera, 2);
        return cabecera;
    }

    /// <summary>
    /// The form is hidden once SolicitudEnviada is true, and the confirmation card, bound the other
    /// way, takes its place.
    /// </summary>
    private VerticalStackLayout CrearFormulario()
    {
        // ZIndex 2 puts the form above the header.
        var formulario = new VerticalStackLayout { ZIndex = 2 };
        formulario.SetBinding(VisualElement.IsVisibleProperty, new Binding("SolicitudEnviada", converter: new InvertedBoolConverter()));

        // Placeholder first, then the real card. Opposite IsBusyInicial bindings show only one of
        // the two at a time.
        formulario.Children.Add(CrearCargaInicial());
        formulario.Children.Add(CrearTarjetaCurriculum());

        // SimpleButton gives the save button a shadow and rounded corners.
        var botonGuardar = new SimpleButton
        {
            Text = "Guardar",
            ShowShadow = true,
            Margin = new Thickness(10, 10, 20, 20),
            CornerRadius = new CornerRadius(10),
            HorizontalOptions = LayoutOptions.End,
            TextColor = Colors.White,
            BorderColor = ColorRecurso("Blue100Accent"),
            WidthRequest = 200,
            BackgroundColor = ColorRecurso("Blue200Accent")
        };
        // Hidden during the first load, so Guardar cannot fire before a CV is fetched.
        botonGuardar.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusyInicial", converter: new InvertedBoolConverter()));
        // Saving goes through the view model's command.
        botonGuardar.SetBinding(SimpleButton.CommandProperty, "GuardarCommand");
        // Loaded starts loading the current CV (btnGuardar_Loaded).
        botonGuardar.Loaded += btnGuardar_Loaded;
        formulario.Children.Add(botonGuardar);

        return formulario;
    }

    /// <summary>
    /// A shimmer placeholder for the first fetch. Its LoadingView copies the real layout: a header
    /// plus a card.
    /// </summary>
    private ShimmerView CrearCargaInicial()
    {
        // Same one-line, truncated style as the upload popup text.
        var textoCarga = new Label
        {
            TextColor = ColorRecurso("Secondary"),
            Margin = new Thickness(5),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start,
            HorizontalTextAlignment = TextAlignment.Start,
            FontFamily = "RobotoLight",
            FontSize = 14,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1,
            Text = "Un segundo, obteniendo tu currículum..."
        };

        // A top margin of -30 pulls the card up over the placeholder header, the same way the real
        // card overlaps the real header.
        var tarjetaCarga = new Frame
        {
            ZIndex = 4,
            Margin = new Thickness(10, -30, 10, 0),
            Style = Recurso("cardButtonStyle") as Style,
            Padding = new Thickness(10, 30),
            Content = textoCarga
        };

        // The placeholder's own header comes from CrearCabecera.
        var vistaCarga = new VerticalStackLayout();
        vistaCarga.Children.Add(CrearCabecera());
        vistaCarga.Children.Add(tarjetaCarga);

        // The margin is the same as the real header's, so nothing jumps when loading ends.
        var cargaInicial = new ShimmerView
        {
            WaveWidth = 0.5,
            ZIndex = 3,
            Margin = new Thickness(-5, -10, -5, 0),
            WaveBackgroundOpacity = 1,
            BackgroundColor = Colors.Transparent,
            LoadingView = vistaCarga
        };
        // Both visibility and loading are bound to IsBusyInicial, so the placeholder shimmers
        // during the fetch and then leaves the layout.
        cargaInicial.SetBinding(VisualElement.IsVisibleProperty, "IsBusyInicial");
        cargaInicial.SetBinding(ShimmerView.IsLoadingProperty, "IsBusyInicial");
        return cargaInicial;
    }

    /// <summary>
    /// The card shows the current CV only when HayCV is true. It also holds a slot for choosing a
    /// new file and a warning when FaltaCV is true.
    /// </summary>
    private Frame CrearTarjetaCurriculum()
    {
        var etiquetaActual = new Label
        {
            Text = "CV actual:",
            Margin = new Thickness(0, 0, 0, 10),
            TextColor = ColorRecurso("Secondary")
        };
        // The label and its frame share the HayCV binding, so they appear and disappear together.
        etiquetaActual.SetBinding(VisualElement.IsVisibleProperty, "HayCV");

        // One button opens the current CV through VerCVCommand.
        var marcoActual = CrearMarcoArchivo("CurriculumActual.Nombre",
            CrearBotonImagen("pdf_primary.png", "VerCVCommand", new Thickness(10)));
        marcoActual.SetBinding(VisualElement.IsVisibleProperty, "HayCV");

        // Its text comes from the MaxSize binding below.
        var etiquetaNuevo = new Label
        {
            HorizontalTextAlignment = TextAlignment.Start,
            Margin = new Thickness(0, 0, 0, 10),
            TextColor = ColorRecurso("Secondary")
        };
        // stringFormat inserts the bound value. With MaxSize 5 the text reads "¡Sube tu nuevo CV!
        // Tamaño máximo: 5 MB".
        etiquetaNuevo.SetBinding(Label.TextProperty, new Binding("MaxSize", stringFormat: "¡Sube tu nuevo CV! Tamaño máximo: {0} MB"));

        // Two buttons, browse then delete. The delete button has no left margin, so it sits right
        // next to browse.
        var marcoNuevo = CrearMarcoArchivo("CurriculumNuevo.Nombre",
            CrearBotonImagen("cvclip_secondary.png", "ExaminarCVCommand", new Thickness(10)),
            CrearBotonImagen("borrar_secondary.png", "BorrarCVCommand", new Thickness(0, 10, 10, 10)));

        var avisoFalta = new Label
        {
            Text = "Introduce tu currículum.",
            Margin = new Thickness(10, 0, 0, 10),
            TextColor = Colors.Red
        };
        // The red hint is shown only while FaltaCV is true.
        avisoFalta.SetBinding(VisualElement.IsVisibleProperty, "FaltaCV");

        var panel = new VerticalStackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Fill,
            Padding = new Thickness(10),
            Margin = new Thickness(0)
        };
        panel.Children.Add(etiquetaActual);
        panel.Children.Add(marcoActual);
        panel.Children.Add(etiquetaNuevo);
        panel.Children.Add(marcoNuevo);
        panel.Children.Add(avisoFalta);

        // A top margin of -40 lifts the card over the bottom of the header.
        var tarjeta = new Frame
        {
            Style = Recurso("cardButtonStyle") as Style,
            Margin = new Thickness(20, -40, 20, 0),
            Padding = new Thickness(10),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HasShadow = true,
            Content = panel
        };
        // Hidden during the first load, when the shimmer placeholder stands in for it.
        tarjeta.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusyInicial", converter: new InvertedBoolConverter()));
        return tarjeta;
    }

    /// <summary>
    /// Builds a bordered row: a file-name label, then each button in the order given. With no
    /// buttons the row holds only the label.
    /// </summary>
    private Frame CrearMarcoArchivo(string rutaNombre, params ImageButton[] botones)
    {
        var nombre = new Label
        {
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center,
            Padding = new Thickness(10)
        };
        // The path may be nested, such as "CurriculumActual.Nombre", and is resolved against the
        // BindingContext.
        nombre.SetBinding(Label.TextProperty, new Binding(rutaNombre, BindingMode.TwoWay));
        // The first colour applies in the light theme and the second in the dark theme.
        nombre.SetAppThemeColor(Label.TextColorProperty, ColorRecurso("Blue200Accent"), ColorRecurso("Gray400"));

        // Spacing 0, so button margins alone set the gaps.
        var fila = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Spacing = 0,
            Margin = new Thickness(0),
            Padding = new Thickness(0),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Fill
        };
        fila.Children.Add(nombre);
        // Buttons take their end alignment from CrearBotonImagen and land after the label.
        foreach (var boton in botones)
        {
            fila.Children.Add(boton);
        }

        // A fixed height of 50 keeps both file rows the same size.
        var marco = new Frame
        {
            Margin = new Thickness(0, 0, 0, 10),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Padding = new Thickness(0),
            HeightRequest = 50,
            BackgroundColor = ColorRecurso("White"),
            Content = fila
        };
        // The border follows the same light/dark colour pair as the label text.
        marco.SetAppThemeColor(Microsoft.Maui.Controls.Frame.BorderColorProperty, ColorRecurso("Blue200Accent"), ColorRecurso("Gray400"));
        return marco;
    }

    /// <summary>
    /// Builds a 25x25 icon button. The command comes by binding path, so it only works if the
    /// BindingContext exposes a property with that name.
    /// </summary>
    private static ImageButton CrearBotonImagen(string imagen, string comando, Thickness margen)
    {
        var boton = new ImageButton
        {
            Source = ImageSource.FromFile(imagen),
            Margin = margen,
            HeightRequest = 25,
            WidthRequest = 25,
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Center
        };
        // The binding path comes from the comando parameter, such as "ExaminarCVCommand".
        boton.SetBinding(ImageButton.CommandProperty, comando);
        return boton;
    }

    private Frame CrearConfirmacion()
    {
        // RepeatCount 0 plays the sent animation once. Animation is enabled only while
        // SolicitudEnviada is true, which is when the card becomes visible.
        lottieEnviada = new SKLottieView
        {
            RepeatCount = 0,
            Source = new SKFileLottieImageSource { File = "sent.json" },
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(0, 0, 0, 0),
            HeightRequest = 200,
            WidthRequest = 200
        };
        lottieEnviada.SetBinding(SKAnimatedSurfaceView.IsAnimationEnabledProperty, "SolicitudEnviada");

        // The negative vertical margin pulls the text up into the 200-pixel animation box.
        var textoExito = new Label
        {
            Margin = new Thickness(0, -40),
            Text = "¡Currículum actualizado correctamente!",
            HorizontalOptions = LayoutOptions.Center,
            TextColor = Colors.DarkGreen
        };

        // A margin of 40 above and below separates this line from the success text and the button.
        var textoSeguir = new Label
        {
            Margin = new Thickness(0, 40),
            Text = "Ya puedes seguir revisando tus datos...",
            HorizontalOptions = LayoutOptions.Center,
            TextColor = ColorRecurso("Primary")
        };

        // Kept in a field so the page can reach the button directly.
        btnVolver = new SimpleButton
        {
            Text = "Continuar",
            Margin = new Thickness(10),
            WidthRequest = 120,
            BorderColor = ColorRecurso("Secondary"),
            CornerRadius = new CornerRadius(10),
            BorderThickness = 1,
            BackgroundColor = Colors.White,
            TextColor = ColorRecurso("Secondary")
        };
        // Continuing is handled by a page event, not by a view-model command.
        btnVolver.Clicked += btnVolver_Clicked;

        var panel = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        panel.Children.Add(lottieEnviada);
        panel.Children.Add(textoExito);
        panel.Children.Add(textoSeguir);
        panel.Children.Add(btnVolver);

        // A fixed height of 350 holds the animation, the two lines of text and the button, and a
        // top margin of -30 overlaps the header.
        var confirmacion = new Frame
        {
            ZIndex = 2,
            Margin = new Thickness(20, -30, 20, 0),
            Style = Recurso("cardButtonStyle") as Style,
            Padding = new Thickness(0),
            HeightRequest = 350,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HasShadow = true,
            VerticalOptions = LayoutOptions.StartAndExpand,
            Content = panel
        };
        // Shown only after the request is sent, the mirror of the form's binding.
        confirmacion.SetBinding(VisualElement.IsVisibleProperty, "SolicitudEnviada");
        return confirmacion;
    }

    /// <summary>
    /// Returns null when there is no current Application or the key is absent. Callers use as, so a
    /// value of the wrong type also becomes null instead of throwing.
    /// </summary>
    private static object Recurso(string clave)
    {
        return Application.Current != null && Application.Current.Resources.TryGetValue(clave, out var valor) ? valor : null;
    }

    /// <summary>
    /// Gives null if the key is missing or does not hold a Color. Setting a null colour on a
    /// property leaves it with no explicit colour.
    /// </summary>
    private static Color ColorRecurso(string clave)
    {
        return Recurso(clave) as Color;
    }
}
