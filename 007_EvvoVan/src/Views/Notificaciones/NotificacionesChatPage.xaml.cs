/*
 * Builds a chat screen entirely in code and drives it from an SMSViewModel. InitializeComponent
 * first fills the page resource dictionary with styles and message templates. It then lays out a
 * header, the bound message list and an entry row whose editor and button both bind to
 * ExecuteSendCommand. Bindings are set by path and resolve once the view model becomes the
 * BindingContext. Loading starts in OnAppearing, and the list is scrolled to its last message when
 * loading ends, when the list loads and on the view model's search event.
 */
using Microsoft.Maui.Controls.Xaml.Diagnostics;
using Microsoft.Maui.Controls.Shapes;
using CommunityToolkit.Maui.Converters;
using EvvoVan.Controls.SMS;
using EvvoVan.ViewModels.SMS;

namespace EvvoVan.Views.Notificaciones;

public partial class NotificacionesChatPage : ContentPage
{
    private SMSViewModel _viewModel;
    private CollectionView collectionViewChats;
    private VerticalStackLayout layout;

    public NotificacionesChatPage()
    {
        InitializeComponent();

        _viewModel = new SMSViewModel(new Services.Data.DataSMS());

        _viewModel.DisplayFinalizado += TerminoCargaDatos;
        // The alert goes through the Dispatcher so it runs on the UI thread, whatever thread
        // raises the event.
        _viewModel.DisplayInvalidSMSPrompt += () => Dispatcher.Dispatch(async () => await DisplayAlert("¡Atención!", _viewModel.ErrorSMS, "Ok"));

        BindingContext = _viewModel;
    }

