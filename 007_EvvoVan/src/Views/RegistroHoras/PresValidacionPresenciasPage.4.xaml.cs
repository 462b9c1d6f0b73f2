/*
 * Builds, in code, the card that the prevalidation page shows for each presence record, and
 * handles taps on those cards. CrearTarjetaPresencia creates one horizontal row per item. The row
 * holds a checkbox frame and a button card that shows the record's period, contract, start date,
 * branch, category, client, centre and its viewed and validated states. Styles and colours come
 * from BuscarRecurso, which looks in the page resources first and then in the application
 * resources. Each card's button carries its own item as CommandParameter, and SimpleButton_Clicked
 * checks that parameter's type before reading it as a PresValidacionPresenciasDTO.
 */
using EvvoVan.Middleware;
using EvvoVan.Middleware.Globals.HtmlToRtf;
using EvvoVan.Middleware.Globals.LayOuts.Dialogos;
using EvvoVan.Middleware.Globals.LayOuts.Dialogos.FullScreenDialog;
using EvvoVan.Middleware.Globals.LayOuts.Dialogos.ScrollableDialog;
using EvvoVan.Middleware.Globals.LayOuts.LookUpSearch;
using EvvoVan.Middleware.Globals.LayOuts.Temporizadores;
using EvvoVan.Middleware.Globals.Servicios.Main.AppMenuRoot;
using EvvoVan.Middleware.Globals.Servicios.Main.DBase;
using EvvoVan.Middleware.Globals.Servicios.Main.Enumerados;
using EvvoVan.Middleware.Globals.Servicios.Main.GlobalFont;
using EvvoVan.Middleware.Globals.Servicios.Main.LiveData;
using EvvoVan.Middleware.Globals.Servicios.Main.Mensajes;
using EvvoVan.Models.DTO.Catalogos;
using EvvoVan.Models.DTO.RegistroHoras;
using EvvoVan.Models.DTO.Validaciones;
using EvvoVan.Models.Entity.Reporte;
using EvvoVan.Models.Entity.Tables;
using EvvoVan.ViewModels.Main.MenuRoot;
using EvvoVan.ViewModels.RegistroHoras;
using DevExpress.Maui.CollectionView;
using DevExpress.Maui.Controls;
using DevExpress.Maui.Editors;
using Font = Microsoft.Maui.Font;
using Color = Microsoft.Maui.Graphics.Color;

namespace EvvoVan.Views.RegistroHoras;

//  RESPONSABLE DE LA PAGINA CRUD PREVALIDACION PRESENCIAS
public partial class PresValidacionPresenciasPage : ContentPage
{
    /// <summary>
    /// Every button built by CrearTarjetaPresencia subscribes to this handler, so one method serves
    /// all cards; which card was tapped is known only through the sender's CommandParameter.
    /// </summary>
    private void SimpleButton_Clicked(object? sender, EventArgs e)
    {
        // Returns early if the event comes from anything other than a SimpleButton, so the cast on
        // the next line cannot fail.
        if (sender is not SimpleButton) { return; }
        SimpleButton nBtn = (SimpleButton)sender;

        // Also returns while CommandParameter is null, for example before the card's
        // BindingContext has been set, because a null value does not match the type pattern.
        if (nBtn.CommandParameter is not PresValidacionPresenciasDTO) { return; }

        PresValidacionPresenciasDTO PresDTO = (PresValidacionPresenciasDTO)nBtn.CommandParameter;
    }

