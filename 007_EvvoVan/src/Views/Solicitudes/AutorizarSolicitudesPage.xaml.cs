/*
 * Lists the requests to authorise as tappable cards and opens one for its decision. The view model
 * does the loading through CargaDatosAutorizar, which is always started on a background task and
 * not awaited. It runs once when the combo box first loads, again on each return to the page after
 * the first appearance, and on each search click. Cards come from PlantillaSolicitud, a template
 * built in code whose button sends taps to btnModificar_Clicked, which passes the tapped item to
 * the decision page under the key "SOLICITUD". Colours and texts on each card switch through data
 * triggers on the item's Estado and TipoSolicitud, with styles looked up first in the page's
 * resources and then in the application's.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.ViewModels.Solicitudes;

namespace EvvoVan.Views.Solicitudes;

/// <summary>
/// The requests the user authorises, filtered by company, centre and state; a card opens the
/// request for its decision.
/// </summary>
public partial class AutorizarSolicitudesPage : ContentPage
{
    /// <summary>
    /// Also the page's BindingContext, so the list and filters bind to it and every reload goes
    /// through it.
    /// </summary>
    private SolicitudesVacacionesViewModel viewModel;
    /// <summary>
    /// Set after the first ComboBoxEdit_Loaded, so the initial load runs only once even if Loaded
    /// is raised again.
    /// </summary>
    private bool bYaHePasado = false;
    /// <summary>
    /// False until the first OnAppearing; from then on each appearance reloads the list.
    /// </summary>
    private bool bRecargar = false;

    public AutorizarSolicitudesPage()
    {
        try
        {
            InitializeComponent();
            // Each card is built by the loader below, with this page handling its taps.
            collectionView.ItemTemplate = new DataTemplate(() => new PlantillaSolicitud { root = this }.LoadDataTemplate());
            Title = RoutesHelper.PageAutorizarSolicitudes.PageTitle;
            // Assigned in one expression so the field and the BindingContext are the same
            // instance.
            BindingContext = viewModel = new SolicitudesVacacionesViewModel();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// The first appearance leaves the load to ComboBoxEdit_Loaded; coming back from a request
    /// reloads the list, so a decided request leaves the pending ones.
    /// </summary>
    protected override void OnAppearing()
    {
        // The reload runs on a thread-pool task that is not awaited, so OnAppearing returns before
        // the list is refreshed.
        if (bRecargar)
            _ = Task.Run(() => viewModel.CargaDatosAutorizar());
        else
            bRecargar = true;
        base.OnAppearing();
    }

    private void ComboBoxEdit_Loaded(object sender, EventArgs e)
    {
        try
        {
            if (!bYaHePasado)
                _ = Task.Run(() => viewModel.CargaDatosAutorizar());
            bYaHePasado = true;
            // An open popup on the main page is closed and its reference cleared; CloseAsync is
            // not awaited, so the reference is dropped before the close completes.
            if (App.miMainPage.popup != null)
            {
                App.miMainPage.popup.CloseAsync();
                App.miMainPage.popup = null;
            }
        }
        catch (Exception)
        {
        }
    }

    private void btnBuscar_Clicked(object sender, EventArgs e)
    {
        // Starts a new load with the current filter values; quick repeated clicks each start their
        // own load.
        _ = Task.Run(() => viewModel.CargaDatosAutorizar());
    }

    private async void btnModificar_Clicked(object sender, EventArgs e)
    {
        try
        {
            // The button belongs to the card generated for an item, so its BindingContext is that
            // request; the cast expects the sender to be that SimpleButton.
            SolicitudVacaciones solicitud = (SolicitudVacaciones)((DevExpress.Maui.Controls.SimpleButton)sender).BindingContext;
            // The request travels as a navigation parameter; coming back from that page triggers
            // the reload in OnAppearing.
            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActAutorizarSolicitudes.PageRoute,
                new Dictionary<string, object> { { "SOLICITUD", solicitud } }, true, false);
        }
        catch (Exception)
        {
        }
    }

    private sealed partial class PlantillaSolicitud
    {
        /// <summary>
        /// Must be set before LoadDataTemplate runs, since FindResource and the tap wiring both
        /// dereference it.
        /// </summary>
        internal AutorizarSolicitudesPage root;

        /// <summary>
        /// Runs once for each item view the DataTemplate creates. It builds a frame holding a
        /// two-column grid, with a status stripe on the left and a button whose content is a
        /// nine-row detail grid.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var card = new VerticalStackLayout
            {
                Margin = new Thickness(5, 0, 2, 2),
                Padding = new Thickness(5, 0)
            };

            var frame = new Frame
            {
                Style = FindResource("cardButtonStyle") as Style,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 2, 0, 2),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            // Column 0 is a fixed 5-unit strip for the status colour; column 1 takes the remaining
            // width for the button.
            var rootGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(new GridLength(5)),
                    new ColumnDefinition(GridLength.Star))
            };

            // Light gray stays when Estado matches none of the five codes below.
            var statusStripe = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 10, 3, 10),
                Color = Colors.LightGray
            };
            Grid.SetColumn(statusStripe, 0);
            // One trigger per state code, each setting the stripe colour while Estado equals that
            // code; lbEstado repeats the same code-to-colour pairs.
            foreach (var (estado, color) in new[] { ("P", "#d4cf3d"), ("A", "#478a38"), ("X", "#960e0e"), ("R", "#960e0e"), ("T", "#bf8600") })
            {
                statusStripe.Triggers.Add(CreateTrigger(typeof(BoxView), new Binding("Estado"), estado,
                    CreateSetter(BoxView.ColorProperty, Color.FromArgb(color))));
            }
            rootGrid.Children.Add(statusStripe);

            var button = new DevExpress.Maui.Controls.SimpleButton
            {
                CornerRadius = new CornerRadius(10),
                Padding = new Thickness(10),
                VerticalOptions = LayoutOptions.FillAndExpand,
                MinimumHeightRequest = 140
            };
            Grid.SetColumn(button, 1);
            // A nested class can reach the page's private handler, so every card's tap lands in
            // btnModificar_Clicked.
            button.Clicked += root.btnModificar_Clicked;

            // Row heights 15, 15, 20, 5, 15, 15, 20, 15, 15 add up to 135. Row 3 is a 5-unit gap
            // between the header rows and the details, and row 6 holds lbPermiso, aligned to its
            // bottom.
            var contentGrid = new Grid
            {
                Padding = new Thickness(10, 10),
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(new GridLength(15)),
                    new RowDefinition(new GridLength(15)),
                    new RowDefinition(new GridLength(20)),
                    new RowDefinition(new GridLength(5)),
                    new RowDefinition(new GridLength(15)),
                    new RowDefinition(new GridLength(15)),
                    new RowDefinition(new GridLength(20)),
                    new RowDefinition(new GridLength(15)),
                    new RowDefinition(new GridLength(15))),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var lbTitulo = new Label
            {
                TextColor = FindResource("Secondary") as Color,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 12,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextTransform = TextTransform.Uppercase,
                MaxLines = 1
            };
            Grid.SetRow(lbTitulo, 0);
            Grid.SetColumn(lbTitulo, 0);
            lbTitulo.SetBinding(Label.TextProperty, new Binding("TipoNombre"));
            contentGrid.Children.Add(lbTitulo);

            // This label has no text binding, so its text and colour come only from the triggers;
            // an Estado other than P, A, X, R or T leaves it blank.
            var lbEstado = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 11,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontFamily = "Roboto",
                MaxLines = 1
            };
            Grid.SetRow(lbEstado, 1);
            Grid.SetColumn(lbEstado, 0);
            foreach (var (estado, color, texto) in new[]
            {
                ("P", "#d4cf3d", "Estado: Pendiente"),
                ("A", "#478a38", "Estado: Aceptada"),
                ("X", "#960e0e", "Estado: Anulada"),
                ("R", "#960e0e", "Estado: Rechazada"),
                ("T", "#bf8600", "Estado: Tramitando")
            })
            {
                lbEstado.Triggers.Add(CreateTrigger(typeof(Label), new Binding("Estado"), estado,
                    CreateSetter(Label.TextColorProperty, Color.FromArgb(color)),
                    CreateSetter(Label.TextProperty, texto)));
            }
            contentGrid.Children.Add(lbEstado);

            var hslFecha = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(hslFecha, 2);
            Grid.SetColumn(hslFecha, 0);
            var lblFechaGrabacion = new Label
            {
                TextColor = FindResource("Blue200Accent") as Color,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 10,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1
            };
            // Only the day/month/four-digit-year part of the date is shown after the prefix.
            lblFechaGrabacion.SetBinding(Label.TextProperty, new Binding("FechaApertura") { StringFormat = "Fecha Grabación: {0:dd/MM/yyyy}" });
            hslFecha.Children.Add(lblFechaGrabacion);
            contentGrid.Children.Add(hslFecha);

            var lbContrato = CreateDetailLabel("Blue200Accent", 4, LayoutOptions.Start);
            // D6 pads the number to six digits, so 42 shows as "Contrato: 000042".
            lbContrato.SetBinding(Label.TextProperty, new Binding("Contrato") { StringFormat = "Contrato: {0:D6}" });
            // For TipoSolicitud "N4CM" this row shows the requested IRPF percentage instead, and
            // for "N4CI" the fixed text "IBAN:"; other types keep the contract text. A Binding
            // used as a setter value is resolved against the card's item.
            lbContrato.Triggers.Add(CreateTrigger(typeof(Label), new Binding("TipoSolicitud"), "N4CM",
                CreateSetter(Label.TextProperty, new Binding("IrpfSolicitado") { StringFormat = "IRPF Solicitado: {0}%" })));
            lbContrato.Triggers.Add(CreateTrigger(typeof(Label), new Binding("TipoSolicitud"), "N4CI",
                CreateSetter(Label.TextProperty, "IBAN:")));
            contentGrid.Children.Add(lbContrato);

            var lbCliente = CreateDetailLabel("Blue200Accent", 5, LayoutOptions.Start);
            lbCliente.SetBinding(Label.TextProperty, new Binding("NombreCliente") { StringFormat = "Nombre Cliente: {0}" });
            // Same switch on the next row: "N4CM" shows the Ejercicio, and "N4CI" shows the IBAN
            // value under the "IBAN:" heading above.
            lbCliente.Triggers.Add(CreateTrigger(typeof(Label), new Binding("TipoSolicitud"), "N4CM",
                CreateSetter(Label.TextProperty, new Binding("Ejercicio") { StringFormat = "Ejercicio: {0}" })));
            lbCliente.Triggers.Add(CreateTrigger(typeof(Label), new Binding("TipoSolicitud"), "N4CI",
                CreateSetter(Label.TextProperty, new Binding("IBAN"))));
            contentGrid.Children.Add(lbCliente);

            var lbPermiso = CreateDetailLabel("Blue100Accent", 6, LayoutOptions.End);
            lbPermiso.SetBinding(Label.TextProperty, new Binding("NombreTipoPermiso") { StringFormat = "Permiso: {0}" });
            // TargetNullValue turns a null name into "", so the trigger hides the label whether
            // the permit name is null or empty.
            lbPermiso.Triggers.Add(CreateTrigger(typeof(Label), new Binding("NombreTipoPermiso") { TargetNullValue = "" }, "",
                CreateSetter(VisualElement.IsVisibleProperty, false)));
            contentGrid.Children.Add(lbPermiso);

            var lbInfoPeriodo = CreateDetailLabel("Blue100Accent", 7, LayoutOptions.Start);
            lbInfoPeriodo.SetBinding(Label.TextProperty, new Binding("InfoPeriodo") { StringFormat = "Período (Info): {0}" });
            contentGrid.Children.Add(lbInfoPeriodo);

            var lbNumSolicitud = CreateDetailLabel("Blue300Accent", 8, LayoutOptions.Start);
            // Also padded to six digits, so 1234 shows as "Nº Solicitud: 001234".
            lbNumSolicitud.SetBinding(Label.TextProperty, new Binding("NumSolicitud") { StringFormat = "Nº Solicitud: {0:D6}" });
            contentGrid.Children.Add(lbNumSolicitud);

            // Nesting order: detail grid into the button, the button beside the stripe, that grid
            // into the frame, and the frame into the padded stack returned as the card.
            button.Content = contentGrid;
            rootGrid.Children.Add(button);
            frame.Content = rootGrid;
            card.Children.Add(frame);
            return card;
        }

        /// <summary>
        /// Shared look for the lower detail rows, where only the colour key, row and vertical
        /// alignment vary; the colour is null when the key is not found.
        /// </summary>
        private Label CreateDetailLabel(string colorKey, int row, LayoutOptions verticalOptions)
        {
            var label = new Label
            {
                TextColor = FindResource(colorKey) as Color,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = verticalOptions,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 11,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1
            };
            Grid.SetRow(label, row);
            Grid.SetColumnSpan(label, 2);
            return label;
        }

        /// <summary>
        /// The setters apply while the bound value equals value; once it stops matching, each
        /// property goes back to its base value or binding.
        /// </summary>
        private static DataTrigger CreateTrigger(Type targetType, BindingBase binding, object value, params Setter[] setters)
        {
            var trigger = new DataTrigger(targetType) { Binding = binding, Value = value };
            foreach (var setter in setters)
                trigger.Setters.Add(setter);
            return trigger;
        }

        private static Setter CreateSetter(BindableProperty property, object value)
        {
            return new Setter { Property = property, Value = value };
        }

        /// <summary>
        /// Page resources take precedence over application resources. Null is returned when neither
        /// has the key, and the callers' "as" casts then give a null style or colour.
        /// </summary>
        private object FindResource(string key)
        {
            if (root.Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