    private void InitializeComponent()
    {
        var recursos = new ResourceDictionary();
        Resources = recursos;

        var plantillaEmisor = new DataTemplate(new SenderMessageItemTemplateLoader { root = this }.LoadDataTemplate);
        recursos.Add("SenderMessageItemTemplate", plantillaEmisor);
        var plantillaReceptor = new DataTemplate(new ReceiverMessageItemTemplateLoader { root = this }.LoadDataTemplate);
        recursos.Add("ReceiverMessageItemTemplate", plantillaReceptor);
        recursos.Add("MessageDataTemplateSelector", new MyTemplateSelector
        {
            SenderMessageTemplate = plantillaEmisor,
            ReceiverMessageTemplate = plantillaReceptor
        });

        recursos.Add("RecentChatCollectionStyle", CrearEstilo(typeof(CollectionView),
            Ajuste(CollectionView.MarginProperty, new Thickness(12, 24, 12, 0))));
        recursos.Add("RecentChatAdornerStyle", CrearEstilo(typeof(BoxView),
            Ajuste(BoxView.ColorProperty, Colors.White),
            Ajuste(BoxView.CornerRadiusProperty, new CornerRadius(18, 0, 18, 0)),
            Ajuste(BoxView.MarginProperty, new Thickness(0, 10, 0, 0))));
        recursos.Add("RecentChatAdornerStyle2", CrearEstilo(typeof(BoxView),
            Ajuste(BoxView.ColorProperty, BuscarRecurso("Primary")),
            Ajuste(BoxView.CornerRadiusProperty, new CornerRadius(0, 0, 18, 18)),
            Ajuste(BoxView.MarginProperty, new Thickness(0))));
        recursos.Add("RecentImageContainerStyle", CrearEstilo(typeof(Grid),
            Ajuste(Grid.VerticalOptionsProperty, LayoutOptions.Center),
            Ajuste(Grid.HeightRequestProperty, 50d),
            Ajuste(Grid.WidthRequestProperty, 50d)));
        recursos.Add("RecentEllipseStyle", CrearEstilo(typeof(Ellipse),
            Ajuste(Ellipse.HeightRequestProperty, 50d),
            Ajuste(Ellipse.WidthRequestProperty, 50d),
            Ajuste(Ellipse.MarginProperty, new Thickness(30, 15, 0, 10))));
        recursos.Add("RecentImageStyle", CrearEstilo(typeof(Image),
            Ajuste(Image.HorizontalOptionsProperty, LayoutOptions.Center),
            Ajuste(Image.VerticalOptionsProperty, LayoutOptions.Center),
            Ajuste(Image.HeightRequestProperty, 40d),
            Ajuste(Image.MarginProperty, new Thickness(30, 15, 0, 10))));
        recursos.Add("ChatEntryBackgroundColor", Color.FromRgb(247, 247, 248));
        recursos.Add("ChatEntryContainerStyle", CrearEstilo(typeof(Frame),
            Ajuste(Microsoft.Maui.Controls.Frame.BackgroundColorProperty, BuscarRecurso("ChatEntryBackgroundColor")),
            Ajuste(Microsoft.Maui.Controls.Frame.HeightRequestProperty, 72d),
            Ajuste(Microsoft.Maui.Controls.Frame.CornerRadiusProperty, 32f),
            Ajuste(Microsoft.Maui.Controls.Frame.HasShadowProperty, false),
            Ajuste(Microsoft.Maui.Controls.Frame.PaddingProperty, new Thickness(4)),
            Ajuste(Microsoft.Maui.Controls.Frame.MarginProperty, new Thickness(12))));
        recursos.Add("ChatEntryStyle", CrearEstilo(typeof(Entry),
            Ajuste(Entry.FontSizeProperty, 12d),
            Ajuste(Entry.VerticalOptionsProperty, LayoutOptions.Center),
            Ajuste(Entry.MarginProperty, new Thickness(6, 10))));
        recursos.Add("SearchButtonContainerStyle", CrearEstilo(typeof(Grid),
            Ajuste(Grid.HorizontalOptionsProperty, LayoutOptions.End),
            Ajuste(Grid.WidthRequestProperty, 40d)));
        recursos.Add("SearchButtonEllipseStyle", CrearEstilo(typeof(BoxView),
            Ajuste(BoxView.ColorProperty, BuscarRecurso("Primary")),
            Ajuste(BoxView.CornerRadiusProperty, new CornerRadius(32)),
            Ajuste(BoxView.HeightRequestProperty, 45d),
            Ajuste(BoxView.WidthRequestProperty, 45d),
            Ajuste(BoxView.VerticalOptionsProperty, LayoutOptions.Center)));
        recursos.Add("SearchButtonImageStyle", CrearEstilo(typeof(Image),
            Ajuste(Image.HeightRequestProperty, 40d),
            Ajuste(Image.AspectProperty, Aspect.AspectFit),
            Ajuste(Image.HorizontalOptionsProperty, LayoutOptions.Center),
            Ajuste(Image.VerticalOptionsProperty, LayoutOptions.Center)));

        var raiz = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(new GridLength(80)),
                new RowDefinition(GridLength.Star),
                new RowDefinition(new GridLength(80)),
                new RowDefinition(new GridLength(10))
            }
        };

        // Encabezado con el usuario y la empresa
        var encabezado = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(60)),
                new ColumnDefinition(GridLength.Star)
            }
        };
        encabezado.SetValue(VisualElement.BackgroundColorProperty, BuscarRecurso("White"));

        var elipse = new Ellipse { Style = (Style)BuscarRecurso("RecentEllipseStyle") };
        elipse.SetValue(Shape.FillProperty, BuscarRecurso("Blue400Accent"));
        encabezado.Add(elipse, 0);

        var imagen = new Image
        {
            ZIndex = 1,
            Source = ImageSource.FromFile("emoji3.png"),
            Style = (Style)BuscarRecurso("RecentImageStyle")
        };
        encabezado.Add(imagen, 0);

        var nombreUsuario = new Label
        {
            ZIndex = 1,
            TextColor = Colors.White,
            FontSize = 18,
            FontFamily = "RobotoRegular",
            HorizontalOptions = LayoutOptions.StartAndExpand,
            MaxLines = 1,
            LineBreakMode = LineBreakMode.TailTruncation,
            Margin = new Thickness(20, 25, 5, 5)
        };
        nombreUsuario.SetBinding(Label.TextProperty, "NombreUsuarioNET4");
        encabezado.Add(nombreUsuario, 1);

        var empresa = new Label
        {
            ZIndex = 1,
            FontSize = 12,
            FontFamily = "RobotoRegular",
            HorizontalOptions = LayoutOptions.StartAndExpand,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1,
            Margin = new Thickness(20, 44, 5, 5)
        };
        empresa.SetBinding(Label.TextProperty, "Empresa");
        empresa.SetValue(Label.TextColorProperty, BuscarRecurso("Blue400Accent"));
        encabezado.Add(empresa, 1);

        var adornoEncabezado = new BoxView { Style = (Style)BuscarRecurso("RecentChatAdornerStyle2") };
        Grid.SetColumnSpan(adornoEncabezado, 2);
        encabezado.Add(adornoEncabezado);

        raiz.Add(encabezado);

        // Lista de mensajes
        var cuerpo = new Grid { ZIndex = 2 };
        cuerpo.Add(new BoxView { Style = (Style)BuscarRecurso("RecentChatAdornerStyle") });

        var contenedorLista = new Grid
        {
            ZIndex = 3,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };

        collectionViewChats = new CollectionView { Margin = new Thickness(10, 15, 10, 45) };
        collectionViewChats.Loaded += collectionViewChats_Loaded;
        collectionViewChats.SetBinding(ItemsView.ItemsSourceProperty, "SMSChatCollection");
        collectionViewChats.SetValue(ItemsView.ItemTemplateProperty, BuscarRecurso("MessageDataTemplateSelector"));
        contenedorLista.Add(collectionViewChats);

        cuerpo.Add(contenedorLista);
        raiz.Add(cuerpo, 0, 1);

        // Zona de escritura
        layout = new VerticalStackLayout
        {
            ZIndex = 3,
            BackgroundColor = Colors.White,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(5, 0, 5, 20)
        };

        var textoActualizando = new Label
        {
            Margin = new Thickness(5),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Start,
            FontFamily = "RobotoLight",
            FontSize = 14,
            VerticalTextAlignment = Microsoft.Maui.TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1,
            Text = "Actualizando..."
        };
        textoActualizando.SetValue(Label.TextColorProperty, BuscarRecurso("Secondary"));

        var tarjetaActualizando = new Frame
        {
            Style = (Style)BuscarRecurso("cardButtonStyle"),
            HeightRequest = 80,
            Padding = new Thickness(0),
            Margin = new Thickness(10, 10, 5, 10),
            Content = textoActualizando
        };

        var shimmer = new DevExpress.Maui.Controls.ShimmerView
        {
            WaveWidth = 0.5,
            ZIndex = 3,
            Margin = new Thickness(5, -105, 10, 5),
            WaveBackgroundOpacity = 1,
            BackgroundColor = Colors.White,
            LoadingView = tarjetaActualizando
        };
        shimmer.SetBinding(VisualElement.IsVisibleProperty, "IsBusyInicial");
        shimmer.SetBinding(DevExpress.Maui.Controls.ShimmerView.IsLoadingProperty, "IsBusyInicial");
        layout.Add(shimmer);

        layout.Add(new BoxView
        {
            Color = Colors.LightGray,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 0.3,
            Margin = new Thickness(0, 0, 0, 10)
        });

        var filaEnvio = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Padding = new Thickness(10, 0, 10, 0),
            Margin = new Thickness(0),
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        var editorMensaje = new DevExpress.Maui.Editors.MultilineEdit
        {
            ReserveBottomTextLine = true,
            MinLineCount = 1,
            HelpTextColor = Colors.Red,
            BorderThickness = 0,
            PlaceholderText = "Escribe tu mensaje aquí...",
            ReturnType = Microsoft.Maui.ReturnType.Done,
            AutofillContentType = DevExpress.Maui.Editors.AutofillContentType.None,
            BorderColor = Colors.White,
            CornerRadius = new CornerRadius(20),
            TextHorizontalAlignment = Microsoft.Maui.TextAlignment.Start,
            TextVerticalAlignment = Microsoft.Maui.TextAlignment.Center,
            ClearIconVisibility = DevExpress.Maui.Core.IconVisibility.Auto,
            IconVerticalAlignment = LayoutAlignment.Center,
            Style = (Style)BuscarRecurso("MultilineEditStyle"),
            BoxPadding = new Thickness(10),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center
        };
        editorMensaje.Focused += MultilineEdit_Focused;
        editorMensaje.Unfocused += MultilineEdit_Unfocused;
        editorMensaje.SetValue(VisualElement.BackgroundColorProperty, BuscarRecurso("White"));
        editorMensaje.SetValue(DevExpress.Maui.Editors.EditBase.FocusedBorderColorProperty, BuscarRecurso("White"));
        editorMensaje.SetBinding(DevExpress.Maui.Editors.EditBase.ErrorTextProperty, "TextoEnviar.Error");
        editorMensaje.SetBinding(DevExpress.Maui.Editors.EditBase.HasErrorProperty,
                                 new Binding("TextoEnviar.IsValid", converter: new InvertedBoolConverter()));
        editorMensaje.SetBinding(DevExpress.Maui.Editors.TextEditBase.TextProperty, "TextoEnviar.Value");
        editorMensaje.SetBinding(DevExpress.Maui.Editors.EditBase.EndIconCommandProperty, "ExecuteSendCommand");
        filaEnvio.Add(editorMensaje);

        var iconoEnviar = new Label
        {
            Text = "➤",
            FontSize = 40,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        iconoEnviar.SetValue(Label.TextColorProperty, BuscarRecurso("Primary"));

        var botonEnviar = new DevExpress.Maui.Controls.SimpleButton
        {
            HorizontalOptions = LayoutOptions.End,
            Padding = new Thickness(0),
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 70,
            HeightRequest = 50,
            Margin = new Thickness(5, -20, 5, 5),
            Content = iconoEnviar
        };
        botonEnviar.SetBinding(DevExpress.Maui.Controls.SimpleButton.CommandProperty, "ExecuteSendCommand");
        filaEnvio.Add(botonEnviar);

        layout.Add(filaEnvio);
        raiz.Add(layout, 0, 2);

        Content = raiz;
    }

    /// <summary>
    /// Looks in the page dictionary first, then in the application's, and returns null when neither
    /// has the key. "Primary" and "White" come from the application, while
    /// "ChatEntryBackgroundColor" must be added to the page before the style that reads it.
    /// </summary>
    private object BuscarRecurso(string clave)
    {
        if (Resources.TryGetValue(clave, out var valor))
            return valor;

        Microsoft.Maui.Controls.Application.Current?.Resources.TryGetValue(clave, out valor);
        return valor;
    }

    private static Style CrearEstilo(Type tipo, params Setter[] ajustes)
    {
        var estilo = new Style(tipo);
        foreach (var ajuste in ajustes)
            estilo.Setters.Add(ajuste);
        return estilo;
    }

    private static Setter Ajuste(BindableProperty propiedad, object valor)
    {
        return new Setter { Property = propiedad, Value = valor };
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        _viewModel.CargaDatos();

        _viewModel.GenerarSearchMessageEvent +=
                             (object send, EventArgs args) =>
                             {
                                 // The event sender is the view model; an empty collection scrolls
                                 // to index 0 instead of computing -1.
                                 if (((SMSViewModel)send).SMSChatCollection.Count > 0)
                                     collectionViewChats.ScrollTo(((SMSViewModel)send).SMSChatCollection.Count - 1, position: ScrollToPosition.Start, animate: true);
                                 else
                                     collectionViewChats.ScrollTo(0, position: ScrollToPosition.Start, animate: true);
                             };
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    /// <summary>
    /// On the main thread, once initial loading is over, clears the entry text and error, then
    /// scrolls to the last item. For example, 5 messages scroll to index 4, and an empty list
    /// scrolls to 0.
    /// </summary>
    private void TerminoCargaDatos()
    {
        Device.BeginInvokeOnMainThread(async () =>
        {
            if (_viewModel.IsBusyInicial == false)
            {
                _viewModel.TextoEnviar.Error = "";
                _viewModel.TextoEnviar.Value = "";
                if (_viewModel.SMSChatCollection != null)
                {
                    if (_viewModel.SMSChatCollection.Count > 0)
                        collectionViewChats.ScrollTo(_viewModel.SMSChatCollection.Count - 1,
                                                 position: ScrollToPosition.Start,
                                                 animate: true);
                    else
                        collectionViewChats.ScrollTo(0, position: ScrollToPosition.Start, animate: true);
                }

            }

        });
    }

    private async void collectionViewChats_Loaded(object sender, EventArgs e)
    {
        if (_viewModel.SMSChatCollection != null)
        {
            if (_viewModel.SMSChatCollection.Count > 0)
                collectionViewChats.ScrollTo(_viewModel.SMSChatCollection.Count - 1,
                                         position: ScrollToPosition.Start,
                                         animate: true);
            else
                collectionViewChats.ScrollTo(0, position: ScrollToPosition.Start, animate: true);
        }
    }

    private void MultilineEdit_Unfocused(object sender, FocusEventArgs e)
    {
        // Puts back the margin the layout was given at construction.
        layout.Margin = new Thickness(5, 0, 5, 20);
    }

    private void MultilineEdit_Focused(object sender, FocusEventArgs e)
    {
    }
}