    // Busca un recurso estatico en la pagina y, si no existe, en la aplicacion
    private object? BuscarRecurso(string key)
    {
        // Page-level resources win: if both the page and the application define the same key, the
        // page's value is returned.
        if (Resources.TryGetValue(key, out object valor)) { return valor; }
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object valorApp)) { return valorApp; }
        // Callers pass this result straight to SetValue without checking it, so a missing key sets
        // the property to null instead of leaving it unchanged.
        return null;
    }

    // Plantilla de cada tarjeta de presencia del listado
    private DataTemplate PlantillaPresencia => new DataTemplate(CrearTarjetaPresencia);

    /// <summary>
    /// Factory that the DataTemplate calls once per card, so each call builds a new visual tree.
    /// Every binding without an explicit source resolves against the item that the list assigns as
    /// BindingContext.
    /// </summary>
    private object CrearTarjetaPresencia()
    {
        // These two colours are the default text colour for the state labels (orange) and the
        // colour the triggers apply when a value is "S" (green).
        Color colorNaranja = Color.FromArgb("#E39E30");
        Color colorVerde = Color.FromArgb("#6BB618");

        StackLayout nRaiz = new()
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            Margin = new Thickness(0),
            Padding = new Thickness(0)
        };

        // Marco con la casilla de preparado para validar
        Frame nFrameCheck = new()
        {
            ZIndex = 3,
            HasShadow = true,
            Padding = new Thickness(0, 5),
            Margin = new Thickness(5, 5, -14, 5),
            HorizontalOptions = LayoutOptions.Start,
            CornerRadius = 0,
            VerticalOptions = LayoutOptions.Start
        };
        // The binding names checkPendientes as its source, so it ignores the item. Toggling that
        // page control shows or hides the checkbox on every card at once. With ZIndex 3 and a
        // right margin of -14, this frame overlaps the card frame (ZIndex 2) and draws on top of
        // it.
        nFrameCheck.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsChecked", source: checkPendientes));
        nFrameCheck.SetValue(VisualElement.StyleProperty, BuscarRecurso("cardButtonStyle"));

        CheckEdit nCheck = new()
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start,
            Margin = new Thickness(3, 5)
        };
        nCheck.SetValue(CheckEdit.CheckBoxColorProperty, BuscarRecurso("Blue300Accent"));
        // Ties the checkbox to the item's PreparadoParaValidar property, so each card shows its
        // own record's flag.
        nCheck.SetBinding(CheckEdit.IsCheckedProperty, new Binding("PreparadoParaValidar"));
        nCheck.SetValue(CheckEdit.CheckedCheckBoxColorProperty, BuscarRecurso("Primary"));
        nFrameCheck.Content = nCheck;
        nRaiz.Children.Add(nFrameCheck);

        // Tarjeta con los datos de la presencia
        Frame nFrameTarjeta = new()
        {
            ZIndex = 2,
            Padding = new Thickness(0),
            Margin = new Thickness(5),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Fill
        };
        nFrameTarjeta.SetValue(VisualElement.StyleProperty, BuscarRecurso("cardButtonStyle"));

        SimpleButton nBoton = new()
        {
            CornerRadius = new CornerRadius(10),
            Padding = new Thickness(0),
            Margin = new Thickness(0),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Fill
        };
        // The handler is attached to each new button built here; no code shown removes it.
        nBoton.Clicked += SimpleButton_Clicked;
        // The path "." binds the whole item, which is exactly the object SimpleButton_Clicked
        // tests and casts.
        nBoton.SetBinding(SimpleButton.CommandParameterProperty, new Binding("."));

        StackLayout nContenido = new()
        {
            Orientation = StackOrientation.Horizontal,
            Spacing = 0,
            Padding = new Thickness(0),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Fill
        };

        StackLayout nDatos = new()
        {
            Orientation = StackOrientation.Vertical,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Fill
        };

        // Periodo y contrato
        StackLayout nCabecera = new() { Orientation = StackOrientation.Horizontal };

        Label lblPeriodo = new()
        {
            Margin = new Thickness(15, 10, 0, 5),
            HorizontalOptions = LayoutOptions.StartAndExpand,
            VerticalOptions = LayoutOptions.Start,
            HorizontalTextAlignment = TextAlignment.Start,
            FontSize = 13,
            VerticalTextAlignment = TextAlignment.Start
        };
        lblPeriodo.SetValue(Label.TextColorProperty, BuscarRecurso("Secondary"));
        // The value is inserted into the text, for example Periodo "Marzo" shows as "Período:
        // Marzo".
        lblPeriodo.SetBinding(Label.TextProperty, new Binding("Periodo", stringFormat: "Período: {0}"));
        nCabecera.Children.Add(lblPeriodo);

        Label lblContrato = new()
        {
            Margin = new Thickness(5, 10, 10, 0),
            HorizontalOptions = LayoutOptions.EndAndExpand,
            VerticalOptions = LayoutOptions.Start,
            HorizontalTextAlignment = TextAlignment.Center,
            FontSize = 10,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1
        };
        lblContrato.SetValue(Label.TextColorProperty, BuscarRecurso("Blue300Accent"));
        // The D6 specifier zero-pads an integer to six digits, so a Contrato of 1234 shows as
        // "Contrato: 001234".
        lblContrato.SetBinding(Label.TextProperty, new Binding("Contrato", stringFormat: "Contrato: {0:D6}"));
        nCabecera.Children.Add(lblContrato);
        nDatos.Children.Add(nCabecera);

        // Fecha de inicio del contrato
        Label lblFechaInicio = new()
        {
            Margin = new Thickness(15, 5, 15, 0),
            HorizontalOptions = LayoutOptions.StartAndExpand,
            VerticalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Start,
            FontSize = 12,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation
        };
        lblFechaInicio.SetValue(Label.TextColorProperty, BuscarRecurso("Blue200Accent"));
        // MMMM writes the full month name in the current culture, so the label text depends on the
        // device language.
        lblFechaInicio.SetBinding(Label.TextProperty, new Binding("FechaInicioContrato", stringFormat: "Fecha inicio contrato: {0:dd MMMM yyyy}"));
        nDatos.Children.Add(lblFechaInicio);

        // Sucursal
        Label lblSucursal = new()
        {
            Margin = new Thickness(15, -1, 15, 0),
            HorizontalOptions = LayoutOptions.StartAndExpand,
            VerticalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Start,
            FontSize = 12,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 2
        };
        lblSucursal.SetValue(Label.TextColorProperty, BuscarRecurso("Blue200Accent"));
        // MaxLines 2 with tail truncation lets a long branch name wrap once and then end in an
        // ellipsis.
        lblSucursal.SetBinding(Label.TextProperty, new Binding("NombreSucursal", stringFormat: "Sucursal: {0}"));
        nDatos.Children.Add(lblSucursal);

        // Categoria
        StackLayout nCategoria = new() { Orientation = StackOrientation.Horizontal };
        nCategoria.Children.Add(new Image
        {
            Source = ImageSource.FromFile("education_primary.png"),
            Margin = new Thickness(15, 10, 10, 0),
            HeightRequest = 10
        });

        Label lblCategoria = new()
        {
            Margin = new Thickness(5, 10, 0, 0),
            HorizontalOptions = LayoutOptions.StartAndExpand,
            VerticalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Start,
            FontSize = 11,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 2
        };
        lblCategoria.SetValue(Label.TextColorProperty, BuscarRecurso("Blue200Accent"));
        // The "{0}" format only turns the category into text; unlike the other fields, no label
        // prefix is added, because the icon before it identifies the field.
        lblCategoria.SetBinding(Label.TextProperty, new Binding("Categoria", stringFormat: "{0}"));
        nCategoria.Children.Add(lblCategoria);
        nDatos.Children.Add(nCategoria);

        // Cliente
        StackLayout nCliente = new() { Orientation = StackOrientation.Horizontal };
        nCliente.Children.Add(new Image
        {
            Source = ImageSource.FromFile("marker_primary.png"),
            Margin = new Thickness(15, 0, 10, 0),
            HeightRequest = 10
        });

        Label lblCliente = new()
        {
            Margin = new Thickness(5, 0, 5, 0),
            HorizontalOptions = LayoutOptions.StartAndExpand,
            VerticalOptions = LayoutOptions.End,
            HorizontalTextAlignment = TextAlignment.Start,
            FontSize = 11,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 2
        };
        lblCliente.SetValue(Label.TextColorProperty, BuscarRecurso("Blue200Accent"));
        // Client and centre rows reuse the same marker icon; the centre row is told apart by the
        // parentheses added to its text.
        lblCliente.SetBinding(Label.TextProperty, new Binding("NombreCliente", stringFormat: "{0}"));
        nCliente.Children.Add(lblCliente);
        nDatos.Children.Add(nCliente);

        // Centro del cliente
        StackLayout nCentro = new() { Orientation = StackOrientation.Horizontal };
        nCentro.Children.Add(new Image
        {
            Source = ImageSource.FromFile("marker_primary.png"),
            Margin = new Thickness(15, 0, 10, 5),
            HeightRequest = 10
        });

        Label lblCentro = new()
        {
            Margin = new Thickness(5, 0, 5, 5),
            HorizontalOptions = LayoutOptions.StartAndExpand,
            VerticalOptions = LayoutOptions.End,
            HorizontalTextAlignment = TextAlignment.Start,
            FontSize = 11,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 2
        };
        lblCentro.SetValue(Label.TextColorProperty, BuscarRecurso("Blue200Accent"));
        // Wraps the centre name in parentheses, for example "Norte" shows as "(Norte)".
        lblCentro.SetBinding(Label.TextProperty, new Binding("NombreCentroCliente", stringFormat: "({0})"));
        nCentro.Children.Add(lblCentro);
        nDatos.Children.Add(nCentro);

        // Estados de visualizacion y validacion
        StackLayout nEstados = new()
        {
            Orientation = StackOrientation.Horizontal,
            Margin = new Thickness(15, 10, 15, 10)
        };

        Label lblVisualizado = new()
        {
            TextColor = colorNaranja,
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Start,
            FontSize = 12,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1
        };
        // The text is bound to the raw Visualizado value. The two triggers below replace it only
        // for "S" or "N"; any other value is shown as is, in the orange set above.
        lblVisualizado.SetBinding(Label.TextProperty, new Binding("Visualizado"));

        // A DataTrigger compares the bound value with "S". While it matches, both setters apply,
        // and when it stops matching the label returns to the raw text and the orange colour.
        DataTrigger trgVisualizadoS = new(typeof(Label)) { Binding = new Binding("Visualizado"), Value = "S" };
        trgVisualizadoS.Setters.Add(new Setter { Property = Label.TextProperty, Value = "¡Visualizado!" });
        trgVisualizadoS.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = colorVerde });
        lblVisualizado.Triggers.Add(trgVisualizadoS);

        DataTrigger trgVisualizadoN = new(typeof(Label)) { Binding = new Binding("Visualizado"), Value = "N" };
        trgVisualizadoN.Setters.Add(new Setter { Property = Label.TextProperty, Value = "¡No visualizado!" });
        trgVisualizadoN.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Colors.IndianRed });
        lblVisualizado.Triggers.Add(trgVisualizadoN);
        nEstados.Children.Add(lblVisualizado);

        // A very narrow grey box, 0.3 units wide and 10 high, that works as a vertical divider
        // between the two state labels.
        nEstados.Children.Add(new BoxView
        {
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(10, 0, 10, 0),
            HeightRequest = 10,
            WidthRequest = 0.3,
            Color = Colors.LightGray
        });

        Label lblValidado = new()
        {
            TextColor = colorNaranja,
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Start,
            FontSize = 12,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1
        };
        // Works the same way as the viewed label: raw Validado text in orange unless a trigger
        // below matches "S" or "N".
        lblValidado.SetBinding(Label.TextProperty, new Binding("Validado"));

        DataTrigger trgValidadoS = new(typeof(Label)) { Binding = new Binding("Validado"), Value = "S" };
        trgValidadoS.Setters.Add(new Setter { Property = Label.TextProperty, Value = "¡Validado!" });
        trgValidadoS.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = colorVerde });
        lblValidado.Triggers.Add(trgValidadoS);

        DataTrigger trgValidadoN = new(typeof(Label)) { Binding = new Binding("Validado"), Value = "N" };
        // For "N" this label says the record is still pending validation rather than "not
        // validated", matching the red side bar.
        trgValidadoN.Setters.Add(new Setter { Property = Label.TextProperty, Value = "¡Pendiente de validar!" });
        trgValidadoN.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Colors.IndianRed });
        lblValidado.Triggers.Add(trgValidadoN);
        nEstados.Children.Add(lblValidado);

        nDatos.Children.Add(nEstados);
        nContenido.Children.Add(nDatos);

        // Barra lateral con el color del estado de validacion
        BoxView nBarra = new()
        {
            HorizontalOptions = LayoutOptions.End,
            WidthRequest = 3,
            Margin = new Thickness(0, -5, 0, 0)
        };

        // The bar has no base colour of its own. For "S" it turns green, for "N" IndianRed, and
        // for any other Validado value it keeps BoxView's default colour.
        DataTrigger trgBarraS = new(typeof(BoxView)) { Binding = new Binding("Validado"), Value = "S" };
        trgBarraS.Setters.Add(new Setter { Property = BoxView.ColorProperty, Value = colorVerde });
        nBarra.Triggers.Add(trgBarraS);

        DataTrigger trgBarraN = new(typeof(BoxView)) { Binding = new Binding("Validado"), Value = "N" };
        trgBarraN.Setters.Add(new Setter { Property = BoxView.ColorProperty, Value = Colors.IndianRed });
        nBarra.Triggers.Add(trgBarraN);
        nContenido.Children.Add(nBarra);

        // Assembly runs from the inside out: the content row goes into the button, the button into
        // the card frame, and the card frame into the root row after the checkbox frame, so the
        // checkbox sits to the left.
        nBoton.Content = nContenido;
        nFrameTarjeta.Content = nBoton;
        nRaiz.Children.Add(nFrameTarjeta);

        // The returned root row becomes the visual for a single list item.
        return nRaiz;
    }
}
