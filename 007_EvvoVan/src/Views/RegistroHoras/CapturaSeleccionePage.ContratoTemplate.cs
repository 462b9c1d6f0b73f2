/*
 * Builds, in code, the card shown for each contract on a page where the user picks a contract, and
 * wires a tap on that card to the page view model's command. The constructor hides the iOS list
 * and makes the injected view model the page's binding context. CrearPlantillaContrato nests the
 * header and the date rows inside a button inside a frame. Its bindings resolve against each
 * item's own binding context. BuscarRecurso looks up styles and colors by key, first in the page's
 * resources and then in the application's.
 */
namespace EvvoVan.Views.RegistroHoras;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using EvvoVan.ViewModels.RegistroHoras;
using SimpleButton = DevExpress.Maui.Controls.SimpleButton;

public partial class CapturaSeleccionePage : ContentPage, IQueryAttributable
{
    public CapturaSeleccionePage(CapturaSeleccioneViewModel viewModel)
    {
        // Must run first, because the named elements such as collectionViewiOS are only assigned
        // here.
        InitializeComponent();
        // Only the Android list is shown, as in SeleccionaContratoPage.
        collectionViewiOS.IsVisible = false;

        BindingContext = viewModel;
    }

    // Tarjeta de cada contrato de la lista
    private View CrearPlantillaContrato()
    {
        var imgCentro = new Image
        {
            HeightRequest = 35,
            WidthRequest = 35,
            VerticalOptions = LayoutOptions.Center,
            Source = ImageSource.FromFile("centro_trabajo_secondary.png")
        };
        Grid.SetColumn(imgCentro, 0);

        var lblCentro = new Label
        {
            HorizontalOptions = LayoutOptions.Start,
            Style = BuscarRecurso("TitleLabelStyle") as Style
        };
        lblCentro.SetValue(Label.TextColorProperty, BuscarRecurso("Secondary"));
        lblCentro.SetBinding(Label.TextProperty, "NombreCentroCliente");

        var lblCliente = new Label
        {
            HorizontalOptions = LayoutOptions.Start,
            Style = BuscarRecurso("SubTitleLabelStyle") as Style,
            Margin = new Thickness(1, -3, 0, 0)
        };
        lblCliente.SetBinding(Label.TextProperty, "NombreCliente");

        var stackNombres = new StackLayout { Margin = new Thickness(10, 0, 0, 0) };
        stackNombres.Children.Add(lblCentro);
        stackNombres.Children.Add(lblCliente);

        var stackCabecera = new StackLayout { Orientation = StackOrientation.Horizontal };
        stackCabecera.Children.Add(imgCentro);
        stackCabecera.Children.Add(stackNombres);

        var lblFechaInicio = new Label
        {
            StyleId = "lblFechaInicio",
            Margin = new Thickness(0),
            FontAttributes = FontAttributes.None,
            Style = BuscarRecurso("SubTitleLabelStyle") as Style
        };
        lblFechaInicio.SetValue(Label.TextColorProperty, BuscarRecurso("Gray500"));
        // The date is shown as day/month/year, with two digits for the day and two for the month,
        // after the fixed prefix.
        lblFechaInicio.SetBinding(Label.TextProperty, new Binding("FechaInicio", stringFormat: "Inicio del contrato: {0:dd/MM/yyyy}"));

        var stackFechaInicio = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Margin = new Thickness(0, 5, 0, 0)
        };
        stackFechaInicio.Children.Add(lblFechaInicio);

        var lblFechaFin = new Label
        {
            StyleId = "lblFechaFin",
            Margin = new Thickness(0),
            FontAttributes = FontAttributes.None,
            Style = BuscarRecurso("SubTitleLabelStyle") as Style
        };
        lblFechaFin.SetValue(Label.TextColorProperty, BuscarRecurso("Gray500"));
        // TargetNullValue makes a null FechaFinReal show an empty string instead of the prefix
        // with no date.
        lblFechaFin.SetBinding(Label.TextProperty, new Binding("FechaFinReal", stringFormat: "Fin del contrato: {0:dd/MM/yyyy}")
        {
            TargetNullValue = ""
        });

        var stackFechaFin = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Margin = new Thickness(0, 5, 0, 0)
        };
        // Hides the whole end-date row when HayFechaFinReal matches "False", so a contract with no
        // real end shows only its start date.
        var triggerSinFechaFin = new DataTrigger(typeof(StackLayout))
        {
            Binding = new Binding("HayFechaFinReal"),
            Value = "False"
        };
        triggerSinFechaFin.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
        stackFechaFin.Triggers.Add(triggerSinFechaFin);
        stackFechaFin.Children.Add(lblFechaFin);

        var stackFechas = new StackLayout();
        stackFechas.Children.Add(stackFechaInicio);
        stackFechas.Children.Add(stackFechaFin);

        var stackContenido = new StackLayout();
        stackContenido.Children.Add(stackCabecera);
        stackContenido.Children.Add(stackFechas);

        var btnContratoSelected = new SimpleButton
        {
            StyleId = "btnContratoSelected",
            CornerRadius = new CornerRadius(10),
            Padding = new Thickness(15),
            HorizontalContentAlignment = TextAlignment.Start,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Content = stackContenido
        };
        // The card's binding context is the contract item, so the command is looked up on the
        // nearest ancestor whose binding context is a CapturaSeleccioneViewModel.
        btnContratoSelected.SetBinding(SimpleButton.CommandProperty, new Binding("ContinuarCommand",
            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CapturaSeleccioneViewModel))));
        // The path "." passes the contract item itself to ContinuarCommand as its parameter.
        btnContratoSelected.SetBinding(SimpleButton.CommandParameterProperty, new Binding("."));

        // The frame has zero padding, so the button fills the whole card and the full card surface
        // responds to taps.
        return new Frame
        {
            Style = BuscarRecurso("cardButtonStyle") as Style,
            Padding = new Thickness(0),
            Margin = new Thickness(5),
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.StartAndExpand,
            Content = btnContratoSelected
        };
    }

    /// <summary>
    /// Returns null when neither dictionary has the key. Callers that cast with "as Style" then get
    /// a null style.
    /// </summary>
    private object BuscarRecurso(string clave)
    {
        if (Resources.TryGetValue(clave, out var valor))
            return valor;

        // Also returns null when there is no current Application.
        return Application.Current?.Resources.TryGetValue(clave, out valor) == true ? valor : null;
    }
}
